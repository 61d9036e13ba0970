// Stand-in for NGUI 2.x's UIPanel: the container that batches the widgets under it (only its transform is used).
using UnityEngine;

public class UIPanel : MonoBehaviour {
}
