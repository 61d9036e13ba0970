// Stand-in for NGUI 2.x's NGUIMath: the helper that turns a pixel rectangle into texture coordinates.
using UnityEngine;

public static class NGUIMath {
	// Pixel rect (origin top-left, as atlases store them) to UV rect (origin bottom-left).
	public static Rect ConvertToTexCoords(Rect rect, int width, int height) {
		if (width == 0 || height == 0) return rect;
		return new Rect(rect.x / width, 1f - (rect.y + rect.height) / height, rect.width / width, rect.height / height);
	}
}
