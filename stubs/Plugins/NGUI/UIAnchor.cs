// Stand-in for NGUI 2.x's UIAnchor: names the screen side or corner that its object is anchored to.
using UnityEngine;

public class UIAnchor : MonoBehaviour {
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
}
