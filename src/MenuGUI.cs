/*
 * Draws two immediate-mode buttons: one hides this object and shows the land vehicle menu, and the
 * other loads the air vehicle test scene.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MenuGUI : MonoBehaviour {
    public Rect playLandVehicleRect, playAirVehicleRect;
    public GameObject landVehicleMenu;

    public void OnGUI() {
        if (GUI.Button(playLandVehicleRect, "Land Vehicle")) {
            landVehicleMenu.SetActive(true);
            gameObject.SetActive(false);
        }
        else if (GUI.Button (playAirVehicleRect, "Air Vehicle")) {
            LoadScreen.Load("Air Vehicle Test");
        }
    }
}
