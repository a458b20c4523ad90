// The host program: does the Unity engine's part for the scripts in src/. Scenes are not written, so it
// builds the menu and Scene_Room in code, with the objects and names the scripts look up, and plays them
// on typed commands. Sprites are blank placeholders that carry a name.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game scripts from typed commands. Register stores a builder per level in
/// Application.levels, and Main loads the menu, then loops: each line goes to Command and Screen's
/// text picture of the scene is printed after it. Command maps words to clicks, waits or held mouse
/// input and advances game time only through Application.Run. Templates are made inactive so that
/// lookups and the frame loop see only their copies.
/// </summary>
public static class Program
{
    const string Help = "commands: click NAME | wait SECONDS | pan DX DY | zoom N";

    public static void Main()
    {
        Register();
        Application.LoadLevel("Menu");
        Console.WriteLine(Screen());
        string line;
        // The quit flag is checked before each read, so once Exit is clicked any lines still
        // waiting stay unread; the loop also ends when input runs out.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line + "\n" + Command(line));
            if (!Application.hasQuit) Console.WriteLine(Screen());
        }
    }

    public static void Register()
    {
        // Cleared so Main can run again in the same process after an earlier Exit; the tests call
        // Register before every menu load.
        Application.hasQuit = false;
        Application.levels["Menu"] = () =>
        {
            var ui = new GameObject("Menu", typeof(UiManager)).GetComponent<UiManager>();
            new GameObject("Start", typeof(Button)).GetComponent<Button>().onClick.AddListener(ui.StartParty);
            new GameObject("Exit", typeof(Button)).GetComponent<Button>().onClick.AddListener(ui.Exit);
        };
        Application.levels["Scene_Room"] = Room;
    }

    static void Room()
    {
        // Every per-type list below follows this order: faces, each action's influence values and
        // the panel rows are tied to a type only by index.
        string[] types = { "Geek", "Jock", "Artist" };
        var tables = new GameObject("Tables", typeof(GameTables)).GetComponent<GameTables>();
        tables.guestTypes.AddRange(types);
        tables.faces.AddRange(types.Select(type => new Sprite { name = "face_" + type }));
        // One influence value per type in order, so Music gives each Geek +10, each Jock -5 and
        // each Artist +5.
        tables.actions.Add(Action("Music", true, 10, -5, 5));
        tables.actions.Add(Action("Snacks", true, 5, 10, -5));
        tables.actions.Add(Action("Games", false, 15, -10, 0));
        tables.icons.AddRange(tables.actions.Select(action => new Sprite { name = "icon_" + action.actionName }));
        // Seconds per action, matched by index: Music 8, Snacks 10, Games 12.
        tables.actionsCooldown.AddRange(new[] { 8f, 10f, 12f });
        // i % 2 picks x and i / 2 picks y: i = 0 gives (-4, -3), 1 gives (4, -3), 2 gives (-4, 3)
        // and 3 gives (4, 3).
        for (int i = 0; i < 4; i++) tables.waypoints.Add(At("Waypoint" + i, i % 2 * 8 - 4, i / 2 * 6 - 3).transform);
        // The only action object set back active, so Find can reach its PlayerAction; a Find on
        // another action's name can only return some other active object of that name, such as its
        // button.
        Action("Boredom", true, -3, -3, -3).gameObject.SetActive(true);
        At("Entrance", -6, 0);
        At("Entrance2", 6, 0);
        At("Middle", 0, 0);
        new GameObject("Filter", typeof(Image)).GetComponent<Image>().color = new Color(1, 1, 1, 0);
        for (int t = 0; t < types.Length; t++)
            for (int j = 0; j < 2; j++)
            {
                // Six guests named type plus index, e.g. Jock1 at (0, 1) with happiness 40 + 10 +
                // 5 = 55.
                var guest = At(types[t] + j, t * 2 - 2, j * 2 - 1, typeof(Guest), typeof(GuestMover), typeof(SpriteRenderer), typeof(Collider)).GetComponent<Guest>();
                guest.type = types[t];
                guest.happieness = 40 + 10 * t + 5 * j;
            }
        new GameObject("Party", typeof(Party)).GetComponent<Party>().timer = new GameObject("Timer", typeof(Slider)).GetComponent<Slider>();

        var cop = new GameObject("Cop", typeof(GuestMover), typeof(SpriteRenderer));
        // Instantiate here copies public fields, enabled included, so each copy of this template
        // starts with its mover switched off.
        cop.GetComponent<GuestMover>().enabled = false;
        new GameObject("Events", typeof(SpecialEvents)).GetComponent<SpecialEvents>().copPrefab = Prefab(cop);

        var button = new GameObject("Button", typeof(Button), typeof(Image));
        Child("Text", button, typeof(Text));
        Child("Icon", button, typeof(Image));
        new GameObject("Actions", typeof(ActionsUiManager)).GetComponent<ActionsUiManager>().button = Prefab(button);

        var row = new GameObject("GuestUi");
        Child("Face", row, typeof(Image));
        var slider = Child("Slider", row, typeof(Slider));
        slider.GetComponent<Slider>().maxValue = 100;
        Child("Fill", slider, typeof(Image));
        new GameObject("Guests", typeof(GuestsUiManager)).GetComponent<GuestsUiManager>().guestUi = Prefab(row);

        // Settable in place only because position is a plain field in these engine classes.
        At("Camera", 0, 0, typeof(Camera), typeof(CamScript)).transform.position.z = -10;
        new GameObject("DiscoLight", typeof(Image), typeof(PartyColorSwitcher));
    }

    /// <summary>
    /// Created inactive, so the behaviour does not run until something activates the object.
    /// </summary>
    static PlayerAction Action(string name, bool applyModifier, params int[] influence)
    {
        var action = new GameObject("Action_" + name, typeof(PlayerAction)).GetComponent<PlayerAction>();
        action.actionName = name;
        action.applyModifier = applyModifier;
        action.influence.AddRange(influence);
        action.gameObject.SetActive(false);
        return action;
    }

    static GameObject At(string name, float x, float y, params Type[] components)
    {
        var obj = new GameObject(name, components);
        obj.transform.position = new Vector3(x, y, 0);
        return obj;
    }

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var obj = new GameObject(name, components);
        obj.transform.parent = parent.transform;
        return obj;
    }

    static GameObject Prefab(GameObject template)
    {
        // Inactive, the template is skipped by Find and FindObjectsOfType and its behaviours never
        // run, while Instantiate's copies of it are active.
        template.SetActive(false);
        return template;
    }

    public static string Command(string line)
    {
        // The case key joins the first word and the word count, so "pan 5 5" becomes pan3; a blank
        // line gives "0", and it falls to the help text, as does a number that fails to parse.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words.FirstOrDefault() + words.Length)
            {
                case "click2": return Click(words[1]);
                // A wait advances exactly the time given and returns without the extra second
                // below.
                case "wait2": Application.Run(Number(1)); return "";
                case "pan3":
                    Input.mouseButtons[2] = true;
                    Input.axes["Mouse X"] = Number(1);
                    Input.axes["Mouse Y"] = Number(2);
                    break;
                case "zoom2": Input.axes["Mouse ScrollWheel"] = Number(1); break;
                default: return Help;
            }
        }
        catch (FormatException) { return Help; }
        // Pan and zoom hold their input for one second, 50 frames at the 0.02 s step, then release
        // it so later frames read no input.
        Application.Run(1);
        Input.mouseButtons[2] = false;
        Input.axes.Clear();
        return "";
    }

    // Clicks the named button, then runs the next frame, as the engine would show it.
    public static string Click(string name)
    {
        var button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null) return "no button named " + name;
        if (!button.interactable) return name + " is cooling down";
        button.onClick.Invoke();
        // One frame at the fixed step lets Update and due coroutines react to the click before the
        // screen is printed.
        Application.Run(Time.deltaTime);
        return "clicked " + name;
    }

    public static string Screen()
    {
        var party = Object.FindObjectOfType<Party>();
        // Without a Party the menu is loaded, and its active buttons are listed.
        if (party == null) return "menu buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name));
        var tables = GameObject.Find("Tables").GetComponent<GameTables>();
        // A negative time left prints as 0.0 and reads over; exactly 0 still reads running.
        var screen = new StringBuilder($"time left {Math.Max(party.timeLeft, 0):F1} ({(party.timeLeft < 0 ? "over" : "running")}), score {party.score}\n");
        foreach (var type in tables.guestTypes)
        {
            // Rows are looked up as Guests_ plus the type, a name given by the guest panel script;
            // a type with no row is skipped.
            var slider = GameObject.Find("Guests_" + type)?.GetComponentInChildren<Slider>();
            if (slider != null) screen.AppendLine($"type {type}: {slider.value} {slider.GetComponentsInChildren<Image>().First(i => i.name == "Fill").color}");
        }
        foreach (var button in tables.buttons) screen.AppendLine($"{button.Value.name}: {(button.Value.interactable ? "ready" : "cooling")}");
        foreach (var guest in Object.FindObjectsOfType<Guest>())
            screen.AppendLine($"guest {guest.name} ({guest.type}) happiness {guest.happieness} at {guest.transform.position} alpha {guest.GetComponent<SpriteRenderer>().color.a:F2}");
        screen.AppendLine("filter " + GameObject.Find("Filter").GetComponent<Image>().color);
        var cop = GameObject.Find("Cop");
        // The Cop template is inactive, so a position is printed only for an active copy.
        if (cop != null) screen.AppendLine("cop at " + cop.transform.position);
        var camera = Object.FindObjectOfType<Camera>();
        screen.AppendLine($"camera at {camera.transform.position} size {camera.orthographicSize:F2}");
        return screen.Append("disco light " + Object.FindObjectOfType<PartyColorSwitcher>().GetComponent<Image>().color).ToString();
    }
}
