/*
 * Main mode menu. Showing it links tournament down and quick play up to the adventure button, and
 * focuses the button for the current mode. Select maps the clicked button's GameObject name to a
 * Mode and the next menu: adventure skips player selection and goes to mission selection, and
 * Settings changes only the menu.
 */
using System;
using UnityEngine;

public sealed class ModeSelect: MenuPanel
{ 

	public UIAnchor center;
	public UIButtonKeys quickPlay;
	public UIButtonKeys tournament;
	public UIButtonKeys adventure;

	public override Menus MenuType { get { return Menus.ModeSelect; } }

	public override void Show (int delta)
    {
		base.Show(delta);
		var data = PersistentData.Sing;
        tournament.selectOnDown = adventure;
        quickPlay.selectOnUp = adventure;

		// No button is focused for a mode outside these three.
		switch(data.Mode)
        {
			case Mode.QuickPlay:
                UICamera.selectedObject = quickPlay.gameObject;
				break;
			
            case Mode.Tournament:
				UICamera.selectedObject = tournament.gameObject;
				break;
			
            case Mode.Adventure:
				UICamera.selectedObject = adventure.gameObject;
				break;
		}
	}

	void Select(GameObject option)
    {
		var pData = PersistentData.Sing;
		// Matches on exact GameObject names, so a button with any other name throws
		// InvalidOperationException.
		switch (option.name)
        {
			case "Quick Play":
				pData.Mode = Mode.QuickPlay;
				pData.Menu = Menus.PlayerSelect;
                break;
			case "Tournament":
				pData.Mode = Mode.Tournament;
				pData.Menu = Menus.PlayerSelect;
                break;
			case "Adventure":
				pData.Mode = Mode.Adventure;
				pData.Menu = Menus.MissionSelect;
                break;
			case "Settings":
				pData.Menu = Menus.Settings;
                break;
			default:
				throw new InvalidOperationException(option.name + " is not a valid mode selection");
		}
	}

	

}
