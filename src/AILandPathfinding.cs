/*
 * Steers a ground AI vehicle along the node path on each physics step. CheckPassedNode advances
 * the target, and the angle to the target plus a random sideways offset gives a turn. The obstacle
 * sum from the inherited sensing coroutine then adds avoidance before drift and turn go to the
 * vehicle. Compared with the air variant, it has no pitch, doubled avoidance terms and a stricter
 * drift test.
 */
using UnityEngine;

public class AILandPathfinding : AIPathfinding
{
	public float driftAngle;
	private float minAngle;
	private Vector3 orthogonal;
	private float turnAngle;
	private Vector3 prevToNextNodeVector = Vector3.forward;

	Transform targetNodeTransform;

	protected override void OnFixedUpdate()
	{
		CheckPassedNode();
		// Nothing is flattened here, so height differences between the vehicle and the target also
		// count toward the turn.
		orthogonal = Vector3.Cross(vehicle.GetMoveDirection(), ((targetNodeTransform.position - cachedTransform.position + pathOffset)).normalized);

		if (vehicle.GetHasPowerup() && !powerupCoroutineRunning)
			StartCoroutine("UsePowerupCoroutine");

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

		switch (obstacleFlag)
		{
			case OBSTACLE_LEFT:
				vehicle.Accelerate();
				// Avoidance is twice the air version's: an obstacle at a quarter of the view
				// distance adds (1 - 0.25) * 2 = 1.5.
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance) * 2f;
				break;
			case OBSTACLE_RIGHT:
				vehicle.Accelerate();
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance) * 2f;
				break;
			case OBSTACLE_FORWARD:
				vehicle.Accelerate();
				if (turnAngle >= 0f)
				{
					turnAngle += (1f - distanceToFrontObstacle / aiViewDistance) * 2f;
				}
				else
				{
					turnAngle -= (1f - distanceToFrontObstacle / aiViewDistance) * 2f;
				}
				break;
			// A side-plus-front hit uses the side distance here rather than forcing a full turn.
			case OBSTACLE_LEFT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				turnAngle += (1f - distanceToLeftObstacle / aiViewDistance) * 2f;
				break;
			case OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				vehicle.Accelerate();
				turnAngle -= (1f - distanceToRightObstacle / aiViewDistance) * 2f;
				break;
			case OBSTACLE_LEFT + OBSTACLE_RIGHT:
				vehicle.Accelerate();
				break;
			// Fully boxed in, the vehicle neither accelerates nor reverses while it still moves
			// forward. Once forward velocity is zero or less, it reverses with the turn mirrored.
			case OBSTACLE_LEFT + OBSTACLE_RIGHT + OBSTACLE_FORWARD:
				if (vehicle.GetForwardVelocity() <= 0f)
				{
					vehicle.Reverse();
					turnAngle = -turnAngle;
				}
				break;
			default:
				vehicle.Accelerate();
				break;
		}

		// Drift also needs the move direction to be far off the segment direction: the dot product
		// must be under 0.5 in size, which for unit vectors means more than 60 degrees either way.
		if (Mathf.Abs(turnAngle) > driftAngle && Mathf.Abs(Vector3.Dot(prevToNextNodeVector, vehicle.GetMoveDirection())) < 0.5f)
		{
			vehicle.Drift(true);
		}
		else
		{
			vehicle.Drift(false);
		}


		vehicle.Turn(turnAngle);
	}

	protected override System.Collections.IEnumerator PathOffsetCoroutine()
	{
		while (true)
		{
			pathOffset = Vector3.Cross(Vector3.up, prevToNextNodeVector).normalized * Random.Range(-maxPathOffset, maxPathOffset);
			// The sideways offset matches the air variant but is redrawn every 3 to 12 seconds.
			yield return new WaitForSeconds(Random.Range(3f, 12f));
		}
	}

	private void CheckPassedNode()
	{
		if (targetNodeTransform == null)
		{
			targetNodeTransform = targetNode.transform;
		}
		// Passing a node is tested against the squared minNodeDistance from Awake. On passing, the
		// segment direction is recomputed from the old target to the new one.
		if (WiiUMath.infrontOf(targetNode.GetForwardPathDirection(0), transform.position - targetNode.transform.position) || WiiUMath.SquareDistance(transform.position, targetNode.transform.position) <= minNodeDistance)
		{
			prevToNextNodeVector = targetNode.transform.position;
			targetNode = targetNode.GetNextNode(cachedTransform.position);
			targetNodeTransform = targetNode.transform;
			prevToNextNodeVector = targetNode.transform.position - prevToNextNodeVector;
			prevToNextNodeVector = prevToNextNodeVector.normalized;
		}
	}
}
