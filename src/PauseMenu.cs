/*
 * Pause panel that puts focus on the resume button when shown. Its handlers resume play through
 * PauseController or switch the in-game menu to the navigation confirmation or the settings menu.
 */
using UnityEngine;

public sealed class PauseMenu : IngameMenuPanel
{
    public GameObject resume;

    public override IngameMenus MenuType
    {
        get { return IngameMenus.Pause; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = resume;
    }

    void UnPause()
    {
        this.Find<PauseController>().UnPause();
    }

    void LoadMainMenu()
    {
        PersistentData.Sing.IngameMenu = IngameMenus.ConfirmNavigation;
    }

    void LoadSettingsMenu()
    {
        PersistentData.Sing.IngameMenu = IngameMenus.Settings;
    }
}
