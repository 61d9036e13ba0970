/*
 * Adds nodes as children of this object to form a closed loop. Each new node is linked between the
 * last node and the first one in the pathNumber branch slot.
 */
using System.Collections;
using UnityEngine;

public class Path : MonoBehaviour
{
	public bool addNode;
	public int pathNumber = 0;
	public bool selectNode = false;
	private ArrayList nodeArray = new ArrayList();

	public void AddNewPathNode(Vector3 position)
	{
		GameObject Node = new GameObject();
		nodeArray.TrimToSize();
		Node.transform.position = position;
		Node.transform.parent = transform;
		Node.AddComponent<PathNode>();
		nodeArray.Add(Node);
		// A lone node links to itself in both directions. After that, each new node goes between
		// the previous last node and Node 1; for example, adding Node 3 sets 3.next = 1, 1.prev =
		// 3, 3.prev = 2 and 2.next = 3.
		if (nodeArray.Count == 1)
		{
			((GameObject)nodeArray[0]).GetComponent<PathNode>().AddNextNode(((GameObject)nodeArray[0]).GetComponent<PathNode>(), pathNumber);
			((GameObject)nodeArray[0]).GetComponent<PathNode>().AddPrevNode(((GameObject)nodeArray[0]).GetComponent<PathNode>(), pathNumber);
		}
		else
		{
			Node.GetComponent<PathNode>().AddNextNode(((GameObject)nodeArray[0]).GetComponent<PathNode>(), pathNumber);
			((GameObject)nodeArray[0]).GetComponent<PathNode>().AddPrevNode(Node.GetComponent<PathNode>(), pathNumber);
			Node.GetComponent<PathNode>().AddPrevNode(((GameObject)nodeArray[nodeArray.Count - 2]).GetComponent<PathNode>(), pathNumber);
			((GameObject)nodeArray[nodeArray.Count - 2]).GetComponent<PathNode>().AddNextNode(Node.GetComponent<PathNode>(), pathNumber);
		}

		// The name Node 1 for the first node is what AIPathfinding looks up as the start of the
		// route.
		Node.name = "Node " + nodeArray.Count;
	}

	public void InsertNewPathNode(Vector3 position, string prevNodeName)
	{

	}
}
