/*
 * Shared base for the AI drivers. It finds the path start, registers the vehicle with
 * Rubberbanding, runs the obstacle-sensing and path-offset coroutines, and deploys held powerups
 * after random delays. Derived classes supply OnFixedUpdate and may override the two coroutines;
 * since those are virtual, the overrides are what StartCoroutine runs by name. CheckForObstacle
 * writes obstacleFlag and the distance fields for the derived steering to read.
 * powerupCoroutineRunning lets the steering start UsePowerupCoroutine only while no copy is
 * running.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIPathfinding : HKBehaviour
{
	/// <summary>
	/// Sensor values are added, not combined bitwise, into obstacleFlag, and the combinations the
	/// subclasses switch on sum to distinct totals. For example, left plus forward is 1 + 5 = 6.
	/// </summary>
	protected const uint OBSTACLE_LEFT = 1;
	protected const uint OBSTACLE_RIGHT = 3;
	protected const uint OBSTACLE_FORWARD = 5;
	protected const uint OBSTACLE_ABOVE = 11;
	protected const uint OBSTACLE_BELOW = 21;

	public Vehicle vehicle;
	public Path path;

	public float pathAngleThreshold = 0.5f;
	/// <summary>
	/// Set as a distance in the inspector and squared once in Awake, so it must not be squared
	/// again elsewhere.
	/// </summary>
	public float minNodeDistance = 0f;
	public float obstacleUpdateDelta = 0.5f;
	/// <summary>
	/// Local-space directions, turned into world space by the sensing coroutine on each pass.
	/// </summary>
	public Vector3 leftRayDirection;
	public Vector3 rightRayDirection;
	public LayerMask obstacles;
	public float aiViewDistance;
	public float maxPathOffset;
	/// <summary>
	/// Horizontal sideways shift added to the aim point; only the PathOffsetCoroutine overrides
	/// write it.
	/// </summary>
	protected Vector3 pathOffset;

	protected PersistentData persistentData;
	protected PathNode targetNode;
	protected RaycastHit hit;

	protected float distanceToLeftObstacle;
	protected float distanceToRightObstacle;
	protected float distanceToFrontObstacle;
	/// <summary>
	/// Sum of the OBSTACLE_ values hit in the latest sensing pass; 0 means clear.
	/// </summary>
	protected uint obstacleFlag = 0;

	protected Transform cachedTransform;
	protected bool powerupCoroutineRunning = false;

	public void Awake()
	{
		cachedTransform = transform;
		StartCoroutine("PathOffsetCoroutine");
		persistentData = PersistentData.Sing;

		if (path == null)
		{
			path = (Path)FindObjectOfType(typeof(Path));
		}

		// The route starts at the object named Node 1, the name Path gives its first added node.
		// If that object is missing, Find returns null and the GetComponent call throws.
		targetNode = GameObject.Find("Node 1").GetComponent<PathNode>();

		// Squaring here lets CheckPassedNode compare against a squared distance.
		minNodeDistance = minNodeDistance * minNodeDistance;
	}

	/// <summary>
	/// Each enable adds the vehicle to the first Rubberbanding found in the scene and starts
	/// obstacle sensing.
	/// </summary>
	public void OnEnable()
	{
		((Rubberbanding)FindObjectOfType(typeof(Rubberbanding))).AddAIPlayer(vehicle);
		StartCoroutine("CheckForObstacle");
	}

	/// <summary>
	/// Deploys the held item after random waits of 0 to 10 seconds, measured in unpaused frame
	/// time. The coroutine exits once the vehicle no longer holds a powerup.
	/// </summary>
	private IEnumerator UsePowerupCoroutine()
	{
		float time = 0f;
		float rand1 = UnityEngine.Random.Range(0.0f, 10.0f);
		float rand2 = UnityEngine.Random.Range(0.0f, 10.0f);
		float rand3 = UnityEngine.Random.Range(0.0f, 10.0f);
		int timesUsed = 0;

		// Stays set for the life of the loop, so the steering code does not start another copy.
		powerupCoroutineRunning = true;
		while (vehicle.GetHasPowerup())
		{
			// While the game is paused the clock stands still, so pause time never counts toward a
			// deployment.
			while (IsPaused)
			{
				yield return null;
			}

			time += Time.deltaTime;

			switch (vehicle.GetCurrentItemName())
			{
				// Items with up to three uses fire at rand1, then rand2, then rand3 seconds after
				// the previous use. The third use neither resets the time nor increments the
				// count.
				case "Speed Boost":
					if (timesUsed == 0 && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 1 && time >= rand2)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 2 && time >= rand3)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
					}
					break;

				case "Cream Pie":
					if (timesUsed == 0 && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 1 && time >= rand2)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 2 && time >= rand3)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
					}
					break;

				// This item repeats at the same rand1 interval for as long as the vehicle still
				// holds one.
				case "Balloon Shield":
					if (time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					break;

				case "Traffic Cone":
					if (timesUsed == 0 && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 1 && time >= rand2)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 2 && time >= rand3)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
					}
					break;
				case "Traffic Cone Water":
					if (timesUsed == 0 && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 1 && time >= rand2)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 2 && time >= rand3)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
					}
					break;

				case "Traffic Cone Air":
					if (timesUsed == 0 && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 1 && time >= rand2)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					else if (timesUsed == 2 && time >= rand3)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
					}
					break;

				// Treacle Time is held for one second before release, and the coroutine yields
				// during that wait.
				case "Treacle Time":
					if (time >= rand1)
					{
						vehicle.HoldPowerup();
						yield return new WaitForSeconds(1f);
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					break;

				case "Rainbow Ride":
					if (time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					break;

				default:
					// Unknown item names fall back to repeated use at the rand1 interval.
					if (vehicle.GetHasPowerup() && time >= rand1)
					{
						vehicle.HoldPowerup();
						vehicle.DeployPowerup();
						time = 0f;
						timesUsed++;
					}
					break;
			}

			// Checks once per frame, after rendering.
			yield return new WaitForEndOfFrame();
		}
		powerupCoroutineRunning = false;
	}

	protected virtual IEnumerator PathOffsetCoroutine()
	{
		// Does nothing by default; the subclasses replace it with a loop that keeps pathOffset
		// updated.
		yield return new WaitForEndOfFrame();
	}

	protected virtual IEnumerator CheckForObstacle()
	{
		while (true)
		{
			// The wait comes first here, so the first scan runs obstacleUpdateDelta seconds after
			// the coroutine starts.
			yield return new WaitForSeconds(obstacleUpdateDelta);

			obstacleFlag = 0;

			aiViewDistance = Mathf.Max(0.1f, aiViewDistance);
			// Only left, right and forward are checked. Hits on the vehicle itself are ignored,
			// and each distance is written only together with its flag.
			if (Physics.Raycast(cachedTransform.position, cachedTransform.localToWorldMatrix * leftRayDirection, out hit, aiViewDistance, obstacles) && hit.collider.gameObject != vehicle.gameObject)
			{
				obstacleFlag += OBSTACLE_LEFT;
				distanceToLeftObstacle = hit.distance;
			}
			if (Physics.Raycast(cachedTransform.position, cachedTransform.localToWorldMatrix * rightRayDirection, out hit, aiViewDistance, obstacles) && hit.collider.gameObject != vehicle.gameObject)
			{
				obstacleFlag += OBSTACLE_RIGHT;
				distanceToRightObstacle = hit.distance;
			}

			if (Physics.Raycast(cachedTransform.position, cachedTransform.forward, out hit, aiViewDistance, obstacles) && hit.collider.gameObject != vehicle.gameObject)
			{
				obstacleFlag += OBSTACLE_FORWARD;
				distanceToFrontObstacle = hit.distance;
			}
		}
	}
}
