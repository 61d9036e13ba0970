/*
 * Holds the links for one node of the route, with two slots per direction so a node can fork or
 * merge. The steering code reads the slots through GetForwardPathDirection and GetNextNode.
 */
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
		// Returns the unnormalized vector to the next node in that slot, and throws if the slot is
		// empty.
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
		// With a second branch present, the nearer of the two next nodes wins, and a tie keeps
		// slot 0.
		if (nextNode[1] != null && WiiUMath.SquareDistance(vehiclePosition, nextNode[0].transform.position) > WiiUMath.SquareDistance(vehiclePosition, nextNode[1].transform.position))
			return nextNode[1];

		return nextNode[0];
	}

	public void OnDestroy()
	{
		// On destruction, including in the editor, the node splices itself out of the route. A
		// neighbour that does not list this node, or whose other slot is empty, takes a copy of
		// this node's whole array, keeping any fork. A neighbour with another branch instead gets
		// this node's first link in the slot that pointed here.
		foreach (PathNode pn in prevNode)
		{
			if (pn != null)
			{
				int i = System.Array.IndexOf(pn.nextNode, this);
				if (i < 0 || pn.nextNode[1 - i] == null)
					pn.nextNode = (PathNode[])nextNode.Clone();
				else
					pn.nextNode[i] = nextNode[0];
			}
		}

		foreach (PathNode pn in nextNode)
		{
			if (pn != null)
			{
				int i = System.Array.IndexOf(pn.prevNode, this);
				if (i < 0 || pn.prevNode[1 - i] == null)
					pn.prevNode = (PathNode[])prevNode.Clone();
				else
					pn.prevNode[i] = prevNode[0];
			}
		}
	}

	public int GetState()
	{
		return AIState;
	}
}
