/*
 * Plays the game through the host program and checks its rules. Each test rebuilds the room
 * through Program.Register, a menu load and a Start click, then advances game time with
 * Application.Run and Program.Click. It reads results back from the scene by object name, the same
 * names Program.Screen uses. Loading the menu destroys the earlier test's objects and coroutines,
 * which, with tests run one at a time, keeps one test's scene out of the next.
 */
using System;
using System.IO;
using System.Linq;
using Assets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the levels that example/ registers, as the program does.
public class GameTests
{
    static GameTables Room()
    {
        Program.Register();
        Application.LoadLevel("Menu");
        Program.Click("Start");
        // No random raid but in the raid's own test.
        Object.FindObjectOfType<SpecialEvents>().isFired = true;
        return GameObject.Find("Tables").GetComponent<GameTables>();
    }

    static Party Party => Object.FindObjectOfType<Party>();
    static Slider SliderOf(string type) => GameObject.Find("Guests_" + type).GetComponentInChildren<Slider>();
    static float[] Sliders(GameTables tables) => tables.guestTypes.Select(type => SliderOf(type).value).ToArray();
    static Color FillOf(string type) => SliderOf(type).GetComponentsInChildren<Image>().First(i => i.name == "Fill").color;
    static Guest[] Guests => Object.FindObjectsOfType<Guest>();
    /// <summary>
    /// Find returns the first active object of that name; for any action other than Boredom, whose
    /// objects stay inactive, that is the action's button.
    /// </summary>
    static bool Ready(string action) => GameObject.Find("Action_" + action).GetComponent<Button>().interactable;

    [Fact]
    public void MenuStartLoadsTheRoomAndExitEndsTheLoop()
    {
        Console.SetOut(TextWriter.Null);
        // Input ends after Start, so Main returns with the room loaded and the quit flag unset.
        Console.SetIn(new StringReader("click Start\n"));
        Program.Main();
        Assert.NotNull(Party);
        // Register clears the flag and the menu load destroys the room; after Exit the loop stops
        // before reading "click Start", so no Party remains.
        Console.SetIn(new StringReader("click Exit\nclick Start\n"));
        Program.Main();
        Assert.True(Application.hasQuit);
        Assert.Null(Party);
    }

    [Fact]
    public void ActionBarHasOneButtonPerActionThatRunsIt()
    {
        var tables = Room();
        // Three actions give three buttons: the inactive button template is not counted and the
        // menu's buttons went with the menu.
        Assert.Equal(tables.actions.Count, Object.FindObjectsOfType<Button>().Length);
        foreach (var action in tables.actions)
        {
            var button = GameObject.Find("Action_" + action.actionName).GetComponent<Button>();
            Assert.Equal(action.actionName, button.GetComponentInChildren<Text>().text);
            Assert.Equal(tables.icons[tables.actions.IndexOf(action)], button.GetComponentsInChildren<Image>().First(i => i.name == "Icon").sprite);
        }
        // Guests come in creation order, so Guests[0] is Geek0 at 40, and Snacks' first influence,
        // 5, should bring it to 45.
        var guest = Guests[0];
        var happiness = guest.happieness;
        Program.Click("Action_Snacks");
        Assert.Equal(happiness + tables.actions.Find(a => a.actionName == "Snacks").influence[0], guest.happieness);
    }

    [Fact]
    public void GuestPanelHasOneRowPerTypeSeededFromItsFirstGuest()
    {
        var tables = Room();
        foreach (var type in tables.guestTypes)
        {
            var face = GameObject.Find("Guests_" + type).GetComponentsInChildren<Image>().First(i => i.name == "Face");
            Assert.Equal(tables.faces[tables.guestTypes.IndexOf(type)], face.sprite);
            // The first Geek, Jock and Artist start at 40, 50 and 60.
            var first = Guests.First(g => g.type == type).happieness;
            Assert.Equal(first, SliderOf(type).value);
            Assert.Equal(first, Party.guestsHappieness[type]);
        }
    }

    [Fact]
    public void ActionMovesEachTypeByItsInfluenceOncePerGuest()
    {
        var tables = Room();
        var music = tables.actions[0];
        var sliders = Sliders(tables);
        var happiness = Guests.Select(g => g.happieness).ToArray();
        Program.Click("Action_" + music.actionName);
        for (int t = 0; t < tables.guestTypes.Count; t++)
        {
            var type = tables.guestTypes[t];
            // Both guests of a type take the influence, so Geek's slider goes from 40 to 40 + 2 ×
            // 10 = 60 and Jock's from 50 to 40.
            Assert.Equal(sliders[t] + 2 * music.influence[t], SliderOf(type).value);
            // The fill runs from red at 0 to green at 100; Geek at 60 gives RGBA(0.40, 0.60, 0.00,
            // 1.00).
            Assert.Equal(Color.Lerp(Color.red, Color.green, SliderOf(type).value / 100f), FillOf(type));
        }
        // Guest order is the same before and after, so index i pairs each guest with its own
        // start, e.g. Geek0 from 40 to 50.
        Assert.Equal(happiness.Select((h, i) => h + music.influence[tables.guestTypes.IndexOf(Guests[i].type)]), Guests.Select(g => g.happieness));
    }

