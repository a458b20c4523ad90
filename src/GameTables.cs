/*
 * Holds the scene's shared lookup lists, set in the Inspector and read by the guest, action and UI
 * scripts.
 */
using System.Collections.Generic;
using Assets;
using UnityEngine;

[System.Serializable]
public class GameTables : MonoBehaviour {
    /// <summary>
    /// A guest type's position here is its index into faces and into each action's influence array.
    /// </summary>
    [SerializeField]
    public List<string> guestTypes = new List<string>();
    [SerializeField]
    public List<PlayerAction> actions = new List<PlayerAction>();
    [SerializeField]
    public List<Sprite> faces = new List<Sprite>();
    [SerializeField]
    public List<Sprite> charachters = new List<Sprite>();
    [SerializeField]
    public List<Sprite> icons = new List<Sprite>();
    [SerializeField]
    public List<Transform> waypoints = new List<Transform>();
    /// <summary>
    /// Filled at runtime by ActionsUiManager and keyed by action name.
    /// </summary>
    public Dictionary<string, UnityEngine.UI.Button> buttons = new Dictionary<string, UnityEngine.UI.Button>();
    [SerializeField]
    public List<float> actionsCooldown = new List<float>();
}
