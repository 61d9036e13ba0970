/*
 * Touch button that mirrors its pressed state into InputManager.touchPowerupButton. The flag is
 * cleared on Start and OnDestroy, so a removed button can't leave the powerup held.
 */
using UnityEngine;

public class PowerupButton : MonoBehaviour
{
    private void Start()
    {
        ResetValues();
    }

    private void OnDestroy()
    {
        ResetValues();
    }

    private void ResetValues()
    {
        InputManager.touchPowerupButton = false;
    }

    private void OnPress(bool isPressed)
    {
        InputManager.touchPowerupButton = isPressed;
    }
}
