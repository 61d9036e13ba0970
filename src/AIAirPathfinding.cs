/*
 * Steers a flying AI vehicle along the node path on each physics step, adding pitch to hold a
 * height above each node. OnFixedUpdate first advances the target through CheckPassedNode. It then
 * turns toward the target plus a random sideways offset, maps the sensed obstacle sum to extra
 * turn or pitch, and passes throttle, drift, turn and pitch to the vehicle. Two coroutines feed it
 * shared state: PathOffsetCoroutine rewrites pathOffset from the current segment direction, and
 * CheckForObstacle refreshes obstacleFlag and the obstacle distances on a slower timer. The switch
 * therefore acts on the latest sensing result until the next one arrives.
 */
using UnityEngine;

public class AIAirPathfinding : AIPathfinding
{
	public float driftAngle;
	public float heightOffset;
	public LayerMask airObstacles;
	private float pitchAngle = -1f;
	private float minAngle;
	private Vector3 orthogonal;
	private float turnAngle;
	/// <summary>
	/// Unit direction from the previously passed node to the current target. It stays world forward
	/// until the first node is passed, and it sets the axis of the random sideways offset.
	/// </summary>
	private Vector3 prevToNextNodeVector = Vector3.forward;

	Transform targetNodeTransform;

	protected override void OnFixedUpdate()
	{
		CheckPassedNode();
		// Both operands are horizontal unit vectors, because the target is flattened to its own
		// height and pathOffset lies in the horizontal plane. The result is therefore vertical,
		// with a magnitude equal to the sine of the angle between them. With Unity's left-handed
		// cross product, y is positive when the target lies to the right of the move direction.
		orthogonal = Vector3.Cross(new Vector3(vehicle.GetMoveDirection().x, 0, vehicle.GetMoveDirection().z).normalized, (targetNodeTransform.position - new Vector3(cachedTransform.position.x, targetNodeTransform.position.y, cachedTransform.position.z) + pathOffset).normalized);

		// The running flag stops a second powerup coroutine from being started on each step while
		// the first still holds the item.
		if (vehicle.GetHasPowerup() && !powerupCoroutineRunning)
			StartCoroutine("UsePowerupCoroutine");

		// Outside a band of plus or minus heightOffset around the node height plus
		// airVehicleHeightOffset, pitch is a tenth of the height error and is negative when the
		// vehicle is low. For example, at y 4 with a target height of 10 the pitch is -0.6.
		if (cachedTransform.position.y < targetNodeTransform.position.y + targetNode.airVehicleHeightOffset - heightOffset)
		{
			pitchAngle = (cachedTransform.position.y - (targetNodeTransform.position.y + targetNode.airVehicleHeightOffset)) * 0.1f;
		}
		else if (cachedTransform.position.y > targetNodeTransform.position.y + targetNode.airVehicleHeightOffset + heightOffset)
		{
			pitchAngle = (cachedTransform.position.y - (targetNodeTransform.position.y + targetNode.airVehicleHeightOffset)) * 0.1f;
		}
		else
		{
			// Inside the band the pitch is zero, so small height errors produce no correction.
			pitchAngle = 0f;
		}

		// Errors below pathAngleThreshold are ignored; the threshold is a sine, so 0.5 is about 30
		// degrees. Larger errors become a signed turn of up to 1 in size.
		if (orthogonal.magnitude >= pathAngleThreshold)
		{
			if (orthogonal.y < 0)
			{
				turnAngle = -orthogonal.magnitude;
			}
			else
			{
				turnAngle = orthogonal.magnitude;
			}
		}
		else
		{
			turnAngle = 0f;
		}

		// obstacleFlag is a sum of the OBSTACLE_ values for each sensor that hit, so each case is
		// one combination. A combination not listed falls to default and only accelerates.
		switch (obstacleFlag)
		{
			case OBSTACLE_LEFT:
				vehicle.Accelerate();
				// Closer obstacles push harder: with aiViewDistance 20 and the left hit at 5, 1 -
				// 5/20 = 0.75 is added to the turn.
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance);
				break;
			case OBSTACLE_RIGHT:
				vehicle.Accelerate();
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance);
				break;
			case OBSTACLE_FORWARD:
				vehicle.Accelerate();
				// A forward obstacle has no side, so it strengthens whichever way the path already
				// turns, with zero counting as positive.
				if (turnAngle >= 0f)
				{
					turnAngle += (1f - distanceToFrontObstacle / aiViewDistance);
				}
				else
				{
					turnAngle -= (1f - distanceToFrontObstacle / aiViewDistance);
				}
				break;
			case OBSTACLE_LEFT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				// With the front and left blocked, the turn is forced to the full positive value,
				// the same sign the left-only case adds.
				turnAngle = 1f;
				break;
			case OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				turnAngle = -1f;
				break;
			// When only both sides are blocked, the path turn is kept unchanged.
			case OBSTACLE_LEFT + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				break;
			case OBSTACLE_LEFT + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				// Walled in horizontally, the AI pitches -1, the same value used when an obstacle
				// is below.
				pitchAngle = -1f;
				break;
			case OBSTACLE_BELOW + OBSTACLE_LEFT + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = -1f;
				break;
			case OBSTACLE_ABOVE + OBSTACLE_LEFT + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = 1f;
				break;
			case OBSTACLE_BELOW + OBSTACLE_LEFT + OBSTACLE_RIGHT + OBSTACLE_FORWARD + OBSTACLE_ABOVE:
				// With every sensor blocked, this is the only case that reverses instead of
				// accelerating. The turn is mirrored once forward velocity drops below zero.
				vehicle.Reverse();
				if (vehicle.forwardVelocity < 0f)
				{
					turnAngle = -turnAngle;
				}
				break;
			// Cases with an above hit pitch +1 and cases with a below hit pitch -1, overriding the
			// height-based pitch. Side terms are added as in the plain cases, and when a side and
			// the front are both blocked only the side distance is used.
			case OBSTACLE_ABOVE:
				vehicle.Accelerate();
				pitchAngle = 1f;
				break;
			case OBSTACLE_ABOVE + OBSTACLE_LEFT:
				vehicle.Accelerate();
				pitchAngle = 1f;
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance);
				break;
			case OBSTACLE_ABOVE + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				pitchAngle = 1f;
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance);
				break;
			case OBSTACLE_ABOVE + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = 1f;
				if (turnAngle >= 0f)
				{
					turnAngle += (1f - distanceToFrontObstacle / aiViewDistance);
				}
				else
				{
					turnAngle -= (1f - distanceToFrontObstacle / aiViewDistance);
				}
				break;
			case OBSTACLE_ABOVE + OBSTACLE_LEFT + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				pitchAngle = 1f;
				break;
			case OBSTACLE_ABOVE + OBSTACLE_LEFT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = 1f;
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance);
				break;
			case OBSTACLE_ABOVE + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = 1f;
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance);
				break;
			case OBSTACLE_BELOW:
				vehicle.Accelerate();
				pitchAngle = -1f;
				break;
			case OBSTACLE_BELOW + OBSTACLE_LEFT:
				vehicle.Accelerate();
				pitchAngle = -1f;
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance);
				break;
			case OBSTACLE_BELOW + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				pitchAngle = -1f;
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance);
				break;
			case OBSTACLE_BELOW + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = -1f;
				if (turnAngle >= 0f)
				{
					turnAngle += (1f - distanceToFrontObstacle / aiViewDistance);
				}
				else
				{
					turnAngle -= (1f - distanceToFrontObstacle / aiViewDistance);
				}
				break;
			case OBSTACLE_BELOW + OBSTACLE_LEFT + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				pitchAngle = -1f;
				break;
			case OBSTACLE_BELOW + OBSTACLE_LEFT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = -1f;
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance);
				break;
			case OBSTACLE_BELOW + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				pitchAngle = -1f;
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance);
				break;
			default:
				vehicle.Accelerate();
				break;
		}

		// Turns larger than driftAngle in size drift, and smaller ones turn drift off on each
		// step.
		if (Mathf.Abs(turnAngle) > driftAngle)
		{
			vehicle.Drift(true);
		}
		else
		{
			vehicle.Drift(false);
		}
		
		// Turn and pitch are sent on each physics step, so each value lasts only until the next
		// step recomputes it.
		vehicle.Turn(turnAngle);
		vehicle.Pitch(pitchAngle);
	}

	/// <summary>
	/// Check if this AI has passed its current target node.
	/// This is determined by checking if the vehicle is positioned past the node along the path,
	/// or close enough to its position.
	/// </summary>
	private void CheckPassedNode()
	{
		// Caches the target's transform on the first call, after the base Awake has set targetNode
		// from the object named Node 1.
		if (targetNodeTransform == null)
		{
			targetNodeTransform = targetNode.transform;
		}
		// minNodeDistance was squared in Awake, so here it is compared against a squared distance
		// with no square root.
		if (WiiUMath.infrontOf(targetNode.GetForwardPathDirection(0), transform.position - targetNode.transform.position) || WiiUMath.SquareDistance(transform.position, targetNode.transform.position) <= minNodeDistance)
		{
			// The old node position is parked in prevToNextNodeVector, which is then replaced by
			// the normalized vector from it to the new target. GetNextNode picks the nearer branch
			// when the node has two.
			prevToNextNodeVector = targetNode.transform.position;
			targetNode = targetNode.GetNextNode(cachedTransform.position);
			targetNodeTransform = targetNode.transform;
			prevToNextNodeVector = targetNode.transform.position - prevToNextNodeVector;
			prevToNextNodeVector = prevToNextNodeVector.normalized;
		}
	}

	protected override System.Collections.IEnumerator PathOffsetCoroutine()
	{
		while (true)
		{
			// A horizontal vector perpendicular to the current segment, scaled by a random amount
			// between -maxPathOffset and maxPathOffset, shifts the aim sideways. It is redrawn
			// every 3 to 8 seconds rather than at each node.
			pathOffset = Vector3.Cross(Vector3.up, prevToNextNodeVector).normalized * Random.Range(-maxPathOffset, maxPathOffset);
			yield return new WaitForSeconds(Random.Range(3f, 8f));
		}
	}

	protected override System.Collections.IEnumerator CheckForObstacle()
	{
		// After a short initial wait, the loop runs one sensing pass every obstacleUpdateDelta
		// seconds. obstacleFlag is cleared and rebuilt on each pass, so an old hit does not
		// persist.
		yield return new WaitForSeconds(0.2f);
		while (true)
		{
			obstacleFlag = 0;

			// Keeps both the ray length and the divisions by aiViewDistance in OnFixedUpdate away
			// from zero.
			aiViewDistance = Mathf.Max(0.1f, aiViewDistance);
			// Unity widens the local ray directions to Vector4 with w zero, so multiplying by
			// localToWorldMatrix applies rotation and scale but not position. Hits on the
			// vehicle's own object are ignored, and a distance is written only when its flag is
			// set.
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
			// These rays point diagonally forward-up and forward-down at half the view distance
			// and use the separate airObstacles mask. They record no distance, since the switch
			// only sets a fixed pitch for them.
			if (Physics.Raycast(cachedTransform.position, cachedTransform.forward + cachedTransform.up, aiViewDistance * 0.5f, airObstacles))
			{
				obstacleFlag += OBSTACLE_ABOVE;
			}
			if (Physics.Raycast(cachedTransform.position, cachedTransform.forward - cachedTransform.up, aiViewDistance * 0.5f, airObstacles))
			{
				obstacleFlag += OBSTACLE_BELOW;
			}
			yield return new WaitForSeconds(obstacleUpdateDelta);
		}
	}
}
