/*
 * Runs one party round. A coroutine counts the timer slider down, and when time runs out it clears
 * all listeners, scores the round from every Guest's happiness and sends the guests away.
 * Initialize must run before any action or happiness change, since it builds the per-type
 * happiness, modifier and slider maps and the busy flags from GameTables. A UI action resets
 * idleness and raises ActionEvent. It then locks every button for the global cooldown, and the
 * used button for the rest of its own cooldown. Idling past idleLimit raises ActionEvent with the
 * Boredom action every decreaseInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets;
using System.Linq;



public delegate void ActionCallback(PlayerAction action);
public class Party : MonoBehaviour {
    public int count = 0;
	public float score = 0;
	public float gameTimeLength = 20;
	public float timeLeft = 0;
	public float globalCooldown = 5;
	public float idleLimit = 7;
	public float decreaseInterval = 1;
	public int decreaseValue = 2;
	public Slider timer;
	private GameTables table;
	private float idle = 0;
	private bool isIdle = false;
	private bool isGlobal = false;
	public List<bool> isBusy;
	//happiness per guest type
	public Dictionary<string, int> modificators;
	public Dictionary<string, int> guestsHappieness;
	private Dictionary<string, Slider> sliders;

	public event ActionCallback ActionEvent;

	public void Start()
	{
		StartCoroutine("StartTimer");
	}



	public IEnumerator StartTimer()
	{
		timer.maxValue = gameTimeLength;
		timer.value = gameTimeLength;

		timeLeft = gameTimeLength;
		while (true)
		{
			timer.value -= Time.deltaTime;
			timeLeft -= Time.deltaTime;
			if (timeLeft < 0)
			{
				GameOver();
				break;
			}
			yield return null;
		}	
	}

	public void GameOver()
	{
		// Dropping every subscriber means later boredom ticks and UI actions reach no one after
		// the round ends.
		ActionEvent = null;

		var guests = FindObjectsOfType<Guest>();
		// Multiplies before dividing, e.g. total happiness 150 over 6 guests with 3 guest types
		// gives 150*6/3 = 300.
		score = guests.Sum(g => g.happieness) * guests.Count()/table.guestTypes.Count;

		foreach (var g in guests)
		{
			g.GetComponent<GuestMover>().StopAllCoroutines();
			g.RunAway();
		}

	}

	#region Actions and Happieness

	public void Initialize()
	{
		table = FindObjectOfType<GameTables>();
		modificators = new Dictionary<string, int>();
		foreach (var type in table.guestTypes)
		{
			modificators.Add(type, 1);
		}

		guestsHappieness = new Dictionary<string, int>();
		foreach (var type in table.guestTypes)
		{
			guestsHappieness.Add(type, 0);
		}


		sliders = new Dictionary<string, Slider>();
		foreach (var type in table.guestTypes)
		{
			// Each guest type needs a scene object named "Guests_" plus the type, with a Slider
			// among its children.
			var slider = GameObject.Find("Guests_" + type).GetComponentInChildren<Slider>();
			sliders.Add(type, slider);
		}
		isBusy = new List<bool>();
		for (int i = 0; i < table.actions.Count; i++)
		{
			isBusy.Add(false);
		}
	}
	
	
	public void Update()
	{
		idle+=Time.deltaTime;
		// The isIdle flag keeps Boredom from being started again every frame; UiAction clears it
		// so a later idle stretch can restart it.
		if (!isIdle && idle > idleLimit)
		{
			isIdle = true;
			StartCoroutine("Boredom");
		}
	}

	public IEnumerator Boredom()
	{
		while (true)
		{
			if (ActionEvent != null) ActionEvent(GameObject.Find("Action_Boredom").GetComponent<PlayerAction>());
			yield return new WaitForSeconds(decreaseInterval);
		}
	}
	public void DecreaseHappieness(int decreaseValue)
	{
		foreach (var type in table.guestTypes)
		{
			ChangeGuestsHappieness(type, -decreaseValue);
		}
	}
	public void UiAction(string actionName)
	{
		PlayerAction playerAction =  table.actions.Find(x => x.actionName == actionName);
		idle = 0;
		isIdle = false;
		StopCoroutine("Boredom");
		if (ActionEvent != null) ActionEvent(playerAction);
		StartCoroutine("GlobalCooldown", playerAction);
	}

	public IEnumerator GlobalCooldown(PlayerAction playerAction)
	{
		foreach (Button button in table.buttons.Values)
		{
			button.interactable = false;
		}
	    isGlobal = true;
		yield return new WaitForSeconds(globalCooldown);
		int i = 0;
		foreach (Button button in table.buttons.Values)
		{
			// isBusy is indexed in the order buttons.Values enumerates, so that order must match
			// the order of table.actions.
			if (!isBusy[i])
			{
				button.interactable = true;
			}
			i++;
		}
		isGlobal = false;
		StartCoroutine("ActionCooldown", playerAction);
	}

	public IEnumerator ActionCooldown(PlayerAction playerAction)
	{
		isBusy[table.actions.IndexOf(playerAction)] = true;
		Button currentButton = table.buttons[playerAction.actionName];
	    float cd = table.actionsCooldown[table.actions.IndexOf(playerAction)];
		currentButton.interactable = false;
        // The global cooldown has already elapsed, so only the remainder is waited, e.g. a
        // cooldown of 8 with a global cooldown of 5 waits 3 more seconds.
        yield return new WaitForSeconds(cd - globalCooldown);
		isBusy[table.actions.IndexOf(playerAction)] = false;
	    // If a newer global cooldown is running, the button stays locked; that coroutine
	    // re-enables it because isBusy is now false.
	    if (isGlobal) yield break;
	    currentButton.interactable = true;
	}

	public void ChangeGuestsHappieness(string type, int happienessChange)
	{
		// Clamped to 0..100, so 1 with a change of -2 becomes 0.
		guestsHappieness[type] = Mathf.Clamp(guestsHappieness[type] + happienessChange, 0, 100);
		sliders[type].value = guestsHappieness[type];
		SwitchColor(sliders[type]);
	}
	private void SwitchColor(Slider slider)
	{
		Image fill = slider.GetComponentsInChildren<Image>().FirstOrDefault(t => t.name == "Fill");
		// The fill shades from red at 0 to green at 100; a value of 50 gives the midpoint.
		if(fill != null) fill.color = Color.Lerp(Color.red, Color.green, slider.value / 100f);


	}
	#endregion
}
