// Stand-in for NGUI 2.x's UIWidget: the base of drawn UI elements (colour, alpha, depth, pivot). Nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public virtual Material material { get { return null; } set { } }
	public virtual Texture mainTexture {
		get { Material m = material; return m != null ? m.mainTexture : null; }
		set { Material m = material; if (m != null) m.mainTexture = value; }
	}
}
