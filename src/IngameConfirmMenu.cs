/*
 * Confirmation shown during a race before leaving it. Cancel just closes the panel. Confirm clears
 * every player's race position and tour counters, unwinds the menu stack to the screen that fits
 * the current mode, and loads the Menu scene.
 */
using UnityEngine;

public sealed class IngameConfirmMenu : IngameMenuPanel
{
    public GameObject cancel;
    public UILabel info;

    public override IngameMenus MenuType { get{ return IngameMenus.ConfirmNavigation; } }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = cancel;
        info.text = LocalisationUtility.GetIngameConfirmationMessage();
    }

    new void Cancel()
    {
        IngameMenuController.Back();
    }

    new void Confirm()
    {
        PersistentData persist = PersistentData.Sing;
        DestroyImmediate(this.Find<PositionTracker>());
        persist.players.ForEach(p => p.position = 0);
        persist.players.ForEach(p => p.tourPlaceholder = 0);
        persist.players.ForEach(p => p.tourPlaceholderLastRace = 0);
        MenuController.Back(); // Destroy ConfirmMenu
        // Back is called repeatedly until the mode's screen is current: track select for
        // QuickPlay, vehicle select for Tournament, mission select for Adventure. Other modes stay
        // on the menu reached after the first Back.
        if (persist.Mode == Mode.QuickPlay)
            while (persist.Menu != Menus.TrackSelect)
                MenuController.Back();
        if (persist.Mode == Mode.Tournament)
            while (persist.Menu != Menus.VehicleSelect)
                MenuController.Back();
        if (persist.Mode == Mode.Adventure)
            while (persist.Menu != Menus.MissionSelect)
                MenuController.Back();
        LoadScreen.Load("Menu");
    }
}
