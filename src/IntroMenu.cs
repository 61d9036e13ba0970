/*
 * Shows a per-track intro camera when the race scene opens and freezes play until the panel is
 * hidden. Show picks the intro camera prefab by track number. It then switches off the vehicle
 * cameras and gamepad HUD cameras, pauses the vehicles, the starting line and the player HUDs, and
 * spawns the intro camera. Hide reverses those steps. Spawned cameras are kept in introCams so
 * that Hide, a repeated Show or destruction can remove them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class IntroMenu : IngameMenuPanel
{
	public int camDepth = 2;
	public UIButtonKeys button;

	public List<IntroCamera> introCameras;

	/// <summary>
	/// Instances spawned from the introCameras prefabs; replaced by an empty list after each
	/// cleanup.
	/// </summary>
	private List<IntroCamera> introCams;
	private StartingLine startLine;
	private IEnumerable<PlayerHUD> huds;
	private PauseController pauseController;
	private IEnumerable<VehicleCameraController> vehicleCams;
	private IEnumerable<GamepadHUD> gamepadHuds;

	public override IngameMenus MenuType {
		get { return IngameMenus.Intro; }
	}

	void Awake()
	{
		this.startLine = this.Find<StartingLine>();
		this.huds = this.FindMany<PlayerHUD>();
		this.pauseController = this.Find<PauseController>();
		this.introCams = new List<IntroCamera>();
		this.vehicleCams = this.FindMany<VehicleCameraController>();
		this.gamepadHuds = this.FindMany<GamepadHUD>();
	}

	private void Start()
	{
		Show(0);
	}

	public override void Show(int delta)
	{
		base.Show(delta);

		var vehicles = (Vehicle[]) FindObjectsOfType(typeof (Vehicle));

	    var cur = PersistentData.Sing.CurrentTrack;

		// Track numbers start at 1, so track 3 uses introCameras[2] and needs at least three
		// entries; a track with no entry skips the intro and switches straight to the Game in-game
		// menu.
		int ind = cur.trackNumber - 1;
		if (this.introCameras.Count <= ind)
		{
			DestroyImmediate(this.gameObject);
			PersistentData.Sing.IngameMenu = IngameMenus.Game;
			return;
		}

		this.vehicleCams.ForEach(c => c.gameObject.SetActive(false));
		// Without the includeInactive flag only cameras on active children are found; Hide passes
		// true so cameras under inactive children are re-enabled as well.
		this.gamepadHuds.ForEach(g => g.GetComponentsInChildren<Camera>().ForEach(c => c.enabled = false));

		//pause all cars
		foreach (var vehicle in vehicles)
			vehicle.Pause();

		this.startLine.Pause(this.pauseController);
		this.huds.ForEach(h => h.Pause(this.pauseController));

		// remove existing camera
		this.SafelyDestroyCamera();

		// create new camera
		IntroCamera cam = this.introCameras[ind].Instantiate<IntroCamera>();
		cam.camera.depth = this.camDepth;
		// The clear colour matches the start line's sky colour, so the intro camera's background
		// blends with the scene.
		cam.camera.backgroundColor = this.startLine.skyboxColour;

		this.introCams.Add(cam);

		// Gives the button UI focus so keys and gamepad can confirm the intro.
		UICamera.selectedObject = this.button.gameObject;
	}

	public override void Hide(int delta)
	{
		this.vehicleCams.ForEach(c => c.gameObject.SetActive(true));
		this.gamepadHuds.ForEach(g => g.GetComponentsInChildren<Camera>(true).ForEach(c => c.enabled = true));

		var vehicles = (Vehicle[]) FindObjectsOfType(typeof (Vehicle));

		base.Hide(delta);

		//unpause all vehicles
		foreach (var vehicle in vehicles)
			vehicle.UnPause();

		this.startLine.Play(this.pauseController);
		this.huds.ForEach(h => h.Play(this.pauseController));

		// remove existing camera
		this.SafelyDestroyCamera();
	}

	private void Continue()
	{
		PersistentData.Sing.IngameMenu = IngameMenus.Game;
	}

	void OnDestroy()
	{
		// remove existing camera
		this.SafelyDestroyCamera();
	}

	private void SafelyDestroyCamera()
	{
		if (!this.introCams.Any()) return;

		// Child transforms are unparented before the destroy, so destroying the camera object does
		// not take them with it; Where(i => i) skips entries Unity has already destroyed.
		this.introCams.Where(i => i).ForEach(c => c.GetComponentsInChildren<Transform>().ForEach(t => t.parent = null));
		this.introCams.Where(i => i).ForEach(c => Destroy(c.gameObject));

		this.introCams = new List<IntroCamera>();
	}
}
