/*
 * Fires a single police event at a random time. Update counts down a delay chosen in Start; when
 * it expires, a cop is spawned walking to "Middle", a red/blue siren tints the filter, and every
 * guest type's happiness drops once by Party.decreaseValue. After the party's global cooldown, the
 * siren stops, the filter clears and the cop is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEvents : MonoBehaviour {

	public Party party;
	public GameObject copPrefab;
	public Image filter;
	public float currentEventTimer = 0;
	
	public float probability = 0.5f;
	public bool isFired = false;
	// Use this for initialization
	public void Start()
	{
		party = FindObjectOfType<Party>();
		filter = GameObject.Find("Filter").GetComponent<Image>();
		// With gameTimeLength 20 and probability 0.5, the delay falls between 0 and 40 seconds, so
		// the event may come after the round has ended.
		currentEventTimer = Random.Range(0, party.gameTimeLength/probability);
	}
	
	// Update is called once per frame
	public void Update()
	{
		if (!isFired)
		{
			currentEventTimer -= Time.deltaTime;
		if (currentEventTimer < 0)
			{
				// Set before firing so the event happens only once.
				isFired = true;
				PoliceEvent();
            }
		}
	    
	}

	public void PoliceEvent()
	{
		StartCoroutine("SpawnPoliceman");
		StartCoroutine("Siren");
        ChangeHappieness();
	}

	public IEnumerator SpawnPoliceman()
	{
		
		
	    Vector3 position = GameObject.Find("Entrance2").transform.position;
		var cop = Instantiate(copPrefab, position, new Quaternion());
		(cop as GameObject).GetComponent<GuestMover>().StartCoroutine("MoveTo",
		GameObject.Find("Middle").transform.position);
        
		yield return new WaitForSeconds(party.globalCooldown);
        
		// The siren is stopped before the filter is cleared, or its next step would tint it again.
		StopCoroutine("Siren");
		filter.color = new Color(1, 1, 1, 0);
		DestroyObject(cop);
	}

	public IEnumerator Siren()
	{
		while (true)
		{
			filter.color = new Color(1, 0, 0, 0.55f);
			yield return new WaitForSeconds(0.75f);
			filter.color = new Color(0, 0, 1, 0.55f);
			yield return new WaitForSeconds(0.75f);
		}
	}

	public void ChangeHappieness()
	{
		party.DecreaseHappieness(party.decreaseValue);
	}
}
