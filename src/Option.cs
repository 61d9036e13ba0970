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
        var collider = this.GetComponent<UIButtonColor>();
        OnUnlock();

        if (locked)
        {
            lockedSprite.alpha = 1.0f;
            background.alpha = 0.5f;
            foreground.alpha = 1.0f;
            costLabel.alpha = 1.0f;
            collider.defaultColor = new Color(
                collider.defaultColor.r,
                collider.defaultColor.g,
                collider.defaultColor.b,
                0.5f);
            collider.enabled = false;
        }
        else
        {
            lockedSprite.alpha = 0.0f;
            foreground.alpha = 1.0f;
            background.alpha = 1.0f;
            costLabel.alpha = 0.0f;
            collider.defaultColor = new Color(
                collider.defaultColor.r,
                collider.defaultColor.g,
                collider.defaultColor.b,
                1.0f);
            collider.enabled = true;
        }

        foreground.MakePixelPerfect();
        foreground.transform.localPosition *= 1.5f;
    }
}
