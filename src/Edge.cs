/// <summary>
/// Immutable pair of points with their integer indices; all four fields are readonly and set only
/// by the constructor, so an edge never changes once built.
/// </summary>
public struct Edge {
    public readonly int v1Index;
    public readonly int v2Index;
    public readonly UnityEngine.Vector3 v1;
    public readonly UnityEngine.Vector3 v2;
    
    public Edge(UnityEngine.Vector3 v1, UnityEngine.Vector3 v2, int v1Index, int v2Index) {
        this.v1 = v1;
        this.v2 = v2;
        this.v1Index = v1Index;
        this.v2Index = v2Index;
    }
}
