using System.Linq;
using UnityEngine;
using Xunit;

public class ControlsTests
{
	static (float, float) TouchAxes => (InputManager.touchHorizontalAxis, InputManager.touchVerticalAxis);

	/// <summary>Presses the mouse at a point of GUI space (origin top-left) for a frame, then releases it for one.</summary>
	static void Click(Vector2 at)
	{
		Input.SetMouse(new Vector3(at.x, Screen.height - at.y, 0f), true);
		Scene.Frames(1);
		Input.SetMouse(Input.mousePosition, false);
		Scene.Frames(1);
	}

	[Fact]
	public void TheTouchStickSteersTheCarAndItsButtonsReverseAndUseThePowerup()
	{
		var line = Scene.Race();
		var stick = Scene.TouchControls();
		var knob = stick.sprite.transform;
		var car = Scene.Started(line);
		Scene.Frames(20);
		stick.SendMessage("OnPress", true);
		stick.SendMessage("OnDrag", new Vector2(5f, -2f));
		Assert.Equal((0.5f, -0.2f), TouchAxes);
		float yaw = car.transform.eulerAngles.y;
		Scene.Frames(10);
		Assert.Equal(new Vector3(112.5f, 75f, 0f), knob.localPosition);
		Assert.InRange(Mathf.DeltaAngle(yaw, car.transform.eulerAngles.y), 5f, 60f);
		stick.SendMessage("OnPress", false);
		Scene.Frames(1);
		Assert.Equal(((0f, 0f), new Vector3(100f, 80f, 0f)), (TouchAxes, knob.localPosition));

		var reverse = GameObject.Find("Reverse Button");
		reverse.SendMessage("OnPress", true);
		Assert.True(Scene.Until(() => car.GetForwardVelocity() < -5f, 120));
		reverse.SendMessage("OnPress", false);
		Assert.True(Scene.Until(() => car.GetForwardVelocity() > 2f, 120));

		Scene.PickupBox(car.transform.position, car, "Speed Boost");
		Scene.Frames(1);
		Assert.Equal("Speed Boost", car.GetCurrentItemName());
		var button = GameObject.Find("Powerup Button");
		button.SendMessage("OnPress", true);
		Scene.Frames(2);
		Assert.True(car.heldPowerup.GetComponent<SpeedBoost>() != null && car.GetForwardVelocity() < 20f);
		button.SendMessage("OnPress", false);
		Scene.Frames(2);
		Assert.True(car.heldPowerup == null);
		Assert.True(Scene.Until(() => car.GetForwardVelocity() > 40f, 60));
		Scene.NoExceptions();
	}

	/// <summary>Drags add up; the axes and the knob stop at full travel (one threshold's drag) while the drag beyond it is
	/// kept; a press changes nothing, a release centres. The knob shows for stick steering only, checked again when the
	/// game pauses and plays (the in-game settings switch the style while paused); tilt steering reads the tilt, not the
	/// stick, and turns the car to the side it is tilted.</summary>
	[Fact]
	public void TheStickStopsAtFullTravelAndItsKnobShowsForStickSteeringOnly()
	{
		var line = Scene.Race(setup: d => d.players[0].gamepadStyle = GamepadStyle.Tilt);
		var stick = Scene.TouchControls();
		var car = Scene.Started(line);
		Scene.Frames(20);
		Assert.False(stick.sprite.activeSelf);
		stick.SendMessage("OnDrag", new Vector2(-8f, 6f));
		stick.SendMessage("OnDrag", new Vector2(-8f, 6f));
		stick.SendMessage("OnPress", true);
		stick.SendMessage("OnDrag", new Vector2(5f, 0f));
		Scene.Frames(1);
		Assert.Equal(((-1f, 1f), new Vector3(75f, 105f, 0f)), (TouchAxes, stick.sprite.transform.localPosition));
		Input.SetAcceleration(new Vector3(0.1f, 0f, 0.025f));
		Assert.Equal((0.4f, -0.5f), (InputManager.GetHorizontalAxis(0), InputManager.GetVerticalAxis(0)));
		float yaw = car.transform.eulerAngles.y;
		Scene.Frames(10);
		Assert.InRange(Mathf.DeltaAngle(yaw, car.transform.eulerAngles.y), 5f, 60f);
		stick.SendMessage("OnPress", false);
		Assert.Equal((0f, 0f), TouchAxes);

		var pause = line.Find<PauseController>();
		PersistentData.Sing.players[0].gamepadStyle = GamepadStyle.Stick;
		pause.Pause();
		Assert.True(stick.sprite.activeSelf);
		PersistentData.Sing.players[0].gamepadStyle = GamepadStyle.Tilt;
		pause.UnPause();
		Assert.False(stick.sprite.activeSelf);
		Scene.NoExceptions();
	}

