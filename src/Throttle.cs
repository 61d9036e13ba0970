using UnityEngine;

/// <summary>
/// Provides input feedback for the touch controls.
/// </summary>
public class Throttle : HKBehaviour {

    #region Public Properties

    public GameObject sprite;
    public float threshold = 10.0f;

    #endregion

    private float throttleY, throttleX;
    private Vector3 spriteOrigin;

    #region Unity Methods

    /// <summary>
    /// Run this every time the script is loaded
    /// </summary>
    private void Start() {
        spriteOrigin = sprite.transform.localPosition;
        ResetValues();
        UpdateSpriteVisibility();
    }

    private void OnDestroy() {
        ResetValues();
    }

    private void ResetValues() {
        throttleY = 0.0f;
        throttleX = 0.0f;
        UpdateAxisValues();
    }

    /// <summary>
    /// Called when the screen is pressed.
    /// </summary>
    /// <param name="isPressed">If set to <c>true</c> is pressed.</param>
    private void OnPress(bool isPressed) {
        if (isPressed) {
            return;
        } else {
            throttleX = 0.0f;
            throttleY = 0.0f;
            UpdateAxisValues();
        }
    }

    private void Update() {
        sprite.transform.localPosition = spriteOrigin + new Vector3(Mathf.Clamp(throttleX, -1, 1) * 25, Mathf.Clamp(throttleY, -1, 1) * 25, 0.0f);
    }

    /// <summary>
    /// Called when the input is dragged.
    /// </summary>
    /// <param name="delta">How far the finger moved.</param>
    private void OnDrag(Vector2 delta) {
        throttleY += delta.y / threshold;
        throttleX += delta.x / threshold;

        UpdateAxisValues();
    }

    private void UpdateAxisValues() {
        InputManager.touchHorizontalAxis = Mathf.Clamp(throttleX, -1.0f, 1.0f);
        InputManager.touchVerticalAxis = Mathf.Clamp(throttleY, -1.0f, 1.0f);
    }

    private void UpdateSpriteVisibility() {
        sprite.gameObject.SetActive(PersistentData.Sing.players[0].gamepadStyle == GamepadStyle.Stick);
    }

    #endregion

    #region Overrides

    protected override void OnPause(PauseController controller) {
        base.OnPause(controller);
        UpdateSpriteVisibility();
    }

    protected override void OnPlay(PauseController controller) {
        base.OnPlay(controller);
        UpdateSpriteVisibility();
    }

    #endregion
}
