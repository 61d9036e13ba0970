/*
 * Confirmation dialog used for three menu values: confirming an unlock, buying a coin bundle, and
 * the not-enough-coins notice. The static mode, itemIndex and costIndex choose what is shown and
 * bought, and must hold the intended values before Show runs. Show subscribes to credit changes,
 * draws the coin stack and credit label, fills the info text, and redirects when an unlock is
 * unaffordable. Confirm buys credit, sends the player to the coin shop, or spends coins on the
 * chosen unlock, depending on PersistentData's Menu value.
 */
using System;
using System.Collections;

using UnityEngine;

public class PurchaseMenu : MenuPanel
{
    public static PurchaseMode mode;
    public static int itemIndex;
    /// <summary>
    /// Index into PurchaseItemMenu's coin arrays, read only in the PurchaseCoins state.
    /// </summary>
    public static int costIndex;

    public UISprite coinSprite;
    public UILabel creditLabel;
    public UILabel infoLabel;
    public GameObject coinPanel;

    System.Collections.ArrayList coins = new System.Collections.ArrayList();

    public override Menus MenuType
    {
        // Bitwise combination of the three menu values this panel serves.
        get { return Menus.PurchaseConfirmation | Menus.PurchaseCoins | Menus.NotEnoughCoins; }
    }

    /// <summary>
    /// Coin price of the current mode: Tour costs 650, Character 300, vehicles 200 and Adventure
    /// 140. Any other mode throws.
    /// </summary>
    public static uint Cost
    {
        get
        {
            switch (mode)
            {
                case PurchaseMode.Adventure:
                    return 140;
                case PurchaseMode.Plane:
                case PurchaseMode.Boat:
                case PurchaseMode.Car:
                    return 200;
                case PurchaseMode.Tour:
                    return 650;
                case PurchaseMode.Character:
                    return 300;
                default:
                    throw new NotImplementedException();
            }
        }
    }

    public override void Show(int delta)
    {
        var pd = PersistentData.Sing;
        base.Show(delta);
        pd.purchases.CreditChanged += UpdateCredit;
        UpdateCredit(pd.purchases.Credit);
        infoLabel.text = GetInfoText();
        // Runs last, after the label and text are set.
        OpenShopIfNotEnoughMoney(pd);
    }

    /// <summary>
    /// Acts only in PurchaseConfirmation. A Tour at 650 with 400 credit first goes back one menu,
    /// then sets Menu to NotEnoughCoins.
    /// </summary>
    static void OpenShopIfNotEnoughMoney(PersistentData pd)
    {
        if (pd.Menu == Menus.PurchaseConfirmation && pd.purchases.Credit < Cost)
        {
            MenuController.Back();
            pd.Menu = Menus.NotEnoughCoins;
        }
    }

    public override void Hide(int delta)
    {
        base.Hide(delta);
        PersistentData.Sing.purchases.CreditChanged -= UpdateCredit;
    }

