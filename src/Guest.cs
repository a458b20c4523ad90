/*
 * Tracks one guest's happiness and changes it whenever the party raises an action event. It can
 * also walk the guest back to the entrance and then fade it out.
 */
using Assets;
using System.Collections;
using UnityEngine;

public class Guest : MonoBehaviour
{
    public string type;
    public int happieness = 50;
    
    Party party;
    GameTables tables;
    bool isMoving = false;

    void Start()
    {
        tables = GameObject.Find("Tables").GetComponent<GameTables>();
        party = GameObject.FindObjectOfType<Party>();
        party.ActionEvent += ActionHandler;
    }

    public void ActionHandler(Assets.PlayerAction action)
    {
        int index = tables.guestTypes.IndexOf(type); // хэппи модификаторов относительно типов гостей

        // Example: an influence of 5 with a modifier of 2 gives 10. From a happiness of 95 the
        // clamp below stops at 100, while the party still receives the full 10.
        int influence = action.applyModifier ? action.influence[index] * party.modificators[type] : action.influence[index];

        happieness = Mathf.Clamp(happieness + influence, 0, 100);

        party.ChangeGuestsHappieness(type, influence);
    }

    public void RunAway()
    {
        StartCoroutine("ExitRoutine");
    }

    public IEnumerator ExitRoutine()
    {
        var mover = GetComponent<GuestMover>();

        // Stopping the mover first ends its wandering loop, so it cannot pick a new waypoint
        // during the exit.
        mover.StopAllCoroutines();
        mover.StartCoroutine("MoveTo", GameObject.Find("Entrance").transform.position);

        yield return new WaitForSeconds(5);

        mover.StopAllCoroutines();
        StartCoroutine("Fade", GetComponent<SpriteRenderer>());
    }

    public IEnumerator Fade(SpriteRenderer renderer)
    {
        float alpha = renderer.color.a;
        // Alpha drops by 0.1 every 0.1 seconds. The bound just below zero lets a value that
        // rounding leaves slightly under zero still be written.
        while (alpha >= -0.001)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, alpha);
            yield return new WaitForSeconds(0.1f);
            alpha -= 0.1f;
        }
    }
}
