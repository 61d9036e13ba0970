/*
 * Drives the settings menu for the first player. Show copies the stored gamepad style, powerups
 * flag and three volumes from players[0] of PersistentData.Sing into the labels and sliders, then
 * wires slider changes back into that player. Button messages toggle the gamepad style or
 * powerups, nudge a volume slider by one step and flash its arrow, or switch Menu to the
 * clear-data or sign-in screens. Update watches held left/right menu input and, every quarter
 * second while it is held, flashes the arrow beside whichever volume slider has focus. After any
 * volume change, every VolumeController that FindMany returns is told to UpdateVolume.
 */
using UnityEngine;

public class SettingsPanel : MenuPanel
{
    public UILabel gamePadLabel;
    public UILabel powerupsLabel;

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

    /// <summary>
    /// Seconds that left/right input has been held since the last repeat; Update sets it to 1 on
    /// release, so the next press repeats at once.
    /// </summary>
    private float timer;
    
    public override Menus MenuType { get { return Menus.Settings; } }

    public override void Show(int delta)
    {
        base.Show(delta);
        
        var persistentData = PersistentData.Sing;
        
        // Controller focus lands on the gamepad button each time the panel opens.
        UICamera.selectedObject = gamePadButton.gameObject;
        
        // The label text depends on both the style and the controller type of the first player.
        gamePadLabel.text = LocalisationUtility.GetGamepadStyleName(persistentData.players[0].gamepadStyle, persistentData.players[0].ControllerType);
        powerupsLabel.text = LocalisationUtility.GetLabel(LabelID.Powerups) + " : "
            + (persistentData.players[0].powerupsEnabled ? LocalisationUtility.GetLabel(LabelID.On) : LocalisationUtility.GetLabel(LabelID.Off));

        fxVolumeSlider.sliderValue = persistentData.players[0].fxVolume;
        musicVolumeSlider.sliderValue = persistentData.players[0].musicVolume;
        uiVolumeSlider.sliderValue = persistentData.players[0].uiVolume;

        // Eleven steps give the values 0, 0.1, ..., 1.0, which matches the 0.1 nudges made by the
        // More and Less methods.
        fxVolumeSlider.numberOfSteps = 11;
        musicVolumeSlider.numberOfSteps = 11;
        uiVolumeSlider.numberOfSteps = 11;

        // Plain assignment replaces any handler set by an earlier Show, so reopening the panel
        // does not stack callbacks; the handlers are attached only after the sliders are seeded.
        musicVolumeSlider.onValueChange = (v) =>
            {
                persistentData.players[0].musicVolume = v;
                this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
            };

        uiVolumeSlider.onValueChange = (v) =>
            {
                persistentData.players[0].uiVolume = v;
                this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
            };

        fxVolumeSlider.onValueChange = (v) =>
            {
                persistentData.players[0].fxVolume = v;
                this.FindMany<VolumeController>().ForEach(vc => vc.UpdateVolume());
            };
    }


    // Messages
    void OnGamePadToggle()
    {
        var persistentData = PersistentData.Sing;
        // Any style other than Stick becomes Stick, and only Stick flips to Tilt.
        persistentData.players[0].gamepadStyle = (persistentData.players[0].gamepadStyle == GamepadStyle.Stick) ? GamepadStyle.Tilt : GamepadStyle.Stick;
        gamePadLabel.text = LocalisationUtility.GetGamepadStyleName(persistentData.players[0].gamepadStyle, persistentData.players[0].ControllerType);
    }

    void OnPowerupsToggle()
    {
        var persistentData = PersistentData.Sing;
        // The label is rebuilt from the new flag so the shown On/Off always matches the stored
        // value.
        persistentData.players[0].powerupsEnabled = !persistentData.players[0].powerupsEnabled;
        powerupsLabel.text = LocalisationUtility.GetLabel(LabelID.Powerups) + " : "
            + (persistentData.players[0].powerupsEnabled ? LocalisationUtility.GetLabel(LabelID.On) : LocalisationUtility.GetLabel(LabelID.Off));
    }

    void MoreFX()
    {
        // One tenth is one of the eleven steps set in Show; the hover on the right arrow is
        // cleared 0.1 seconds later.
        fxVolumeSlider.sliderValue += 0.1f;
        this.Invoke(() => fxRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }

    void MoreUI()
    {
        uiVolumeSlider.sliderValue += 0.1f;
        this.Invoke(() => uiRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }

    void MoreMusic()
    {
        musicVolumeSlider.sliderValue += 0.1f;
        this.Invoke(() => musicRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }

    void LessFX()
    {
        // This mirrors MoreFX, stepping down and clearing the hover on the left arrow instead.
        fxVolumeSlider.sliderValue -= 0.1f;
        this.Invoke(() => fxLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }

    void LessUI()
    {
        uiVolumeSlider.sliderValue -= 0.1f;
        this.Invoke(() => uiLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }

    void LessMusic()
    {
        musicVolumeSlider.sliderValue -= 0.1f;
        this.Invoke(() => musicLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
    }
    
    void ClearSave()
    {
        // Only switches the menu; clearing itself is left to the confirmation screen.
        PersistentData.Sing.Menu = Menus.ConfirmClearData;
    }

    void SignIn()
    {
        PersistentData.Sing.Menu = Menus.SignIn;
    }

    void Update()
    {
        // Update sliders by continuous inputs
        float input = 0;
        if (InputManager.MenuRight(0))
        {
            input += 1;
        }
        if (InputManager.MenuLeft(0))
        {
            input -= 1;
        }
        // input is -1, 0 or 1, so holding both directions cancels to 0 and counts as released.
        if (Mathf.Abs(input) > 0.75f)
        {
            timer += Time.deltaTime;
            // Example: after release timer is 1, so the first held frame passes 0.25 at once and
            // resets it to 0; later repeats come every 0.25 seconds.
            if (timer > 0.25f)
            {
                timer = 0;
                // Only the arrow beside the focused slider is flashed; if no volume slider has
                // focus, no arrow changes.
                if (input < -0.75f)
                {
                    if (UICamera.selectedObject == fxVolumeSlider.gameObject)
                    {
                        fxLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        // The hover is dropped after 0.24 seconds, just before the next 0.25
                        // second repeat can raise it again.
                        this.Invoke(() => fxLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                    if (UICamera.selectedObject == musicVolumeSlider.gameObject)
                    {
                        musicLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        this.Invoke(() => musicLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                    if (UICamera.selectedObject == uiVolumeSlider.gameObject)
                    {
                        uiLeftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        this.Invoke(() => uiLeftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                }
                else
                {
                    if (UICamera.selectedObject == fxVolumeSlider.gameObject)
                    {
                        fxRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        this.Invoke(() => fxRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                    if (UICamera.selectedObject == musicVolumeSlider.gameObject)
                    {
                        musicRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        this.Invoke(() => musicRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                    if (UICamera.selectedObject == uiVolumeSlider.gameObject)
                    {
                        uiRightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                        this.Invoke(() => uiRightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.24f);
                    }
                }
                // Runs on every repeat, even when no volume slider has focus.
                this.FindMany<VolumeController>().ForEach(v => v.UpdateVolume());
            }
        }
        else
        {
            timer = 1;
        }
    }
}