    [Fact]
    public void HappinessIsClampedWithin0And100()
    {
        var tables = Room();
        // Guests and Party's per-type values are set alike so both start in step: Geek at 98, the
        // rest at 2.
        foreach (var guest in Guests) guest.happieness = Party.guestsHappieness[guest.type] = guest.type == "Geek" ? 98 : 2;
        Program.Click("Action_Music");
        // Music would take Geek to 108 and Jock to -3; both are held at the bounds.
        Assert.All(Guests.Where(g => g.type == "Geek"), g => Assert.Equal(100, g.happieness));
        Assert.All(Guests.Where(g => g.type == "Jock"), g => Assert.Equal(0, g.happieness));
        Assert.Equal((100, Color.green), (SliderOf("Geek").value, FillOf("Geek")));
        Assert.Equal((0, Color.red), (SliderOf("Jock").value, FillOf("Jock")));
    }

    [Fact]
    public void ClickTurnsEveryButtonOffForGlobalCooldownAndTheUsedOneForItsOwn()
    {
        var tables = Room();
        Program.Click("Action_Music");
        // Right after a click every action button is off, not only the one used.
        Assert.DoesNotContain(tables.buttons.Values, b => b.interactable);
        // Past the shared cooldown only Music, with its own 8 s, is still off; the next run
        // completes those 8 s.
        Application.Run(Party.globalCooldown + 0.1f);
        Assert.Equal((false, true, true), (Ready("Music"), Ready("Snacks"), Ready("Games")));
        Application.Run(tables.actionsCooldown[0] - Party.globalCooldown);
        Assert.True(Ready("Music"));
    }

    [Fact]
    public void GlobalCooldownSkipsBusyActionsAndBringsBackThoseThatEndDuringIt()
    {
        Room();
        Program.Click("Action_Games");
        // With cooldowns of 8, 10 and 12 s, Games clicked near 0 ends near 12 and Music clicked
        // near 5.1 ends near 13.1, so at 10.2 only Snacks is ready.
        Application.Run(5.1f);
        Program.Click("Action_Music");
        Application.Run(5.1f);
        Assert.Equal((false, true, false), (Ready("Music"), Ready("Snacks"), Ready("Games")));
        Program.Click("Action_Snacks");
        Application.Run(3f);
        // Games' 12 s end near 12, inside the shared cooldown Snacks started near 10.2, so Games
        // is still off at 13.3 and back by 15.5, with Music.
        Assert.False(Ready("Games"));
        Application.Run(2.2f);
        Assert.Equal((true, false, true), (Ready("Music"), Ready("Snacks"), Ready("Games")));
    }

    [Fact]
    public void IdlingBringsBoredomEveryIntervalUntilAClick()
    {
        var tables = Room();
        var boredom = GameObject.Find("Action_Boredom").GetComponent<PlayerAction>();
        var sliders = Sliders(tables);
        // Boredom gives -3 to each guest, so each slider drops by 6 per round, e.g. Geek 40 to 34
        // and then 28.
        Application.Run(Party.idleLimit - 0.1f);
        Assert.Equal(sliders, Sliders(tables));
        Application.Run(0.5f);
        Assert.Equal(sliders.Select((v, t) => v + 2 * boredom.influence[t]), Sliders(tables));
        Application.Run(Party.decreaseInterval);
        Assert.Equal(sliders.Select((v, t) => v + 4 * boredom.influence[t]), Sliders(tables));
        // A click restarts the idle wait, so a span shorter than the idle limit passes with no
        // boredom.
        Program.Click("Action_Music");
        sliders = Sliders(tables);
        Application.Run(Party.idleLimit - 0.5f);
        Assert.Equal(sliders, Sliders(tables));
    }

    [Fact]
    public void TimerRunsOutIntoTheScoreAndTheGuestsWalkOutAndFade()
    {
        var tables = Room();
        Application.Run(1);
        // 1.02 is this second plus the frame run by Room's Start click.
        Assert.Equal(Party.gameTimeLength - 1.02f, Party.timer.value, 0.01f);
        // This ends just past the game's length; the score is the sum of all happiness times 6
        // guests divided by 3 types.
        Application.Run(Party.gameTimeLength - 0.9f);
        Assert.Equal(Guests.Sum(g => g.happieness) * Guests.Length / tables.guestTypes.Count, Party.score);
        var entrance = GameObject.Find("Entrance").transform.position;
        var distances = Guests.Select(g => Vector3.Distance(g.transform.position, entrance)).ToArray();
        // After the end every guest draws nearer the Entrance at (-6, 0) and fades to near-zero
        // alpha within seven seconds.
        Application.Run(2);
        Assert.All(Guests, (g, i) => Assert.True(Vector3.Distance(g.transform.position, entrance) < distances[i]));
        Application.Run(5);
        Assert.All(Guests, g => Assert.True(g.GetComponent<SpriteRenderer>().color.a < 0.01f));
    }

