/*
 * Builds the in-race overlay when the scene loads. It places a minimap copy under mapAnchor,
 * anchored left for one or two human players and centred for three or four. In quick play or
 * tournament mode it creates one PlayerHUD per human, and in adventure mode a single AdventureHUD;
 * in every mode one GamepadHUD (the top-down second screen) from gamepad1HudPrefab.
 * The HUD camera and each gamepad HUD's GUI camera are enabled only while the in-game menu is Game,
 * at start and on every menu change; a menu change sets the gamepad scene and water cameras too.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public sealed class HUD : MonoBehaviour
{
	public				AdventureHUD		adventureHudPrefab;
	public				PlayerHUD			playerHudPrefab;
	public				GamepadHUD			gamepad1HudPrefab;

    public              UIAnchor            mapAnchor;
    public              StaticMapView       mapView;

	public				Camera				hudCamera;
	public				float				trackViewOffset;

	List<PlayerHUD>							playerhuds;
	List<GamepadHUD>						gamepadHuds;

	void				Awake()
	{
		var pd = PersistentData.Sing;

		pd.IngameMenuChanged			+= OnIngameMenuChanged;

        // From here on, mapView refers to the new copy, so the pivot set below changes the copy
        // and not the prefab reference.
        mapView = (mapView.InstantiateToParentLocal(mapAnchor.transform));

		playerhuds = new List<PlayerHUD>();
		gamepadHuds = new List<GamepadHUD>();

		var players = pd.HumanPlayers;

		switch (players.Count)
		{
		case 1:
            mapAnchor.side = UIAnchor.Side.Left;
            mapView.pivot = UIWidget.Pivot.Left;
			break;
		case 2:
            mapAnchor.side = UIAnchor.Side.Left;
            mapView.pivot = UIWidget.Pivot.Left;
			break;
		case 3:
            mapAnchor.side = UIAnchor.Side.Center;
            mapView.pivot = UIWidget.Pivot.Center;
			break;
		case 4:
            mapAnchor.side = UIAnchor.Side.Center;
            mapView.pivot = UIWidget.Pivot.Center;
			break;
		default:
			// Zero players, or more than four, stop setup with an exception.
			throw new InvalidOperationException(string.Format("Unsupported number of players: {0}", players.Count));
		}

		if (pd.Mode == Mode.QuickPlay || pd.Mode == Mode.Tournament)
			InstantiateRacingHud();
		if (pd.Mode == Mode.Adventure)
			InstantiateAdventureHud();
		gamepadHuds.Add(gamepad1HudPrefab.InstantiateToParentLocal(transform));

		hudCamera.enabled = pd.IngameMenu == IngameMenus.Game;
		gamepadHuds.ForEach(h =>
		{
			h.guiCam.enabled = pd.IngameMenu == IngameMenus.Game;
			h.trackViewOffset = trackViewOffset;
		});
	}

	void		InstantiateAdventureHud()
	{
		adventureHudPrefab.InstantiateToParentLocal(transform);
	}

	void		InstantiateRacingHud()
	{
		var data = PersistentData.Sing;
		var players = data.HumanPlayers;

		foreach (var player in players)
		{
			var playerHud = playerHudPrefab.InstantiateToParentLocal(transform);
			// Tells each PlayerHUD which player it serves.
			playerHud.playerId = player.id;

			playerhuds.Add(playerHud);
		}
	}

	void		OnIngameMenuChanged(object sender, IngameMenuEvent ingameMenuEvent)
	{
		hudCamera.enabled = ingameMenuEvent.Menu == IngameMenus.Game;
		gamepadHuds.ForEach(h =>
		{
			h.guiCam.enabled = h.sceneCam.enabled = h.waterCam.enabled = ingameMenuEvent.Menu == IngameMenus.Game;
		});
	}

	void		OnDestroy()
	{
		// Unsubscribes only while the singleton still exists as a live object.
		if (PersistentData.Sing)
		{
			PersistentData.Sing.IngameMenuChanged		-= OnIngameMenuChanged;
		}
	}
}
