// Stand-in for NGUI 2.x's UITexture: a widget showing one texture through a material.
using UnityEngine;

public class UITexture : UIWidget {
	[SerializeField] Material mMat;
	[SerializeField] Texture mTex;

	public override Material material { get { return mMat; } set { mMat = value; } }

	public override Texture mainTexture {
		get { return mTex != null ? mTex : base.mainTexture; }
		set { mTex = value; if (mMat != null) mMat.mainTexture = value; }
	}
}
