// Stand-in for NGUI 2.x's UISprite: a widget showing a named sprite of a UIAtlas.
using UnityEngine;

public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName;

	public override Material material { get { return atlas != null ? atlas.spriteMaterial : null; } }

	public UIAtlas.Sprite GetAtlasSprite() {
		return atlas != null ? atlas.GetSprite(spriteName) : null;
	}

	public void MakePixelPerfect() {
		UIAtlas.Sprite s = GetAtlasSprite();
		if (s == null) return;
		transform.localScale = new Vector3(s.outer.width, s.outer.height, 1f);
	}
}
