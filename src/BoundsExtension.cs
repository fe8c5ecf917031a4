using UnityEngine;


/// <summary>
/// Extension methods for Bounds object.
/// </summary>
public static class BoundsExtension
{
    /// <summary>
    /// Negative extents mark a bounds as empty. IsValid rejects it if any component is negative.
    /// </summary>
    private static readonly Vector3 INVALID_EXTENTS = new Vector3(-1f, -1f, -1f);


    /// <summary>
    /// Determines whether this bounds is valid.
    /// </summary>
    public static bool IsValid(this Bounds bounds)
    {
        // Zero extents still count as valid, so a bounds around a single point is valid.
        return bounds.extents.x >= 0f
            && bounds.extents.y >= 0f
            && bounds.extents.z >= 0f;
    }

    /// <summary>
    /// Invalidates this bounds.
    /// </summary>
    public static void Invalidate(this ref Bounds bounds)
    {
        bounds.extents = INVALID_EXTENTS;
    }

    /// <summary>
    /// Merge previous and current bounds to target bounds.
    /// </summary>
    public static void MergeTo(this Bounds bounds, ref Bounds target)
    {
        // If the target is valid and the source is not, the target stays unchanged.
        if (target.IsValid())
        {
            if (bounds.IsValid())
            {
                Vector3 compMin = bounds.min;
                Vector3 targetMin = target.min;
                Vector3 min = new Vector3(compMin.x < targetMin.x ? compMin.x : targetMin.x,
                                          compMin.y < targetMin.y ? compMin.y : targetMin.y,
                                          compMin.z < targetMin.z ? compMin.z : targetMin.z);

                Vector3 compMax = bounds.max;
                Vector3 targetMax = target.max;
                Vector3 max = new Vector3(compMax.x > targetMax.x ? compMax.x : targetMax.x,
                                          compMax.y > targetMax.y ? compMax.y : targetMax.y,
                                          compMax.z > targetMax.z ? compMax.z : targetMax.z);

                // Rebuilt from the merged min and max. Example on x: [0,2] merged with [1,5] gives
                // center 2.5 and extent 2.5.
                target.center = (max + min) * 0.5f;
                target.extents = (max - min) * 0.5f;
            }
        }
        else
        {
            // An invalid target is overwritten by the source, even when the source is invalid too.
            target.center = bounds.center;
            target.extents = bounds.extents;
        }
    }

    /// <summary>
    /// Return the corner of the given index, with global coords.
    /// </summary>
    public static Vector3 GetCorner(this Bounds bounds, int index)
    {
        // Offsets the center by size scaled componentwise with a DebugDraw.BOX_CORNER entry. index
        // must be within that table.
        return bounds.center + Vector3.Scale(bounds.size, DebugDraw.BOX_CORNER[index]);
    }
}
