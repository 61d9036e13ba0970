// The touch controls of a race scene's UI (the stick with its knob sprite, the reverse and powerup buttons) and the
// debug overlays (InGameGUI on a car, FrameCounter, MenuGUI with its land vehicle menu), from the game's classes.
using UnityEngine;

public static partial class Scene
{
	/// <summary>The touch controls under a UI root: the stick (its knob a child sprite), "Reverse Button" and "Powerup
	/// Button". Call after Race(), before the first frame.</summary>
	public static Throttle TouchControls()
	{
		var root = Add<UIRoot>("Touch UI").transform;
		var stick = Add<Throttle>("Stick", root);
		stick.sprite = Add<UISprite>("Knob", stick.transform).gameObject;
		stick.sprite.transform.localPosition = new Vector3(100f, 80f, 0f);
		Add<Reverse>("Reverse Button", root);
		Add<PowerupButton>("Powerup Button", root);
		return stick;
	}

	/// <summary>A race's debug overlays: InGameGUI showing the car, and FrameCounter.</summary>
	public static InGameGUI RaceOverlays(Vehicle car)
	{
		var gui = Add<InGameGUI>("In-game GUI");
		gui.vehicle = car;
		gui.style = Add<FrameCounter>("Frame Counter").style = new GUIStyle();
		return gui;
	}

	/// <summary>The menu's debug overlay: two buttons, the land vehicle menu (hidden) that the first one opens.</summary>
	public static MenuGUI MenuOverlay()
	{
		var gui = Add<MenuGUI>("Menu GUI");
		gui.playLandVehicleRect = new Rect(40f, 100f, 200f, 40f);
		gui.playAirVehicleRect = new Rect(40f, 600f, 200f, 40f);
		gui.landVehicleMenu = new GameObject("Land Vehicle Menu");
		gui.landVehicleMenu.SetActive(false);
		return gui;
	}
}
