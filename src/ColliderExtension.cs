using UnityEngine;

/// <summary>
/// Extension methods for Collider object.
/// </summary>
public static class ColliderExtension
{
    /// <summary>
    /// Returns true if point is inside or on the box
    /// </summary>
    public static bool IsPointInside(this BoxCollider box, Vector3 point)
    {
        // These wrappers test against the collider's own transform.
        return ColliderUtils.PointInCollider(point, box);
    }
    /// <summary>
    /// Returns true if point is inside or on the capsule
    /// </summary>
    public static bool IsPointInside(this CapsuleCollider cap, Vector3 point)
    {
        return ColliderUtils.PointInCollider(point, cap);
    }
    /// <summary>
    /// Returns true if point is inside or on the sphere
    /// </summary>
    public static bool IsPointInside(this SphereCollider sph, Vector3 point)
    {
        return ColliderUtils.PointInCollider(point, sph);
    }

    public static void Scale(this Collider coll, float scale)
    {
        // Logs a warning instead of throwing when the collider is not a capsule, sphere or box.
        if (!ColliderUtils.ScaleCollider(coll, scale))
        {
            Debug.LogWarning("Not implemented for this collider type!");
        }
    }

    /// <summary>
    /// The typed overloads call the specific scaler directly, with no type check and no warning.
    /// </summary>
    public static void Scale(this BoxCollider box, float scale)
    {
        ColliderUtils.ScaleCollider(box, scale);
    }
    public static void Scale(this CapsuleCollider cap, float scale)
    {
        ColliderUtils.ScaleCollider(cap, scale);
    }
    public static void Scale(this SphereCollider sph, float scale)
    {
        ColliderUtils.ScaleCollider(sph, scale);
    }
}
