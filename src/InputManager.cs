/*
 * Static facade that turns Unity input axes and buttons plus touch state into per-player queries
 * for driving code. Touch controls and reversing come in through the public static fields, which
 * methods combine with Input reads; the Down and Up variants for power-up and reverse derive edges
 * from these flags. GamepadStyle picks the steering source: Stick style blends touch and axis
 * input, otherwise device tilt is used. The playerNumber argument does not select a device, and
 * the drift, D-pad, menu, plus and minus queries all return false.
 */
using UnityEngine;

public static class InputManager
{
    // WiiUGamepad | CC | WiiMote (sideway)
    public const uint WIIUGAMEPAD = 0x00000000;
    /// <summary>
    /// Apart from the zero value above, each of these controller-type values sets one distinct bit,
    /// so they can be combined and tested with bitwise masks.
    /// </summary>
    public const uint CLASSICCONTROLLER = 0x00000001;
    public const uint WIIREMOTE = 0x00000002;
    public const uint WIIUPROCONTROLLER = 0x00000004;
    public const uint TOUCH = 0x00000008;

    public static GamepadStyle GamepadStyle
    {
        get
        {
            var data = PersistentData.Sing;
            // Outside the in-game screen of a game, including the pause menu, the style is always
            // Stick, so tilt steering applies only during active play.
            if ((data.Menu == Menus.Game) && (data.IngameMenu == IngameMenus.Game))
                return data.players[0].gamepadStyle;
            return GamepadStyle.Stick;
        }
    }

    public static bool AccelerateGetButton(uint playerNumber)
    {
        if (!CheckConnection(playerNumber))
            return false;

        // Acceleration counts as held whenever the connection check passes and the player is not
        // reversing.
        return !isReversing;
    }

    public static bool AccelerateGetButtonUp(uint playerNumber)
    {
        var res = false;
        prevTouchAccelerationUp = 1f;
        return res && !isReversing;
    }

    public static bool AccelerateGetButtonDown(uint playerNumber)
    {
        var res = prevTouchAccelerationDown < 0.1f;
        prevTouchAccelerationDown = 1f;
        // A press of the Accelerate input button returns true even while reversing, since it is
        // checked before isReversing.
        if (Input.GetButtonDown("Accelerate"))
            return true;
        return res && !isReversing;
    }

    public static bool PowerupGetButton(uint playerNumber)
    {
        if (Input.GetButton("Powerup"))
            return true;
        return touchPowerupButton || touchPowerupButtonHolding;
    }

    public static bool PowerupGetButtonDown(uint playerNumber)
    {
        // A touch press reports Down once: the holding flag is set here, so later calls return
        // false until PowerupGetButtonUp clears it after release. Because these calls change
        // state, a second call in the same frame does not see the same edge.
        if (touchPowerupButton && !touchPowerupButtonHolding)
        {
            touchPowerupButtonHolding = true;
            return true;
        }

        return Input.GetButtonDown("Powerup");
    }

    public static bool PowerupGetButtonUp(uint playerNumber)
    {
        if (!touchPowerupButton && touchPowerupButtonHolding)
        {
            touchPowerupButtonHolding = false;
            return true;
        }

        return Input.GetButtonUp("Powerup");
    }

    public static float GetHorizontalAxis(uint playerNumber)
    {
        if (!CheckConnection(playerNumber))
            return 0f;
        if (GamepadStyle == GamepadStyle.Stick)
        {
            // Cubing the stick axis softens small deflections while keeping the sign; touch input
            // is scaled by 1.1 and the sum clamped to -1..1. Example: touch 0.5 and stick 0.5 give
            // 0.55 + 0.125 = 0.675.
            return Mathf.Clamp(touchHorizontalAxis * 1.1f + Mathf.Pow(Input.GetAxis("Horizontal"), 3), -1, 1);
        }
        // Tilt steering multiplies accelerometer x by 4 and is not clamped.
        return Input.acceleration.x * HORIZONTAL_TILT_MULTIPLIER;
    }

    public static float GetAlternateHorizontalAxis(uint playerNumber)
    {
        return 0f;
    }

