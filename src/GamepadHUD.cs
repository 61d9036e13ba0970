/*
 * Runs a top-down second-screen view for the player whose id is playerId. The scene and water
 * cameras either follow that player's point along the tracker's path, turned so the path's forward
 * direction points up, or frame a collision object's bounds turned to match the minimap.
 * SwitchCameraFocus toggles between the two. Every fixed step moves the camera first and then
 * places each player's avatar head over that player's screen position. The players, vehicles,
 * sprites and avatarOrientationTimers lists are parallel and kept in step by sorting on player id,
 * so index i names the same player in each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamepadHUD : HKBehaviour
{

	public int playerId;

	public Camera	guiCam;
	public Camera	sceneCam;
	public Camera	waterCam;
	public float	trackViewOffset = 0;

	enum	CameraFocus
	{
		Player,
		Track
	}

	CameraFocus						focus;

	PositionTracker					tracker;
	Vector3							camPos;
	Quaternion						camRot;
	List<UISprite>					sprites;
	/// <summary>
	/// Per-player seconds since the last spin-out, used to ease the head back upright. Start adds
	/// one entry per player.
	/// </summary>
	List<float>						avatarOrientationTimers = new List<float>();
	List<Player>					players;
	List<Vehicle>					vehicles;

	Vector3							playerPos;
	UIRoot							root;
	Vector3							screenSize;
	Vector3							pos;

	Player							player;
	Vector3							forward;
	float							pathForwardAngle;

	IEnumerable<Player>				enumerablePlayers = null;

	GameObject						gamePadPath;
	StaticMapView					mapView;
	MapGuide						mapGuide;

	void							Start()
	{
		// The water camera renders with the gamepad water replacement shader, keyed on each
		// shader's RenderEffect tag.
		waterCam.SetReplacementShader(Shader.Find(@"Custom/Water (Gamepad)"), "RenderEffect");

		sceneCam.farClipPlane = waterCam.farClipPlane = 1110f;
		waterCam.transparencySortMode = TransparencySortMode.Orthographic;
		sceneCam.transparencySortMode = TransparencySortMode.Orthographic;
		
		tracker = this.Find<PositionTracker>();

		sprites = new List<UISprite>();
		players = this.FindMany<Player>().ToList();
		players.ForEach(p =>
		{
			avatarOrientationTimers.Add(0);
		});

		// Sorted ascending by id so that the sprites, created in this order, line up with the
		// vehicles sorted the same way below.
		players.Sort((p1, p2) =>
		{
			if (p1.id != p2.id)
				return p1.id < p2.id ? -1 : 1;
			
			return 0;
		});

		vehicles = this.FindMany<Vehicle>().ToList();
		vehicles.Sort((v1, v2) =>
		{
			// Each vehicle must carry a Player component, because its id is the sort key.
			int id1 = v1.GetComponent<Player>().id;
			int id2 = v2.GetComponent<Player>().id;
			
			if (id1 != id2)
				return id1 < id2 ? -1 : 1;
			
			return 0;
		});

		foreach (var player in players)
		{
			var data = PersistentData.Sing;
			var sprite = data.GetAvatarHead(data.players[player.id].Character).InstantiateToParentLocal(guiCam.transform);
			// Each head gets its own z offset from its player id, so no two heads share a depth.
			sprite.transform.localPosition -= Vector3.forward * player.id;
			sprite.gameObject.layer = gameObject.layer;
			sprites.Add(sprite);
		}

		// Takes the first of these collision objects that exists, and its bounds frame the track
		// view. If none exists, the track view is refused.
		if (!gamePadPath)
			gamePadPath = GameObject.Find("_Collision_Ground");

		if (!gamePadPath)
			gamePadPath = GameObject.Find("_Collision_Floor");

		if (!gamePadPath)
			gamePadPath = GameObject.Find("_Collision_Walls");

		if (!gamePadPath)
			gamePadPath = GameObject.Find("_Collision");
		
		if (!gamePadPath)
			gamePadPath = GameObject.Find("_Collision_Track");

		mapView = this.Find<StaticMapView>();
		mapGuide = this.Find<MapGuide>();

		if (enumerablePlayers == null)
			enumerablePlayers = this.FindMany<Player>();

		// The first alignment snaps the camera instead of easing it from its scene position.
		AlignSceneCameraToPlayer(true);

		AlignSpritesToCamera();
	}

	void AlignSpritesToCamera()
	{
		for (var i = 0; i < sprites.Count; i++)
		{
			playerPos = players[i].transform.position;
			root = guiCam.transform.root.GetComponent<UIRoot>();

			// The width is manualHeight times the fixed factor 1.7791667; for example,
			// manualHeight 720 gives about 1281 by 720.
			screenSize = new Vector3(1.7791667f * root.manualHeight, root.manualHeight);
			// Viewport coordinates run from 0 to 1, so scaling turns them into GUI units. With the
			// size above, a player at viewport (0.5, 0.5) lands at (640.5, 360).
			sprites[i].transform.localPosition = (sceneCam.WorldToViewportPoint(playerPos)).ScaleBy(screenSize);
			// The two clamps keep half the sprite's scale inside the screen, so a 64-unit head
			// stays between 32 and 1249 across. The subtraction then moves the origin to the
			// screen centre, turning (640.5, 360) into (0, 0).
			sprites[i].transform.localPosition = Vector3.Min(sprites[i].transform.localPosition, screenSize - sprites[i].transform.localScale * .5f);
			sprites[i].transform.localPosition = Vector3.Max(sprites[i].transform.localPosition, sprites[i].transform.localScale * .5f);
			sprites[i].transform.localPosition -= screenSize * .5f;

			var sprite = sprites[i];

			// While the vehicle spins out, the head turns at 180 degrees per second and its timer
			// is held at 0. Afterwards the timer runs up to one second while the Slerp factor
			// grows, bringing the head upright within that second.
			if (vehicles[i].IsSpinningOut)
			{
				avatarOrientationTimers[i] = 0;
				sprite.transform.Rotate(Vector3.forward, Time.deltaTime * 180);
			}
			else if (avatarOrientationTimers[i] < 1)
			{
				avatarOrientationTimers[i] += Time.deltaTime;
				sprite.transform.localRotation = Quaternion.Slerp(sprite.transform.localRotation, Quaternion.identity, avatarOrientationTimers[i]);
			}
		}
	}

	protected override void			OnFixedUpdate()
	{
		// The camera moves before the heads are placed, so the heads use this step's camera.
		if (focus == CameraFocus.Player)
			AlignSceneCameraToPlayer(false);
		else if (focus == CameraFocus.Track)
			AlignSceneCameraToTrack(false);

		AlignSpritesToCamera();
	}

	protected override void			OnPause(PauseController controller)
	{
		base.OnPause(controller);
		// Disabling the GUI camera hides the avatar heads while paused, and OnPlay shows them
		// again.
		guiCam.enabled = false;
	}
	
	protected override void			OnPlay(PauseController controller)
	{
		base.OnPlay(controller);
		guiCam.enabled = true;
	}

	void AlignSceneCameraToPlayer(bool alignImmediate)
	{
		if (enumerablePlayers == null)
			enumerablePlayers = this.FindMany<Player>();

		// First throws if no player has playerId.
		player = enumerablePlayers.First(p => p.id == playerId);

		foreach (var p in enumerablePlayers)
		{
			if (p.id == playerId)
			{
				player = p;
				break;
			}
		}
		forward = tracker.GetPathForwardVector(playerId);
		pathForwardAngle = Quaternion.LookRotation(forward).eulerAngles.y;
		// The camera sits 110 units above the tracker's path point for this player, not above the
		// player's own transform. Rolling by minus the path yaw keeps the path heading pointing up
		// on screen.
		camPos = tracker.GetPosAlongPath(player.id) + Prefs.GAMEPAD_CAM_DIST * Vector3.up;
		camRot = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(-pathForwardAngle * Vector3.forward);

		pos = sceneCam.transform.position;
		// Each fixed step eases the camera by a fraction of the gap. With a 0.02 s step, position
		// closes 20% per step but rotation only 0.8%, so turning lags far behind movement.
		sceneCam.transform.position = Vector3.Lerp(pos, camPos, alignImmediate ? 1f : 10f * Time.fixedDeltaTime);
		sceneCam.transform.localRotation = Quaternion.Slerp(sceneCam.transform.localRotation, camRot, alignImmediate ? 1f : .4f * Time.fixedDeltaTime);
	}

	void AlignSceneCameraToTrack(bool alignImmediate)
	{
		pos = sceneCam.transform.position;
		sceneCam.transform.position = Vector3.Lerp(pos, camPos, alignImmediate ? 1f : 10f * Time.fixedDeltaTime);
		// The track view eases rotation with the same factor of 10 as position, using the camPos
		// and camRot set by CalculateTrackFocus.
		sceneCam.transform.localRotation = Quaternion.Slerp(sceneCam.transform.localRotation, camRot, alignImmediate ? 1f : 10f * Time.fixedDeltaTime);
	}

	/// <summary>
	/// Returns true when the track view cannot be computed (no collision object, map view or map
	/// guide), which forces the player view and zeroes the outputs. Otherwise it returns false with
	/// a pose above the bounds centre.
	/// </summary>
	bool CalculateTrackFocus(out Vector3 camPos, out Quaternion camRot)
	{
		if (gamePadPath == null)
		{
			focus = CameraFocus.Player;
			camPos = new Vector3();
			camRot = new Quaternion();
			return true;
		}
		
		if (mapView == null || mapGuide == null)
		{
			focus = CameraFocus.Player;
			camPos = new Vector3();
			camRot = new Quaternion();
			return true;
		}

		var bounds = gamePadPath.GetBounds();

		// A larger trackViewOffset lowers the camera toward the track.
		var height = bounds.size.Largest() - trackViewOffset;

		// Combines the minimap's rotations so that the track view turns the same way as the map.
		var rotAngle = -mapView.rotation - mapGuide.transform.localEulerAngles.y - mapView.mapOnlyRotation;

		camPos = bounds.center + height * Vector3.up;
		camRot = Quaternion.Euler(90, 0, 0) * Quaternion.AngleAxis(rotAngle, Vector3.forward);
		return false;
	}

	void SwitchCameraFocus()
	{
		// Clears NGUI's selection so that no widget stays selected across the switch.
		UICamera.selectedObject = null;

		if (focus == CameraFocus.Track)
		{
			focus = CameraFocus.Player;
		}
		else
		{
			// These out parameters write the camPos and camRot fields. On failure they are zeroed,
			// which does no harm because the player view recomputes them every fixed step.
			if (CalculateTrackFocus(out camPos, out camRot))
				return;

			focus = CameraFocus.Track;
		}
	}
}
