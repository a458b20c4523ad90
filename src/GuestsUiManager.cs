/*
 * Creates one happiness panel per guest type at scene start. Each panel shows that type's face and
 * the happiness of the first guest of that type, and the same values are then copied into the
 * party.
 */
using Assets;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuestsUiManager : MonoBehaviour
{
    public GameObject guestUi;
    private GameTables tables;
    private Party party;

    void Start()
    {
        tables = GameObject.Find("Tables").GetComponent<GameTables>();
        party = GameObject.FindObjectOfType<Party>();

        var guests = GameObject.FindObjectsOfType<Guest>();

        foreach(var type in tables.guestTypes)
        {
            GameObject guestUiObj = Instantiate(guestUi) as GameObject;
            guestUiObj.transform.parent = transform;
            guestUiObj.transform.name = "Guests_" + type;

            Image face = guestUiObj.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "Face");
            face.sprite = tables.faces[tables.guestTypes.IndexOf(type)];

            UnityEngine.UI.Slider slider = guestUiObj.GetComponentsInChildren<UnityEngine.UI.Slider>().FirstOrDefault(x => x.name == "Slider");
            // First throws if no guest in the scene has this type, so every listed type needs at
            // least one guest.
            slider.value = guests.First(x => x.type == type).happieness;
        }

        // Initialize is called before the loop below writes each type's happiness into
        // party.guestsHappieness.
        party.Initialize();

        foreach(var type in tables.guestTypes)
        {
            party.guestsHappieness[type] = guests.First(x => x.type == type).happieness;
        }
    }
}
