using UnityEngine;
//This class calls the coresponding button method in the pausecontroller
public class PauseButton : MonoBehaviour {
    PauseController pauseController;
    void Start() {
        pauseController = this.Find<PauseController>();
    }
    void OnClick() {
        pauseController.Pause();
    }
}