    public static float GetVerticalAxis(uint playerNumber)
    {
        if (!CheckConnection(playerNumber))
            return 0f;
        if (GamepadStyle == GamepadStyle.Stick)
        {
            return Mathf.Clamp(touchVerticalAxis + Mathf.Pow(Input.GetAxis("Vertical"), 3), -1, 1);
        }
        // Vertical tilt uses negated z acceleration times 20, also unclamped.
        return -Input.acceleration.z * VERTICAL_TILT_MULTIPLIER;
    }

    public static bool GetButtonReverse(uint playerNumber)
    {
        if (Input.GetButton("Brake"))
            return true;
        return isReversing;
    }

    public static bool GetButtonReverseDown(uint playerNumber)
    {
        if (Input.GetButtonDown("Brake"))
            return true;
        // The edge comes from comparing wasReversing with isReversing; both are set outside these
        // methods, so it is a true press edge only if wasReversing holds the previous frame's
        // value.
        return !wasReversing && isReversing;
    }

    public static bool GetButtonReverseUp(uint playerNumber)
    {
        if (Input.GetButtonUp("Brake"))
            return true;
        return wasReversing && !isReversing;
    }

    public static bool DriftGetButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool DriftGetButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool DriftGetButton(uint playerNumber)
    {
        return false;
    }

    public static bool DPadDownButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool DPadDownButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool DPadDownButton(uint playerNumber)
    {
        return false;
    }

    public static bool DPadUpButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool DPadUpButton(uint playerNumber)
    {
        return false;
    }

    public static bool DPadUpButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool DPadLeftButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool DPadLeftButton(uint playerNumber)
    {
        return false;
    }

    public static bool DPadLeftButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool DPadRightButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool DPadRightButton(uint playerNumber)
    {
        return false;
    }

    public static bool DPadRightButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool MenuBackButton(uint playerNumber)
    {
        return false;
    }

    public static bool MenuBackButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool MenuDown(uint playerNumber)
    {
        return false;
    }

    public static bool MenuUp(uint playerNumber)
    {
        return false;
    }

    public static bool MenuLeft(uint playerNumber)
    {
        return false;
    }

    public static bool MenuRight(uint playerNumber)
    {
        return false;
    }

    public static bool MenuBackButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool MenuSelectButton(uint playerNumber)
    {
        return false;
    }

    public static bool MenuSelectButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool MenuSelectButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool PlusButton(uint playerNumber)
    {
        return false;
    }

    public static bool PlusButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool PlusButtonDown(uint playerNumber)
    {
        return false;
    }

    public static bool MinusButton(uint playerNumber)
    {
        return false;
    }

    public static bool MinusButtonUp(uint playerNumber)
    {
        return false;
    }

    public static bool MinusButtonDown(uint playerNumber)
    {
        return false;
    }

    public static void Rumble(uint playerNumber)
    {
        // Vibrates the handheld device; playerNumber is ignored.
        Handheld.Vibrate();
    }

    public static bool CheckConnection(uint playerNumber)
    {
        if (SystemInfo.deviceType == DeviceType.Desktop ||
            PersistentData.Sing.HumanPlayers.Count <= playerNumber ||
            PersistentData.Sing.Menu == Menus.ControlSetup)
            return true;

        return true;
    }

    #region Private Stuff

    private const float HORIZONTAL_TILT_MULTIPLIER = 4f;
    private const float VERTICAL_TILT_MULTIPLIER = 20f;

    /// <summary>
    /// Except touchPowerupButtonHolding, this class never writes these fields; they are public so
    /// other code can feed touch and reverse state in.
    /// </summary>
    public static float touchHorizontalAxis, touchVerticalAxis;
    public static bool touchPowerupButton, touchPowerupButtonHolding;

    public static bool isReversing, wasReversing;
    static float prevTouchAccelerationUp = 1, prevTouchAccelerationDown = 1;

    public static void Init()
    {
    }

    #endregion
}
