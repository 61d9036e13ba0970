using UnityEngine;

[ExecuteInEditMode]
public class PathNode : MonoBehaviour
{
	public int AIState = 0;
	public bool isFinish = false;
	public PathNode[] nextNode = new PathNode[2];
	public PathNode[] prevNode = new PathNode[2];
	public float airVehicleHeightOffset = 10f;

	public Vector3 GetForwardPathDirection(int pathIndex)
	{
		return nextNode[pathIndex].transform.position - transform.position;
	}

	public void AddPrevNode(PathNode precedingNode, int pathIndex)
	{
		prevNode[pathIndex] = precedingNode;
	}

	public void AddNextNode(PathNode followingNode, int pathIndex)
	{
		nextNode[pathIndex] = followingNode;
	}

	public PathNode GetNextNode(Vector3 vehiclePosition)
	{
		if (nextNode[1] != null && WiiUMath.SquareDistance(vehiclePosition, nextNode[0].transform.position) > WiiUMath.SquareDistance(vehiclePosition, nextNode[1].transform.position))
			return nextNode[1];

		return nextNode[0];
	}

	public void OnDestroy()
	{
		foreach (PathNode pn in prevNode)
		{
			if (pn != null)
			{
				pn.nextNode = nextNode;
			}
		}

		foreach (PathNode pn in nextNode)
		{
			if (pn != null)
			{
				pn.prevNode = prevNode;
			}
		}
	}

	public int GetState()
	{
		return AIState;
	}
}
