/*
 * Shows one player's controller card: sprites tinted with the player's colour, plus either a
 * "PressPlus" prompt for an inactive slot or the controller's image with a steering-style label.
 * For the two controller types with an accelerometer, menu left or right toggles between stick and
 * tilt steering, and in tilt mode the sprite sways each frame. ChooseController must run first,
 * because it sets the player index every other method reads.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ControlIdentifier : MonoBehaviour
{
    /// <summary>
    /// Set only by ChooseController; until then it is 0, so the card reads player 0's data.
    /// </summary>
    int player;
    public UILabel steeringLabel;
    public UISprite sprite;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject indicatorIcon;
    public UISprite indicatorBar;
    public List<string> controllerNames = new List<string>();
    public GameObject indicator;
    bool newPress;

    float scaleMultiplier;
    public float ScaleMultiplier
    {
        get { return scaleMultiplier; }
    }

    void SetSpriteColor(GameObject go)
    {
        foreach (UISprite s in go.GetComponentsInChildren<UISprite>(true))
        {
            Color c = PersistentData.Sing.playerColours[player];
            // Each sprite keeps its own alpha while taking the player's colour.
            c.a = s.color.a;
            s.color = c;
        }
    }

    public void ChooseController(int player, bool active)
    {
        this.player = player;
        int index = (int)PersistentData.Sing.players[player].ControllerType;
        // A ControllerType value of 256 is treated as index 0 for the sprite list and the label.
        if (index == 256)
            index = 0;
        SetSpriteColor(gameObject);
        if (!active)
        {
            steeringLabel.gameObject.SetActive(false);
            indicator.SetActive(false);
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            scaleMultiplier = 1f;
            sprite.spriteName = "PressPlus";
            sprite.MakePixelPerfect();
        }
        else
        {
            bool hasAccel = HasAccelerometer();
            leftArrow.SetActive(hasAccel);
            rightArrow.SetActive(hasAccel);
            steeringLabel.gameObject.SetActive(hasAccel);
            GamepadStyle gamepadStyle = PersistentData.Sing.players[player].gamepadStyle;
            steeringLabel.text = LocalisationUtility.GetGamepadStyleName(gamepadStyle, (uint)index);
            scaleMultiplier = 1f;
            sprite.spriteName = controllerNames[index];
            sprite.MakePixelPerfect();
            sprite.transform.localScale *= ScaleMultiplier;
            // The icon moves 11 units right per player, from -16.5 for player 0 to 5.5 for player
            // 2.
            indicatorIcon.transform.localPosition = (5.5f + 11f * player - 22f) * Vector3.right + Vector3.up * 0.5f;
        }
    }

    private bool HasAccelerometer()
    {
        int index = (int)PersistentData.Sing.players[player].ControllerType;
        // Only these two InputManager controller types count as having an accelerometer.
        return index == InputManager.WIIREMOTE || index == InputManager.WIIUGAMEPAD;
    }

    /// <summary>
    /// Both directions call the same toggle, because there are only two styles.
    /// </summary>
    void Next()
    {
        ToggleGamepadStyle();
    }

    void Previous()
    {
        ToggleGamepadStyle();
    }

    private void ToggleGamepadStyle()
    {
        if (!HasAccelerometer())
            return;

        GamepadStyle newStyle = PersistentData.Sing.players[player].gamepadStyle == GamepadStyle.Stick
            ? GamepadStyle.Tilt : GamepadStyle.Stick;
        PersistentData.Sing.players[player].gamepadStyle = newStyle;
        // Stopping any running tween and resetting time restarts the sway from zero; leaving tilt
        // rotates the sprite back upright.
        iTween.Stop(sprite.gameObject);
        time = 0f;
        if (PersistentData.Sing.players[player].gamepadStyle != GamepadStyle.Tilt)
            sprite.gameObject.RotateTo(Vector3.zero);
        steeringLabel.text = LocalisationUtility
            .GetGamepadStyleName(PersistentData.Sing.players[player].gamepadStyle,
            PersistentData.Sing.players[player].ControllerType);
    }

    float time;
    void Update()
    {        
        CycleControlSchemeOnHorizontalInput();
        SwayControllerIfAccel();
    }

    private void SwayControllerIfAccel()
    {
        // The angle is 5 degrees times the sine of a clock advancing 4 per second, giving one full
        // sway about every 1.57 seconds.
        if (PersistentData.Sing.players[player].gamepadStyle == GamepadStyle.Tilt)
            sprite.transform.rotation = Quaternion.AngleAxis(5f * Mathf.Sin(time += Time.deltaTime * 4f), Vector3.forward);
    }

    private void CycleControlSchemeOnHorizontalInput()
    {
        // Right and left held together cancel to 0.
        int sign = 0;
        if (InputManager.MenuRight((uint)player))
            sign++;
        if (InputManager.MenuLeft((uint)player))
            sign--;
        if (Mathf.Abs(sign) > 0.5f)
        {
            // A held direction fires only once; newPress resets only after a frame with no net
            // horizontal input.
            if (newPress)
            {
                newPress = false;
                if (sign < -0.5f)
                {
                    // The arrow receives a click plus a 0.1 second hover flash, as if it had been
                    // pressed.
                    leftArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    leftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                    this.Invoke(() => leftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
                }
                else
                {
                    rightArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    rightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                    this.Invoke(() => rightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
                }
            }
        }
        else
            newPress = true;
    }
}
