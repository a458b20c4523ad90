/*
 * Builds one button per entry in the tables' action list when the scene starts. Each button is
 * registered in the shared button dictionary under its action name, and its click forwards that
 * name to the party.
 */
using System;
using Assets;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ActionsUiManager : MonoBehaviour
{
    public GameObject button;
    private GameTables tables;
    private Party party;

    void Start()
    {
        tables = GameObject.Find("Tables").GetComponent<GameTables>();
        party = GameObject.FindObjectOfType<Party>();

        foreach(PlayerAction action in tables.actions)
        {
            GameObject buttonObj = Instantiate(button) as GameObject;
            buttonObj.transform.parent = transform;
            buttonObj.transform.name = "Action_" + action.actionName;

            Button b = buttonObj.GetComponent<Button>();
            // Dictionary.Add throws on a repeated key, so every action name must be distinct.
            tables.buttons.Add(action.actionName, b);
            
            Text text = b.GetComponentInChildren<Text>();
            Image icon = b.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "Icon");
            // The icon is taken at the action's own list index, so the icons list must be ordered
            // like the actions list.
            icon.sprite = tables.icons[tables.actions.IndexOf(action)];
            text.text = action.actionName;

            b.onClick.AddListener(() => party.UiAction(action.actionName));
        }
    }
}
