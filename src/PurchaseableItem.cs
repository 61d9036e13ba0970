/*
 * A Unity shop entry that, on Start, shows its price as a dollar label, picks a background sprite
 * by purchase type and id, and makes its button opaque and active. Clicking stores its id for the
 * purchase menu and switches to that menu.
 */
using UnityEngine;

public sealed class PurchaseableItem : MonoBehaviour
{
    public UILabel label;
    public UISprite background;
    public UIButtonKeys buttonKeys;
    
    public uint coinValue;
    public float purchaseCost;
    public int id;
    public PurchaseType type;
    
    private void Start()
    {
        label.text = GetInfoText();
        Display();
    }

    private void Display()
    {
        var buttonColor = GetComponent<UIButtonColor>();
        
        label.alpha = 1f;
        background.alpha = 1f;
        if (type == PurchaseType.Coin)
        {
            // Sprite names are one-based, so id 0 gives "Coins01".
            background.spriteName = "Coins0" + (id + 1);
        }
        else
        {
            background.spriteName = "FullgameShopIcon";
        }
        
        // Only alpha changes; the existing RGB tint is kept.
        buttonColor.defaultColor = new Color(buttonColor.defaultColor.r, buttonColor.defaultColor.g,
                                             buttonColor.defaultColor.b, 1f);

        buttonColor.enabled = true;
        buttonKeys.enabled = true;
    }

    private string GetInfoText()
    {
        // Default float formatting, so 0.99 shows "$0.99" but 2 shows "$2".
        return string.Format("${0}", purchaseCost);
    }

    private void OnClick()
    {
        // Set before the menu switch, so the purchase menu can see which item was picked.
        PurchaseMenu.costIndex = id;
        PersistentData.Sing.Menu = Menus.PurchaseCoins;
    }
}
