/*
 * Base for a menu option drawn as locked or unlocked. Display first calls the subclass's OnUnlock,
 * which runs before locked is read, then sets sprite and label alphas and the button's resting
 * alpha to match. It enables the button only when the option is unlocked.
 */
using UnityEngine;

public abstract class Option : MonoBehaviour
{
    public bool locked = false;
    public UISprite background;
    public UISprite foreground;
    public UISprite lockedSprite;
    public UILabel costLabel;

    protected abstract void OnUnlock();

    protected void Display()
    {
        var button = this.GetComponent<UIButtonColor>();
        OnUnlock();

        if (locked)
        {
            lockedSprite.alpha = 1.0f;
            background.alpha = 0.5f;
            foreground.alpha = 1.0f;
            costLabel.alpha = 1.0f;
            button.defaultColor = new Color(
                button.defaultColor.r,
                button.defaultColor.g,
                button.defaultColor.b,
                0.5f);
            button.enabled = false;
        }
        else
        {
            lockedSprite.alpha = 0.0f;
            foreground.alpha = 1.0f;
            background.alpha = 1.0f;
            costLabel.alpha = 0.0f;
            button.defaultColor = new Color(
                button.defaultColor.r,
                button.defaultColor.g,
                button.defaultColor.b,
                1.0f);
            button.enabled = true;
        }

        foreground.MakePixelPerfect();
        // The multiplication compounds, so each call to Display moves the foreground another
        // factor of 1.5 from its parent's origin.
        foreground.transform.localPosition *= 1.5f;
    }
}
