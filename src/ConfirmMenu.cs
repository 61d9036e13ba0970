using System;
using UnityEngine;

public sealed class ConfirmMenu : MenuPanel
{
    public GameObject confirm;
    public GameObject cancel;
    public UILabel continueLabel;
    public UILabel confirmLabel;
    public UILabel cancelLabel;
    public UILabel info;
    public static Action purchaseConfirmationAction;

    static bool attemptingSignIn;
    static ConfirmMenu waiting;

    public override Menus MenuType
    {
        get { return 
            Menus.SignIn
            | Menus.ConfirmNavigation 
            | Menus.ConfirmClearData
            | Menus.ConfirmUnsavedPurchase; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = cancel;
        info.text = GetConfirmationMessage();
        continueLabel.text = LocalisationUtility.GetLabel(LabelID.ContinueQuestion);

        if (PersistentData.Sing.Menu == Menus.ConfirmNavigation)
            controller.HideBack();

        if (PersistentData.Sing.Menu == Menus.ConfirmUnsavedPurchase)
        {
            cancelLabel.text = LocalisationUtility.GetLabel(LabelID.SignIn);
            CheckIfStillSigningIn();
            CheckIfIsSignedIn();
        }
        else
            cancelLabel.text = LocalisationUtility.GetLabel(LabelID.Cancel);

        if (PersistentData.Sing.Menu == Menus.SignIn)
        {
            CheckIfIsSignedIn();
            CheckIfStillSigningIn();
        }

        if (attemptingSignIn && !SignIn.IsSignedIn && !SignIn.IsSigningIn)
        {
            OnSignInFailed(null, null);
            attemptingSignIn = false;
        }
    }

    private void CheckIfIsSignedIn()
    {
        if (SignIn.IsSignedIn)
            DisplaySignedIn();
    }

    private void DisplaySignedIn()
    {
        continueLabel.text = LocalisationUtility.GetLabel(LabelID.AlreadySignedIn);
        info.gameObject.SetActive(false);
        confirm.SetActive(false);
        cancel.SetActive(false);
    }

    private void CheckIfStillSigningIn()
    {
        if (SignIn.IsSigningIn)
            DisplayWait();
    }

    string GetConfirmationMessage()
    {
        switch (PersistentData.Sing.Menu)
        {
            case Menus.ConfirmNavigation:
                return LocalisationUtility.GetLabel(LabelID.TrackSelectReturnConfirmMessage);
            case Menus.ConfirmClearData:
                return LocalisationUtility.GetLabel(LabelID.ClearSaveConfirmMessage);
            case Menus.ConfirmUnsavedPurchase:
                return LocalisationUtility.GetLabel(LabelID.AuthConnectionMissing);
            case Menus.SignIn:
                return LocalisationUtility.GetLabel(LabelID.SignInInfo);
            default:
                throw new InvalidOperationException("Invalid menu for retrieval of confirmation message.");
        }
    }

    new void Cancel()
    {
        PersistentData persist = PersistentData.Sing;
        Menus current = persist.Menu;

        switch (current)
        {
            case Menus.ConfirmNavigation:
                persist.Menu = Menus.VehicleSelect;
                break;
            case Menus.ConfirmUnsavedPurchase:
                StartSignIn();
                break;
            default:
                MenuController.Back();
                break;
        }
    }

    new void Confirm()
    {
        PersistentData persist = PersistentData.Sing;
        if (persist.Menu == Menus.ConfirmClearData)
        {
            persist.ClearPlayerData();
            MenuController.Back();
        }
        else if (persist.Menu == Menus.ConfirmUnsavedPurchase)
        {
            purchaseConfirmationAction();
            PersistentData.Sing.Save();
            MenuController.Back();
        }
        else if (persist.Menu == Menus.SignIn)
            StartSignIn();
        else
            MenuController.Back();
    }

    void StartSignIn()
    {
        DisplayWait();
        controller.HideBack();
        attemptingSignIn = true;
        SignIn.Begin();
    }

    private void DisplayWait()
    {
        continueLabel.text = LocalisationUtility.GetLabel(LabelID.SignInFinalising);
        info.text = string.Empty;
        if (!ReferenceEquals(waiting, null))
        {
            SignIn.SignInFailed -= waiting.OnSignInFailed;
            SignIn.SignInCompleted -= waiting.OnSignInCompleted;
        }
        waiting = this;
        SignIn.SignInFailed += OnSignInFailed;
        SignIn.SignInCompleted += OnSignInCompleted;
        confirm.SetActive(false);
        cancel.SetActive(false);
    }

    private void OnSignInFailed(object sender, EventArgs e)
    {
        Debug.Log("Sign in failed");
        SignIn.SignInFailed -= OnSignInFailed;
        SignIn.SignInCompleted -= OnSignInCompleted;
        controller.ShowBack();
        if (gameObject)
        {
            confirm.SetActive(true);
            cancel.SetActive(true);
            string store = string.Empty;
#if UNITY_ANDROID
            store = LocalisationUtility.GetLabel(LabelID.GPG);
#elif UNITY_IPHONE || UNITY_IOS
            store = LocalisationUtility.GetLabel(LabelID.AppleStore);
#endif
            continueLabel.text = LocalisationUtility.GetLabel(LabelID.ContinueQuestion);
            info.text = string.Format(LocalisationUtility.GetLabel(LabelID.SignInFailed), store);
        }
    }

    private void OnSignInCompleted(object sender, EventArgs e)
    {
        SignIn.SignInFailed -= OnSignInFailed;
        SignIn.SignInCompleted -= OnSignInCompleted;
        Debug.Log("Sign in complete");
        PersistentData persist = PersistentData.Sing;
        if (gameObject)
            DisplaySignedIn();
        persist.InitRacers();
        persist.SynchronisePurchases();
        LoadScreen.Load("Menu");
    }
}
