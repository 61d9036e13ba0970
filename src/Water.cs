/// <summary>
/// Water surface whose height is flat zero, or, when sine is set, Sin of the private time field
/// times 0.5, so it stays within -0.5 to 0.5. The required mesh components guarantee a filter and
/// renderer exist on the object.
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshFilter))]
[UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
public class Water : HKBehaviour {
    public bool sine;
    public int width = 64;
    public int height = 64;
    public float rate = 0.25F;
    public float xMagnitude = 0.2F;
    public float yMagnitude = 0.4F;
    public UnityEngine.Material symmetrize;
    public UnityEngine.Vector2 wind = UnityEngine.Vector2.zero;
    public bool doesReflect = true;
    public bool doesRefract = true;
    private float time;
    
    public Water() {
    }
    
    /// <summary>
    /// The texCoord argument does not affect the result; with sine on and time at π/2 every point
    /// returns 0.5.
    /// </summary>
    public float GetHeight(UnityEngine.Vector2 texCoord) {
        if (sine) {
            return UnityEngine.Mathf.Sin(time) * 0.5f;
        }
        return 0f;
    }
    
    public UnityEngine.Vector3 GetAngle(UnityEngine.Vector2 texCoord) {
        return UnityEngine.Vector3.forward;
    }
}
