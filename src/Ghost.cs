/*
 * Records or replays a ghost lap on mission tracks. In Record mode it samples the body's local
 * position and rotation every 0.2 seconds into two parallel lists, and StoreRecord saves them into
 * player 0's persistent data for the current track. In Play mode, Start loads those lists and
 * applies the ghost shader to child renderers, then OnUpdate eases the body between successive
 * samples. When the samples run out it enables the vehicle, character controller and AI
 * pathfinding and switches to AI mode. Stop freezes both recording and playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ghost : HKBehaviour
{
	// Constants
	private const float intervalMultiplier = 5.0f;

	// Fields
	public GhostMode mode;
	/// <summary>
	/// One float[3] local position per sample, kept index-aligned with recordingRotations.
	/// </summary>
	private List<float[]> recordingPositions;
	/// <summary>
	/// One float[4] rotation per sample, in x, y, z, w order.
	/// </summary>
	private List<float[]> recordingRotations;
	/// <summary>
	/// Seconds since the last sample step; runs from 0 to about 0.2.
	/// </summary>
	private float interval;
	/// <summary>
	/// In Record mode, the number of samples taken; in Play mode, the index of the sample being
	/// blended toward.
	/// </summary>
	private int recordingIndex;
	/// <summary>
	/// Blend point between the last sample and the next one, which the body then eases toward.
	/// </summary>
	private Vector3 targetPos;
	private Quaternion targetRot;
	/// <summary>
	/// The sample most recently reached, where the current blend starts.
	/// </summary>
	private Vector3 lastPos;
	private Quaternion lastRot;
	private AIPathfinding aiPathfinding;
	private CharacterController characterController;
	private Vehicle vehicle;
	private Transform body;
	private Transform mesh;

	// MonoBehaviour Methods
	private void Start()
	{
		// Gather Dependencies
		PersistentData pd = PersistentData.Sing;
		// Empty lists for recording; Play mode replaces them with the saved ones.
		recordingPositions = new List<float[]>();
		recordingRotations = new List<float[]>();
		this.vehicle = GetComponent<Vehicle>();
		this.aiPathfinding = GetComponent<AIPathfinding>();
		this.characterController = GetComponent<CharacterController>();
		this.body = this.transform;
		this.mesh = GetComponent<Vehicle>().vehicleMeshTransform;

		if (this.mode == GhostMode.Play)
		{
			// Throws InvalidOperationException on any track other than 3, 7, 11, 15 and 19, so
			// Play mode works only on those.
			Ghost.GetMissionGhostRecord(pd, out this.recordingPositions, out this.recordingRotations);
			// With no saved lap, the ghost deactivates itself instead of playing.
			if (this.recordingPositions.Count == 0 || this.recordingRotations.Count == 0)
			{
				base.gameObject.SetActive(false);
				return;
			}
			
			base.gameObject.GetComponentsInChildren<Renderer>().ForEach(r => 
				r.materials.ForEach(m => 
					m.shader = Shader.Find("Custom/Ghost")
				)
			);
		}

		// In Play mode this loads sample 0 as the blend start and moves the index to 1. In Record
		// mode the lists are empty, so it does nothing.
		NextTarget();
	}

	// Other Methods
	private static void GetMissionGhostRecord(PersistentData pd, out List<float[]> missionGhostRecordPositions, out List<float[]> missionGhostRecordRotations)
	{
		// Every mission slot belongs to player 0.
		switch (pd.CurrentTrack.trackNumber)
		{
			case 3:
				missionGhostRecordPositions = pd.players[0].mission3GhostPositions;
				missionGhostRecordRotations = pd.players[0].mission3GhostRotations;
				break;
			case 7:
				missionGhostRecordPositions = pd.players[0].mission7GhostPositions;
				missionGhostRecordRotations = pd.players[0].mission7GhostRotations;
				break;
			case 11:
				missionGhostRecordPositions = pd.players[0].mission11GhostPositions;
				missionGhostRecordRotations = pd.players[0].mission11GhostRotations;
				break;
			case 15:
				missionGhostRecordPositions = pd.players[0].mission15GhostPositions;
				missionGhostRecordRotations = pd.players[0].mission15GhostRotations;
				break;
			case 19:
				missionGhostRecordPositions = pd.players[0].mission19GhostPositions;
				missionGhostRecordRotations = pd.players[0].mission19GhostRotations;
				break;
			default:
				throw new InvalidOperationException("Mission track number invalid");
		}
	}

	public void StoreRecord()
	{
		PersistentData pd = PersistentData.Sing;
		float bestTotalTime = pd.players[0].lapInfo[pd.CurrentTrack.name].bestTotalTime;
		float bestLapLastRace = pd.players[0].lapInfo[pd.CurrentTrack.name].bestLapLastRace;
		// Nothing is saved when there is no best total time yet (zero), or when the last race's
		// best lap is greater than the best total time.
		if (bestTotalTime == 0f)
		{
			return;
		}
		if (bestLapLastRace > bestTotalTime)
		{
			return;
		}
		// Stores the list references themselves, so the saved record and this ghost share lists.
		// Any later RecordGhost call would change the saved data until Stop ends recording.
		switch (pd.CurrentTrack.trackNumber)
		{
			case 3:
				pd.players[0].mission3GhostPositions = this.recordingPositions;
				pd.players[0].mission3GhostRotations = this.recordingRotations;
				break;
			case 7:
				pd.players[0].mission7GhostPositions = this.recordingPositions;
				pd.players[0].mission7GhostRotations = this.recordingRotations;
				break;
			case 11:
				pd.players[0].mission11GhostPositions = this.recordingPositions;
				pd.players[0].mission11GhostRotations = this.recordingRotations;
				break;
			case 15:
				pd.players[0].mission15GhostPositions = this.recordingPositions;
				pd.players[0].mission15GhostRotations = this.recordingRotations;
				break;
			case 19:
				pd.players[0].mission19GhostPositions = this.recordingPositions;
				pd.players[0].mission19GhostRotations = this.recordingRotations;
				break;
			default:
				throw new InvalidOperationException("Mission track number invalid");
		}
	}

	private void RecordGhost()
	{
		float[] position = new float[3];
		float[] rotation = new float[4];
		
		// Caps the record at 6001 samples, which is about 1200 seconds at one sample per 0.2
		// seconds.
		if (this.recordingIndex > Prefs.MAX_GHOST_RECORDING_LENGTH)
		{
			return;
		}
		position[0] = this.body.transform.localPosition.x;
		position[1] = this.body.transform.localPosition.y;
		position[2] = this.body.transform.localPosition.z;
		rotation[0] = this.body.transform.localRotation.x;
		rotation[1] = this.body.transform.localRotation.y;
		rotation[2] = this.body.transform.localRotation.z;
		rotation[3] = this.body.transform.localRotation.w;
		this.recordingPositions.Add(position);
		this.recordingRotations.Add(rotation);
		this.recordingIndex++;
	}

	private void NextTarget()
	{
		// Guards each list separately, since the two may differ in length. Past either end the
		// call does nothing, and OnUpdate hands control to the AI.
		if (this.recordingIndex >= this.recordingPositions.Count)
		{
			return;
		}
		if (this.recordingIndex >= this.recordingRotations.Count)
		{
			return;
		}
		this.lastPos = new Vector3(this.recordingPositions[this.recordingIndex][0], this.recordingPositions[this.recordingIndex][1], this.recordingPositions[this.recordingIndex][2]);
		this.lastRot = new Quaternion(this.recordingRotations[this.recordingIndex][0], this.recordingRotations[this.recordingIndex][1], this.recordingRotations[this.recordingIndex][2], this.recordingRotations[this.recordingIndex][3]);
		// After the copy, the index names the next sample, which OnUpdate blends toward.
		this.recordingIndex++;
	}

	protected override void OnUpdate()
	{
		this.interval += Time.deltaTime;
		// Time past 0.2 is dropped, so each step lands on the first frame after 0.2 seconds, in
		// recording and playback alike.
		if (this.interval >= Prefs.GHOST_RECORDING_INTERVAL)
		{
			this.interval = 0.0f;
			switch (this.mode)
			{
				case GhostMode.Play:
					this.NextTarget();
					break;
				case GhostMode.Record:
					this.RecordGhost();
					break;
			}
		}
		// Everything below is playback; the Record, AI and Stopped modes stop here.
		if (this.mode != GhostMode.Play)
		{
			return;
		}
		// Out of samples: re-enable driving and pathfinding, start at maxSpeed, and switch to AI
		// so playback never runs again.
		if (this.recordingIndex >= this.recordingPositions.Count)
		{
			this.aiPathfinding.enabled = true;
			this.characterController.enabled = true;
			this.vehicle.enabled = true;
			this.vehicle.forwardVelocity = this.vehicle.maxSpeed;
			this.mode = GhostMode.AI;
			return;
		}
		if (this.recordingIndex >= this.recordingRotations.Count)
		{
			this.aiPathfinding.enabled = true;
			this.characterController.enabled = true;
			this.vehicle.enabled = true;
			this.vehicle.forwardVelocity = this.vehicle.maxSpeed;
			this.mode = GhostMode.AI;
			return;
		}
		// 5*interval runs from 0 to 1 over one 0.2-second step. At interval 0.1 it is 0.5, halfway
		// between the last and next sample; Lerp clamps it at 1.
		this.targetPos = Vector3.Lerp(this.lastPos, new Vector3(this.recordingPositions[this.recordingIndex][0], this.recordingPositions[this.recordingIndex][1], this.recordingPositions[this.recordingIndex][2]), intervalMultiplier * this.interval);
		this.targetRot = Quaternion.Slerp(this.lastRot, new Quaternion(this.recordingRotations[this.recordingIndex][0], this.recordingRotations[this.recordingIndex][1], this.recordingRotations[this.recordingIndex][2], this.recordingRotations[this.recordingIndex][3]), intervalMultiplier * this.interval);
		// The body then eases toward that point at 5*deltaTime, smoothing frame jitter at the cost
		// of some lag.
		this.body.localPosition = Vector3.Lerp(this.body.localPosition, this.targetPos, 5.0f * Time.deltaTime);
		this.body.localRotation = Quaternion.Slerp(this.body.localRotation, this.targetRot, 5.0f * Time.deltaTime);
	}

	public void Stop()
	{
		// Neither sampling nor playback runs in this mode, so recording ends and a playing ghost
		// freezes in place.
		this.mode = GhostMode.Stopped;
	}
}
