/*
 * Save-error dialog that focuses the OK button on show and sets its message from PersistentData's
 * Error. OK goes back one menu.
 */
using UnityEngine;

public sealed class SaveError : MenuPanel
{
    public GameObject ok;
    public UILabel info;

    public override Menus MenuType
    {
        get { return Menus.SaveError; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = ok;
        info.text = ConstructInfoMessage();
    }

    void OK()
    {
        MenuController.Back();
    }

    string ConstructInfoMessage()
    {
        var pd = PersistentData.Sing;
        var error = pd.Error;
        // Only NotEnoughSpace has its own text; every other error value gets the general
        // file-system message.
        switch (error)
        {
            case HKError.NotEnoughSpace:
                return LocalisationUtility.GetLabel(LabelID.NotEnoughSpace);
            default:
                return LocalisationUtility.GetLabel(LabelID.FileSystemError);
        }
    }
}
