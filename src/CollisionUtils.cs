using UnityEngine;

public class CollisionUtils
{
    /// <summary>
    /// Compares two RaycastHit objects by hit distance from the ray origin.
    /// Can be used in List.Sort().
    /// </summary>
    public static int CompareHits(RaycastHit x, RaycastHit y)
    {
        // Sorts in ascending order, so the nearest hit comes first.
        return x.distance.CompareTo(y.distance);
    }
}
