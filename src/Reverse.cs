/*
 * Touch button that drives InputManager.isReversing and keeps wasReversing one step behind it.
 */
using UnityEngine;

public class Reverse : MonoBehaviour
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
        // Only isReversing is cleared here; wasReversing catches up at the next LateUpdate.
        InputManager.isReversing = false;
    }

    private void OnPress(bool isPressed)
    {
        // Saves the old state before updating, so wasReversing differs from isReversing from a
        // press change until that frame's LateUpdate.
        InputManager.wasReversing = InputManager.isReversing;
        InputManager.isReversing = isPressed;
    }

    private void LateUpdate()
    {
        // Brings wasReversing level with isReversing at the end of every frame.
        InputManager.wasReversing = InputManager.isReversing;
    }
}
