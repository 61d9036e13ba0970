// Stand-in for NGUI 2.x's UIFont: a bitmap font asset, known to the game by reference and name.
using UnityEngine;

public class UIFont : MonoBehaviour {
}