    /// <summary>
    /// The coin and not-enough states are checked first, so mode is ignored in them. Adventures are
    /// named through itemIndex + 1, characters by casting itemIndex to Character, and other unlocks
    /// show itemIndex + 1 as a number.
    /// </summary>
    string GetInfoText()
    {
        var pd = PersistentData.Sing;
        if (pd.Menu == Menus.PurchaseCoins)
        {
            var coinsInfoText = LocalisationUtility.GetLabel(LabelID.CoinsPurchase);
            return string.Format(coinsInfoText, PurchaseItemMenu.coinQuantities[costIndex],
                PurchaseItemMenu.coinPrices[costIndex]);
        }
        if (pd.Menu == Menus.NotEnoughCoins)
        {
            var notEnoughInfo = LocalisationUtility.GetLabel(LabelID.NotEnoughCoinsInfo);
            return notEnoughInfo;
        }

        switch (mode)
        {
            case PurchaseMode.Adventure:
                var adventureInfo = LocalisationUtility.GetLabel(LabelID.AdventurePurchase);
                return string.Format(adventureInfo, LocalisationUtility.GetAdventureName(itemIndex + 1), PurchaseMenu.Cost);
            case PurchaseMode.Character:
                var characterInfo = LocalisationUtility.GetLabel(LabelID.CharacterPurchase);
                return string.Format(characterInfo, LocalisationUtility.GetCharacterName((Character)itemIndex), PurchaseMenu.Cost);
            case PurchaseMode.Tour:
                var tourInfo = LocalisationUtility.GetLabel(LabelID.TourPurchase);
                return string.Format(tourInfo, itemIndex + 1, PurchaseMenu.Cost);
            case PurchaseMode.Plane:
                var planeInfo = LocalisationUtility.GetLabel(LabelID.PlanePurchase);
                return string.Format(planeInfo, itemIndex + 1, PurchaseMenu.Cost);
            case PurchaseMode.Boat:
                var boatInfo = LocalisationUtility.GetLabel(LabelID.BoatPurchase);
                return string.Format(boatInfo, itemIndex + 1, PurchaseMenu.Cost);
            case PurchaseMode.Car:
                var carInfo = LocalisationUtility.GetLabel(LabelID.CarPurchase);
                return string.Format(carInfo, itemIndex + 1, PurchaseMenu.Cost);
            default:
                throw new InvalidOperationException();
        }
    }

    void UpdateCredit(object sender, EventArgs<uint> e)
    {
        UpdateCredit(e.Value);
    }

    /// <summary>
    /// Same logic as PurchaseItemMenu's coin drawing: one sprite per 20 credit, at most 31 sprites,
    /// and the "none" label at zero because ##,### prints nothing for 0.
    /// </summary>
    void UpdateCredit(uint credit)
    {
        // Delete already existing coins.
        ArrayList newCoins = new ArrayList();

        for (int i = 0; i < coins.Count; i++)
        {
            if (coins[i] != null)
            {
                Destroy((UISprite)coins[i]);
            }
        }

        if (coinPanel != null)
        {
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
            creditLabel.text = LocalisationUtility.GetLabel(LabelID.Credit) + " (KC) " + credit.ToString("##,###");
        }
        else
        {
            creditLabel.text = LocalisationUtility.GetLabel(LabelID.Credit) + " " + LocalisationUtility.GetLabel(LabelID.None);
        }
    }

    /// <summary>
    /// Branches on the current Menu value first, and on mode only for unlock confirmations.
    /// </summary>
    void Confirm()
    {
        var pd = PersistentData.Sing;
        if (pd.Menu == Menus.PurchaseCoins)
        {
            // Buys the bundle chosen by costIndex.
            pd.purchases.PurchaseCredit(PurchaseItemMenu.coinQuantities[costIndex]);
        }
        else if (pd.Menu == Menus.NotEnoughCoins)
        {
            // Backs out of this dialog before switching Menu to the coin shop.
            MenuController.Back();            
            pd.Menu = Menus.PurchaseItem;
        }
        else
        {
            // Checks credit against Cost again before the purchase call below.
            OpenShopIfNotEnoughMoney(pd);

            // Modes with no case here are skipped without a purchase.
            switch (mode)
            {
                case PurchaseMode.Adventure:
                    pd.purchases.PurchaseAdventure(itemIndex);
                    break;
                case PurchaseMode.Character:
                    pd.purchases.PurchaseCharacter(itemIndex);
                    break;
                case PurchaseMode.Tour:
                    pd.purchases.PurchaseTour(itemIndex);
                    break;
                case PurchaseMode.Plane:
                    pd.purchases.PurchasePlane(itemIndex);
                    break;
                case PurchaseMode.Boat:
                    pd.purchases.PurchaseBoat(itemIndex);
                    break;
                case PurchaseMode.Car:
                    pd.purchases.PurchaseCar(itemIndex);
                    break;
            }
        }
    }

    void Deny()
    {
        MenuController.Back();
    }
}
