/*
 * Static vector helpers: squared distances, for comparing distances without a square root, and a
 * facing test.
 */
using UnityEngine;

public static class WiiUMath
{
    public static float SquareDistance(Vector3 a,Vector3 b)
    {
        return Mathf.Pow(a.x - b.x,2) + Mathf.Pow(a.y - b.y,2) + Mathf.Pow(a.z - b.z,2);
    }

    public static float SquareDistance(Vector2 a, Vector2 b)
    {
        return Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2);
    }

    /// <summary>
    /// True when the dot product is zero or more, so an offset up to 90 degrees from forward,
    /// including exactly sideways, counts as in front.
    /// </summary>
    public static bool infrontOf(Vector3 fromTargetVector, Vector3 targetForwardVector)
    {
        return Vector3.Dot(targetForwardVector, fromTargetVector) >= 0.0f;
    }
}
