/*
 * Holds the registered paints, kept sorted by category and then by a single weighted colour key. A
 * second paint with an already registered GameObject name is rejected. The list of categories that
 * have at least one paint is built lazily on first read. It stays cached until the next register
 * or unregister clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaintManager
{
    #region Class variables
    private Category[] m_NonEmptyCategories;
    private List<Paint> m_Paints = new List<Paint>();
    #endregion

    #region Properties
    public List<Paint> paints { get { return m_Paints; } }

    public Category[] nonEmptyCategories
    {
        get
        {
            CollectNonEmptyCategories();
            return m_NonEmptyCategories;
        }
    }
    #endregion

    #region Executors
    public bool RegisterPaint ( Paint paint )
    {
        // Duplicates are detected by name, not by reference. A rejected paint returns false and
        // leaves the list and cache untouched.
        if ( m_Paints.Find( ( Paint p ) => p.name == paint.name ) != null )
            return false;

        m_Paints.Add( paint );
        SortPaints();
        // Clearing the cache makes the next nonEmptyCategories read rebuild it.
        m_NonEmptyCategories = null;

        return true;
    }

    public bool UnregisterPaint ( Paint paint )
    {
        if ( m_Paints.Find( ( Paint p ) => p.name == paint.name ) == null )
            return false;

        m_Paints.Remove( paint );
        m_NonEmptyCategories = null;

        return true;
    }

    public Paint FindPaint ( string name )
    {
        return paints.Find( ( Paint p ) => p.name == name );
    }

    public void SortPaints ()
    {
        // The final order comes from the second sort alone, because CompareColor defers to
        // category order whenever categories differ.
        m_Paints.Sort( CompareCategory );
        m_Paints.Sort( CompareColor );
    }
    #endregion

    #region Private methods
    void CollectNonEmptyCategories ()
    {
        // A non-null value is the cached result from a previous call.
        if ( m_NonEmptyCategories != null )
            return;

        FastList<Category> categories = new FastList<Category>();
        // Paints are visited in their sorted order, and each one offers its category to the list.
        m_Paints.ForEach( ( Paint paint ) => categories.AddUnique( paint.category ) );

        m_NonEmptyCategories = categories.ToArray();
    }

    private static int CompareCategory ( Paint paint1, Paint paint2 )
    {
        return paint1.category.CompareTo( paint2.category );
    }

    /// <summary>
    /// Within a category, paints are ordered by hue, then saturation, then lightness.
    /// </summary>
    private static int CompareColor ( Paint paint1, Paint paint2 )
    {
        // Across categories, the order depends only on Category.CompareTo.
        if ( paint1.category != paint2.category )
            return CompareCategory( paint1, paint2 );

        float hue1, saturation1, lightness1;
        float hue2, saturation2, lightness2;

        Color color1 = paint1.color;
        Color color2 = paint2.color;

        RenderUtils.RGBtoHSL( color1, out hue1, out saturation1, out lightness1 );
        RenderUtils.RGBtoHSL( color2, out hue2, out saturation2, out lightness2 );

        // The three channels blend into one number instead of breaking ties in turn. For example,
        // hue 180, saturation 0.5 and lightness 0.5 give 1.5 + 1 + 0.5 = 3.0, and hue 0,
        // saturation 1 and lightness 1 also give 3.0, so the comparison returns 0.
        hue1 = hue1 / 360f * 3f + saturation1 * 2f + lightness1 * 1f;
        hue2 = hue2 / 360f * 3f + saturation2 * 2f + lightness2 * 1f;

        if ( hue1 > hue2 )
            return 1;

        if ( hue1 < hue2 )
            return -1;

        return 0;
    }
    #endregion
}
