/*
 * Settings panel for player one, holding the gamepad style and three volume sliders for effects,
 * music and interface. Slider changes are written straight into player 0's data, and every
 * VolumeController is refreshed after each change. The arrow methods step a slider by one tenth.
 * Update highlights the left or right arrow of the focused slider while any human player holds a
 * menu direction.
 */
using UnityEngine;

public class IngameSettingsPanel : IngameMenuPanel {
  public override IngameMenus MenuType { get { return IngameMenus.Settings; } }

  public UILabel gamePadLabel;
  public UISlider fxVolumeSlider;
  public UISlider musicVolumeSlider;
  public UISlider uiVolumeSlider;
  public UIButtonKeys gamePadButton;
  public UIButtonKeys fxVolumeButton;
  public UIButtonKeys musicVolumeButton;
  public UIButtonKeys uiVolumeButton;

  public GameObject fxLeftArrow;
  public GameObject fxRightArrow;
  public GameObject musicLeftArrow;
  public GameObject musicRightArrow;
  public GameObject uiLeftArrow;
  public GameObject uiRightArrow;

  float timer;

  public override void Show(int delta) {
    base.Show(delta);

    PersistentData pd = PersistentData.Sing;

    UICamera.selectedObject = gamePadButton.gameObject;

    gamePadLabel.text = LocalisationUtility.GetGamepadStyleName(pd.players[0].gamepadStyle, pd.players[0].ControllerType);

    // Sliders are filled before this Show attaches its handlers below, so the fill does not run
    // those new handlers.
    fxVolumeSlider.sliderValue    = pd.players[0].fxVolume;
    musicVolumeSlider.sliderValue = pd.players[0].musicVolume;
    uiVolumeSlider.sliderValue    = pd.players[0].uiVolume;

    // Eleven steps give 0, 0.1, …, 1.0, matching the 0.1 steps of the arrow methods.
    fxVolumeSlider.numberOfSteps    = 11;
    musicVolumeSlider.numberOfSteps = 11;
    uiVolumeSlider.numberOfSteps    = 11;


    musicVolumeSlider.onValueChange = (v) => {
      pd.players[0].musicVolume = v;
      this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
    };

    uiVolumeSlider.onValueChange = (v) => {
      pd.players[0].uiVolume = v;
      this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
    };

    fxVolumeSlider.onValueChange = (v) => {
      pd.players[0].fxVolume = v;
      this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
    };
  }


  void OnGamePadToggle() {
    PersistentData pd = PersistentData.Sing;
    // Any style other than Tilt becomes Tilt.
    pd.players[0].gamepadStyle =  (pd.players[0].gamepadStyle == GamepadStyle.Tilt) ? GamepadStyle.Stick : GamepadStyle.Tilt;
    gamePadLabel.text = LocalisationUtility.GetGamepadStyleName(pd.players[0].gamepadStyle, pd.players[0].ControllerType);
  }

  void MoreFX() {
    fxVolumeSlider.sliderValue += 0.1f;

    // The arrow's hover highlight is cleared 0.1 s after the step.
    this.Invoke(() => fxRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void MoreUI() {
    uiVolumeSlider.sliderValue += 0.1f;

    this.Invoke(() => uiRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void MoreMusic() {
    musicVolumeSlider.sliderValue += 0.1f;

    this.Invoke(() => musicRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void LessFX() {
    fxVolumeSlider.sliderValue -= 0.1f;

    this.Invoke(() => fxLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void LessUI() {
    uiVolumeSlider.sliderValue -= 0.1f;

    this.Invoke(() => uiLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void LessMusic() {
    musicVolumeSlider.sliderValue -= 0.1f;

    this.Invoke(() => musicLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
    this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
  }

  void Update() {
    float joy = 0;
    // Each player adds +1 for right and -1 for left, so opposite inputs cancel: +1 and -1 give 0,
    // and nothing is highlighted.
    for (uint i = 0; i < PersistentData.Sing.HumanPlayers.Count; i++) {
      if (InputManager.MenuRight(i)) {
        joy += 1;
      }
      if (InputManager.MenuLeft(i)) {
        joy -= 1;
      }
    }
    // Because the sum is a whole number, above 0.75 just means any net direction.
    if (Mathf.Abs(joy) > 0.75f) {
      timer += Time.deltaTime;
      // Repeats every 0.25 s while held. Idle frames set the timer to 1, so the first press fires
      // on the next frame.
      if (timer > 0.25f) {
        timer = 0;
        if (joy < -0.75f) {
          if(UICamera.selectedObject == fxVolumeSlider.gameObject) {
            fxLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            // The highlight is cleared after 0.24 s, just before the next repeat can set it again.
            this.Invoke(() =>fxLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
          if(UICamera.selectedObject == musicVolumeSlider.gameObject) {
            musicLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() =>musicLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
          if(UICamera.selectedObject == uiVolumeSlider.gameObject) {
            uiLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() =>uiLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
        }
        else {
          if(UICamera.selectedObject == fxVolumeSlider.gameObject) {
            fxRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() => fxRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
          if(UICamera.selectedObject == musicVolumeSlider.gameObject) {
            musicRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() => musicRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
          if(UICamera.selectedObject == uiVolumeSlider.gameObject) {
            uiRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() => uiRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
          }
        }
        // Only arrows are highlighted and volumes refreshed here; no slider value is changed.
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
      }
    }
    else
      timer = 1f;
  }
}
