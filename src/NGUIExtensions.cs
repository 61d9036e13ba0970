/// <summary>
/// Converts NGUI pivots into layout values. Offset maps a pivot to a unit direction: x is -1 for
/// left and +1 for right, and y is +1 for top and -1 for bottom. Center, and any pivot without a
/// case, yields zero. OffsetFromCenter halves that vector, so TopRight gives (0.5, 0.5, 0), a
/// half-size offset from the middle. ToSide maps each pivot to the anchor side of the same name.
/// Any pivot without a case, such as Center, falls to the default and becomes BottomLeft rather
/// than a centred side.
/// </summary>
public static class NGUIExtensions {
    
    public static UnityEngine.Vector3 OffsetFromCenter(this UIWidget.Pivot pivot) {
        return pivot.Offset() * 0.5f;
    }
    
    public static UnityEngine.Vector3 Offset(this UIWidget.Pivot pivot) {
        switch (pivot) {
            case UIWidget.Pivot.TopLeft:
                return new UnityEngine.Vector3(-1f, 1f, 0f);
            case UIWidget.Pivot.Top:
                return new UnityEngine.Vector3(0f, 1f, 0f);
            case UIWidget.Pivot.TopRight:
                return new UnityEngine.Vector3(1f, 1f, 0f);
            case UIWidget.Pivot.Left:
                return new UnityEngine.Vector3(-1f, 0f, 0f);
            case UIWidget.Pivot.Right:
                return new UnityEngine.Vector3(1f, 0f, 0f);
            case UIWidget.Pivot.BottomLeft:
                return new UnityEngine.Vector3(-1f, -1f, 0f);
            case UIWidget.Pivot.Bottom:
                return new UnityEngine.Vector3(0f, -1f, 0f);
            case UIWidget.Pivot.BottomRight:
                return new UnityEngine.Vector3(1f, -1f, 0f);
            default:
                return UnityEngine.Vector3.zero;
        }
    }
    
    public static UIAnchor.Side ToSide(this UIWidget.Pivot pivot) {
        switch (pivot) {
            case UIWidget.Pivot.TopLeft:
                return UIAnchor.Side.TopLeft;
            case UIWidget.Pivot.Top:
                return UIAnchor.Side.Top;
            case UIWidget.Pivot.TopRight:
                return UIAnchor.Side.TopRight;
            case UIWidget.Pivot.Left:
                return UIAnchor.Side.Left;
            case UIWidget.Pivot.Right:
                return UIAnchor.Side.Right;
            case UIWidget.Pivot.BottomLeft:
                return UIAnchor.Side.BottomLeft;
            case UIWidget.Pivot.Bottom:
                return UIAnchor.Side.Bottom;
            case UIWidget.Pivot.BottomRight:
                return UIAnchor.Side.BottomRight;
            default:
                return UIAnchor.Side.BottomLeft;
        }
    }
}
