/*
 * Draws the vehicle's speed and lap count on each GUI pass. It also draws a button that returns to
 * the last menu by loading the Menu scene.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InGameGUI : MonoBehaviour {
    public Vehicle vehicle;
    public GUIStyle style;

    public void OnGUI () {
        GUILayout.Label ("Speed: " + (int)vehicle.GetForwardVelocity() + " MPH", style);
        GUILayout.Label ("Lap: " + vehicle.GetLapCount(), style);

        if (GUILayout.Button ("Return to Main Menu")) {
            PersistentData.Sing.Menu = MenuController.LastMenu;
            LoadScreen.Load ("Menu");
        }
    }
}