    [Fact]
    public void AfterGameOverNoActionReachesTheGuests()
    {
        Room();
        // Zero time left ends the game on the next frame; after that neither the Music click nor
        // idling past the limit changes anyone.
        Party.timeLeft = 0;
        Application.Run(Time.deltaTime);
        var happiness = Guests.Select(g => g.happieness).ToArray();
        Program.Click("Action_Music");
        Application.Run(Party.idleLimit + 2);
        Assert.Equal(happiness, Guests.Select(g => g.happieness));
    }

    [Fact]
    public void GuestsWalkTowardWaypointsAndMeetingGuestsAreOrderedInDepthByHeight()
    {
        var tables = Room();
        // Guests[0] is Geek0 and Guests[5] is Artist1; set 0.3 apart, under the 1.0 sum of their
        // radii and far from the rest, they overlap in the next frame's collision test.
        var (higher, lower) = (Guests[0].transform, Guests[5].transform);
        higher.position = new Vector3(9, 9.3f, 0);
        lower.position = new Vector3(9, 9, 0);
        Application.Run(Time.deltaTime);
        // The guest placed higher ends up with the smaller z.
        Assert.True(higher.position.z < lower.position.z);

        var start = Guests.Select(g => g.transform.position).ToArray();
        Application.Run(1);
        // Each guest has moved in a straight line toward one of the four corner waypoints.
        Assert.All(Guests, (g, i) => Assert.Contains(tables.waypoints, w => Toward(start[i], g.transform.position, w.position)));
    }

    /// <summary>
    /// True when the step from 'from' to 'to' points along the line to the target: positive dot
    /// product, near-zero cross product. From (-2, -1) to (-2.5, -1.5) with target (-4, -3): dot 1
    /// + 1 = 2, cross 1 - 1 = 0.
    /// </summary>
    static bool Toward(Vector3 from, Vector3 to, Vector3 target)
    {
        float dx = to.x - from.x, dy = to.y - from.y, tx = target.x - from.x, ty = target.y - from.y;
        return dx * tx + dy * ty > 0 && Math.Abs(dx * ty - dy * tx) < 1e-3;
    }

    [Fact]
    public void PoliceRaidFlashesLowersHappinessOnceAndLeaves()
    {
        var tables = Room();
        var events = Object.FindObjectOfType<SpecialEvents>();
        var filter = GameObject.Find("Filter").GetComponent<Image>();
        var sliders = Sliders(tables);
        (events.isFired, events.currentEventTimer) = (false, 0);
        Application.Run(Time.deltaTime);
        var cop = GameObject.Find("Cop").transform;
        var middle = GameObject.Find("Middle").transform.position;
        var distance = Vector3.Distance(cop.position, middle);
        // The cop enters at Entrance2, (6, 0), under a red filter at alpha 0.55, and every slider
        // has dropped once by the party's decrease value.
        Assert.True(Vector3.Distance(cop.position, GameObject.Find("Entrance2").transform.position) < 0.1f);
        Assert.Equal(new Color(1, 0, 0, 0.55f), filter.color);
        Assert.Equal(sliders.Select(v => v - Party.decreaseValue), Sliders(tables));
        Application.Run(1);
        // A second later the filter is blue and the cop is closer to Middle.
        Assert.Equal(new Color(0, 0, 1, 0.55f), filter.color);
        Assert.True(Vector3.Distance(cop.position, middle) < distance);
        // The runs total the shared cooldown plus about 0.12 s since the raid began, by which time
        // the cop is gone and the filter clear.
        Application.Run(Party.globalCooldown - 0.9f);
        Assert.Null(GameObject.Find("Cop"));
        Assert.Equal(0, filter.color.a);
        // Rewinding the timer again brings no second cop.
        events.currentEventTimer = -1;
        Application.Run(1);
        Assert.Null(GameObject.Find("Cop"));
    }

    [Fact]
    public void MiddleButtonPansAndWheelZoomsTheCamera()
    {
        Room();
        var camera = Object.FindObjectOfType<Camera>();
        var (position, size) = (camera.transform.position, camera.orthographicSize);
        // Holding the middle button with both axes at 5 for a second moves the camera to lower x
        // and y; a positive scroll shrinks the orthographic size.
        Program.Command("pan 5 5");
        Assert.True(camera.transform.position.x < position.x && camera.transform.position.y < position.y);
        Program.Command("zoom 1");
        Assert.True(camera.orthographicSize < size);
    }

    [Fact]
    public void DiscoLightTurnsARandomOpaqueColourEverySecond()
    {
        Room();
        var light = Object.FindObjectOfType<PartyColorSwitcher>().GetComponent<Image>();
        var colour = light.color;
        // The colour holds for half a second, then has changed by 1.1 s, with alpha 1.
        Application.Run(0.5f);
        Assert.Equal(colour, light.color);
        Application.Run(0.6f);
        Assert.NotEqual(colour, light.color);
        Assert.Equal(1, light.color.a);
    }
}
