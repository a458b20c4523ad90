/*
 * Menu handlers: one loads the Scene_Room scene, the other quits the application.
 */
using UnityEngine;

public class UiManager : MonoBehaviour {

    public void StartParty() {
        Application.LoadLevel("Scene_Room");
    }
    public void Exit() {
        Application.Quit();
    }

}