	[Fact]
	public void ControlsHeldWhenTheirSceneGoesLetGo()
	{
		Scene.Race();
		var stick = Scene.TouchControls();
		Scene.Frames(1);
		stick.SendMessage("OnDrag", new Vector2(10f, 10f));
		GameObject.Find("Reverse Button").SendMessage("OnPress", true);
		GameObject.Find("Powerup Button").SendMessage("OnPress", true);
		Assert.True(InputManager.isReversing && InputManager.touchPowerupButton);
		Application.LoadLevel("Menu");
		Scene.Frames(1);
		Assert.Equal((0f, 0f, false, false), (InputManager.touchHorizontalAxis, InputManager.touchVerticalAxis, InputManager.isReversing, InputManager.touchPowerupButton));
	}

	/// <summary>Each frame InGameGUI lists the car's speed and lap and its button down the top left, FrameCounter the rate
	/// of the last frame; the lap follows the line, and the button goes back to the menu the race was started from.</summary>
	[Fact]
	public void TheRaceOverlaysDrawEachFrameAndTheirButtonLeavesForTheMenus()
	{
		var line = Scene.Race();
		Scene.MenusLeadToRace(Mode.QuickPlay);
		Scene.RaceOverlays(line.controllers[0]);
		var car = Scene.Started(line);
		Scene.Frames(20);
		EngineLoop.Frame(1f / 32f);
		float speed = car.GetForwardVelocity();
		Assert.True(speed > 5f);
		Assert.Equal(new[] {
			(new Rect(0f, 0f, 1280f, 22f), "Speed: " + (int)speed + " MPH"), (new Rect(0f, 22f, 1280f, 22f), "Lap: 1"),
			(new Rect(0f, 44f, 1280f, 22f), "Return to Main Menu"), (new Rect(500f, 0f, 300f, 300f), "FPS: 32") },
			GUI.Drawn.OrderBy(d => d.rect.x).ThenBy(d => d.rect.y));
		Scene.Drive(line, () => GUI.Drawn.Any(d => d.text == "Lap: 2"));
		Assert.Contains(GUI.Drawn, d => d.text == "Lap: 2");
		Click(new Vector2(100f, 30f));
		Assert.Equal("", Application.loadedLevelName);
		Click(new Vector2(100f, 55f));
		Assert.Equal(("Menu", Menus.VehicleSelect), (Application.loadedLevelName, PersistentData.Sing.Menu));
		Assert.Empty(GUI.Drawn);
		Scene.NoExceptions();
	}

	/// <summary>MenuGUI's first button shows the land vehicle menu in its place; the second loads the air vehicle test.</summary>
	[Fact]
	public void TheMenuOverlayOpensTheLandVehicleMenuOrLoadsTheAirVehicleTest()
	{
		Scene.Fresh();
		var gui = Scene.MenuOverlay();
		Scene.Frames(1);
		Assert.Equal(new[] { (gui.playLandVehicleRect, "Land Vehicle"), (gui.playAirVehicleRect, "Air Vehicle") }, GUI.Drawn);
		Click(gui.playLandVehicleRect.center);
		Assert.True(gui.landVehicleMenu.activeSelf && !gui.gameObject.activeSelf);
		Assert.Empty(GUI.Drawn);
		gui.gameObject.SetActive(true);
		Click(gui.playAirVehicleRect.center);
		Assert.Equal("Air Vehicle Test", Application.loadedLevelName);
		Scene.NoExceptions();
	}
}
