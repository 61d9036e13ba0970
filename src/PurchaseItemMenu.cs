/*
 * Coin shop panel that shows the credit as a stack of coin sprites and a label, and lists only the
 * coin bundles the player may still need. Show goes straight back when nothing is left to buy.
 * Otherwise it subscribes to credit changes, and each change redraws the coins and rebuilds the
 * items. Hide unsubscribes, so the handler stops running once the panel is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PurchaseItemMenu : MenuPanel
{
    public UISprite coinSprite;
    public UILabel creditLabel;
    public GameObject coinPanel;
    public GameObject itemParent;
    public PurchaseableItem itemPrefab;
    ArrayList coins = new ArrayList();
    List<PurchaseableItem> items = new List<PurchaseableItem>();

    /// <summary>
    /// Parallel arrays: bundle i gives coinQuantities[i] coins for coinPrices[i]. PurchaseMenu
    /// reads both by the same index.
    /// </summary>
    public static uint[] coinQuantities = { 150, 400, 900, 4800 };
    public static float[] coinPrices = { 1.99F, 4.99F, 9.99F, 49.99F };

    public override Menus MenuType
    {
        get { return Menus.PurchaseItem; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);

        if (!PersistentData.Sing.purchases.UnpurchasedItems.Any())
        {
            MenuController.Back();
            return;
        }

        PersistentData.Sing.purchases.CreditChanged += UpdateCredit;
        UpdateCredit(PersistentData.Sing.purchases.Credit);
        Rearrange();
    }

    public override void Hide(int delta)
    {
        base.Hide(delta);
        PersistentData.Sing.purchases.CreditChanged -= UpdateCredit;
    }

    void UpdateCredit(object sender, EventArgs<uint> e)
    {
        UpdateCredit(e.Value);
        Rearrange();
    }

    void UpdateCredit(uint credit)
    {
        // Delete already existing coins.
        ArrayList newCoins = new ArrayList();

        // Each coin from the previous call is passed to Destroy before the new stack is built.
        for (int i = 0; i < coins.Count; i++)
        {
            if (coins[i] != null)
            {
                Destroy((UISprite)coins[i]);
            }
        }

        if (coinPanel != null)
        {
            // One coin per 20 credit, stacked 10 units apart, and the i > 30 test caps the stack
            // at 31 coins. Credit 130 gives 6 coins from y = 35 to 85; credit 1000 would give 50
            // but stops at 31.
            for (int i = 0; i < credit / 20; ++i)
            {
                if (i > 30)
                {
                    break;
                }
                UISprite tempCoin = coinSprite.InstantiateToParentLocal<UISprite>(coinPanel.transform);
                newCoins.Add(tempCoin);
                tempCoin.transform.localPosition = i * 10 * Vector3.up + new Vector3(150, 35, 0);
            }

            // Add new extra coins.
            coins = newCoins;
        }

        if (credit > 0)
        {
            // The ##,### format adds group separators, and it would print nothing for 0, so zero
            // credit takes the other branch.
            creditLabel.text = LocalisationUtility.GetLabel(LabelID.Credit) + " (KC) " + credit.ToString("##,###");
        }
        else
        {
            creditLabel.text = LocalisationUtility.GetLabel(LabelID.Credit) + " " + LocalisationUtility.GetLabel(LabelID.None);
        }
    }

    void Deny()
    {
        MenuController.Back();
    }

    public void Rearrange()
    {
        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i].gameObject);
        }

        items = new List<PurchaseableItem>();

        // Bundle i is offered only while the previous bundle's size plus credit does not exceed
        // the cost of everything unbought. With credit 100 and cost 600, bundles 0, 1 and 2 show
        // (0, 250 and 500 are at most 600), and bundle 3 stops (900 + 100 > 600).
        for (int i = 0, total = coinQuantities.Count(); i < total; i++)
        {
            var pd = PersistentData.Sing;
            var previousValue = i > 0 ? coinQuantities[i - 1] : 0u;
            if (previousValue + pd.purchases.Credit > pd.purchases.TotalPurchasableCost)
            {
                break;
            }

            var item = itemPrefab.InstantiateToParentLocal(itemParent.transform);
            item.coinValue = coinQuantities[i];
            item.purchaseCost = coinPrices[i];
            item.id = i;
            // Placement uses the full bundle count, not the number actually shown.
            item.transform.localPosition = LocateShopItem(i, total);
            items.Add(item);
        }
    }

    /// <summary>
    /// Grid with rows = total / 2. With total 4 there are 2 rows and 2 columns: x = (i / 2 - 0.5) *
    /// 230 and y = 250 - (i % 2 + 0.5) * 250. So i = 0 to 3 land at (-115, 125), (-115, -125),
    /// (115, 125) and (115, -125).
    /// </summary>
    static Vector3 LocateShopItem(int i, int total)
    {
        var rows = total / 2;
        return (i % rows + 0.5f) * 250 * Vector3.down + (i / 2 - 0.5f) * 230 * Vector3.right +
            ((total / rows) * 250 / 2) * Vector3.up;
    }
}
