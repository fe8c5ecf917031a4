using UnityEngine;

/// <summary>
/// Utilites for collider.
/// </summary>
public static class ColliderUtils
{
    /// <summary>
    /// Returns true if point is inside or on the box
    /// </summary>
    public static bool PointInCollider(Vector3 point, BoxCollider box)
    {
        return PointInCollider(point, box, box.transform);
    }
    /// <summary>
    /// Returns true if point is inside or on the box
    /// </summary>
    public static bool PointInCollider(Vector3 point, BoxCollider box, Transform boxTransform)
    {
        // The test runs in the collider's local space, which takes the transform's position,
        // rotation and scale into account. Size and center are compared unscaled.
        Vector3 localPoint = boxTransform.worldToLocalMatrix.MultiplyPoint(point);

        Vector3 vecToPoint = localPoint - box.center;

        Vector3 halfSize = box.size * 0.5f;

        // Uses <=, so a point lying exactly on a face counts as inside.
        return Mathf.Abs(vecToPoint.x) <= halfSize.x &&
               Mathf.Abs(vecToPoint.y) <= halfSize.y &&
               Mathf.Abs(vecToPoint.z) <= halfSize.z;
    }

    /// <summary>
    /// Returns true if point is inside or on the capsule
    /// </summary>
    public static bool PointInCollider(Vector3 point, CapsuleCollider cap)
    {
        return PointInCollider(point, cap, cap.transform);
    }
    /// <summary>
    /// Returns true if point is inside or on the capsule
    /// </summary>
    public static bool PointInCollider(Vector3 point, CapsuleCollider cap, Transform capTransform)
    {
        Vector3 localPoint = capTransform.worldToLocalMatrix.MultiplyPoint(point);

        Vector3 halfHeightDirection = Vector3.zero;
        // cap.direction picks the axis through the Vector3 indexer: 0 is x, 1 is y, 2 is z. Any
        // other value throws.
        halfHeightDirection[cap.direction] = Mathf.Max(0f, cap.height / 2 - cap.radius);

        Vector3 l0 = cap.center - halfHeightDirection;
        Vector3 l1 = cap.center + halfHeightDirection;

        // The capsule is tested as all points within radius of the segment l0-l1.
        Vector3 clP = ClosestPoint.PointSegment(localPoint, l0, l1);

        Vector3 vecToPoint = localPoint - clP;
        // Comparing squared lengths avoids a square root.
        float sqrLen = vecToPoint.sqrMagnitude;

        return sqrLen <= cap.radius * cap.radius;
    }

    /// <summary>
    /// Returns true if point is inside or on the sphere
    /// </summary>
    public static bool PointInCollider(Vector3 point, SphereCollider sph)
    {
        return PointInCollider(point, sph, sph.transform);
    }
    /// <summary>
    /// Returns true if point is inside or on the sphere
    /// </summary>
    public static bool PointInCollider(Vector3 point, SphereCollider sph, Transform sphTransform)
    {
        // Because the test is in local space, a non-uniform scale makes this an ellipsoid test in
        // world space.
        Vector3 localPoint = sphTransform.worldToLocalMatrix.MultiplyPoint(point);

        Vector3 vecToPoint = localPoint - sph.center;
        float sqrLen = vecToPoint.sqrMagnitude;

        return sqrLen <= sph.radius * sph.radius;
    }

    /// <summary>
    /// Returns false and leaves the collider unchanged for types other than capsule, sphere and
    /// box.
    /// </summary>
    public static bool ScaleCollider(Collider coll, float scale)
    {
        CapsuleCollider capsuleColl = coll as CapsuleCollider;
        if (capsuleColl != null)
        {
            ScaleCollider(capsuleColl, scale);
            return true;
        }
        SphereCollider sphereColl = coll as SphereCollider;
        if (sphereColl != null)
        {
            ScaleCollider(sphereColl, scale);
            return true;
        }
        BoxCollider boxColl = coll as BoxCollider;
        if (boxColl != null)
        {
            ScaleCollider(boxColl, scale);
            return true;
        }
        return false;
    }
    public static void ScaleCollider(BoxCollider box, float scale)
    {
        // Only the dimensions are scaled; center is left as it is.
        box.size *= scale;
    }
    public static void ScaleCollider(CapsuleCollider cap, float scale)
    {
        cap.radius *= scale;
        cap.height *= scale;
    }
    public static void ScaleCollider(SphereCollider sph, float scale)
    {
        sph.radius *= scale;
    }

    /// <summary>
    /// Calculates the approximate volume of the collider, considering its world scale.
    /// </summary>
    public static float ComputeVolume(Collider coll)
    {
        // A null collider returns 0 without a warning.
        if (coll != null)
        {
            CapsuleCollider capsuleColl = coll as CapsuleCollider;
            if (capsuleColl != null)
            {
                Vector3 scale = capsuleColl.transform.lossyScale;

                float height = capsuleColl.height * scale.y;
                // The radius uses the larger of the x and z scale factors, and the height uses y.
                float radius = capsuleColl.radius * Mathf.Max(scale.x, scale.z);
                
                float area = Mathf.PI * radius * radius; // one of circles area
                float volCylinder = area * Mathf.Max(0f, height - 2f * radius);
                // area * radius * 4/3 equals 4/3*pi*r^3, one whole sphere from the two halves.
                // Example: r = 1, h = 2 gives a cylinder of 0 plus spheres of about 4.19,
                // about 4.19 in total.
                float volSpheres = area * radius * (4f / 3f); // the same area for two halves of the sphere
                return volCylinder + volSpheres; 
            }
            SphereCollider sphereColl = coll as SphereCollider;
            if (sphereColl != null)
            {
                Vector3 scale = sphereColl.transform.lossyScale;

                // Uses the largest scale factor, so a non-uniform scale gives a larger volume than
                // the actual shape.
                float radius = sphereColl.radius * Mathf.Max(scale.x, scale.y, scale.z);

                return Mathf.PI * 4f / 3f * (radius * radius * radius); // 4/3 * pi * R^3
            }
            BoxCollider boxColl = coll as BoxCollider;
            if (boxColl != null)
            {
                Vector3 scale = boxColl.transform.lossyScale;
                Vector3 size = boxColl.size;
                return size.x * scale.x * (size.y * scale.y) * (size.z * scale.z);
            }

            // Other collider types log this warning and then return 0.
            Debug.LogWarning("Not implemented for " + coll.GetType() + " type!");
        }

        return 0;
    }
}
