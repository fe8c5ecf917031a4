using System;
using System.Collections.Generic;
using UnityEngine;

//
// Class: PhotoEffectManager
//
public class PhotoEffectManager
{
    #region Private variables.
    //

    // photo effects
    private List<ItemPhotoEffect> m_PhotoEffects = new List<ItemPhotoEffect>();

    // photo borders
    private List<ItemPhotoBorder> m_PhotoBorders = new List<ItemPhotoBorder>();

    //
    #endregion Private variables.

    #region Public properties.
    //

    // photo effects
    public List<ItemPhotoEffect> photoEffects
    {
        get { return m_PhotoEffects; }
    }

    // photo borders
    public List<ItemPhotoBorder> photoBorders
    {
        get { return m_PhotoBorders; }
    }

    //
    #endregion Public properties.

    #region Public methods.
    //

    /// <summary>
    /// Method <c>RegisterPhotoEffect</c> adds a new photo effect.
    /// </summary>
    public bool RegisterPhotoEffect(PhotoEffectBase photoEffect)
    {
        bool r = false;

        // Duplicates are detected by object name, not id; a second one with the same name is
        // refused and false returned.
        if (m_PhotoEffects.Find(p => p.photoEffect.name == photoEffect.name) == null)
        {
            m_PhotoEffects.Add(new ItemPhotoEffect(photoEffect));

            // Lists stay sorted by id so index 0 is the lowest id, used as the default.
            m_PhotoEffects.Sort((ItemPhotoEffect p1, ItemPhotoEffect p2) =>
                                    p1.photoEffect.id.CompareTo(p2.photoEffect.id));

            r = true;
        }

        return r;
    }

    /// <summary>
    /// Method <c>UnregisterPhotoEffect</c> remove a given photo effect.
    /// </summary>
    public bool UnregisterPhotoEffect(PhotoEffectBase photoEffect)
    {
        bool r = false;

        ItemPhotoEffect item = m_PhotoEffects.Find(p => p.photoEffect.name == photoEffect.name);

        if (item != null)
        {
            m_PhotoEffects.Remove(item);

            r = true;

            m_PhotoEffects.Sort((ItemPhotoEffect p1, ItemPhotoEffect p2) =>
                                    p1.photoEffect.id.CompareTo(p2.photoEffect.id));
        }

        return r;
    }

    /// <summary>
    /// Method <c>FindPhotoEffect</c> find a photo effect for a given identifier.
    /// </summary>
    public ItemPhotoEffect FindPhotoEffect(int id)
    {
        return m_PhotoEffects.Find(p => p.photoEffect.id == id);
    }

    /// <summary>
    /// Method <c>RegisterPhotoBorder</c> adds a new photo border.
    /// </summary>
    public bool RegisterPhotoBorder(PhotoBorderBase photoBorder)
    {
        bool r = false;

        // Like effects, borders are unique by name and kept sorted by id.
        if (m_PhotoBorders.Find(p => p.photoBorder.name == photoBorder.name) == null)
        {
            m_PhotoBorders.Add(new ItemPhotoBorder(photoBorder));

            r = true;

            m_PhotoBorders.Sort((ItemPhotoBorder p1, ItemPhotoBorder p2) =>
                                    p1.photoBorder.id.CompareTo(p2.photoBorder.id));
        }

        return r;
    }

    /// <summary>
    /// Method <c>UnregisterPhotoBorder</c> remove a given photo border.
    /// </summary>
    public bool UnregisterPhotoBorder(PhotoBorderBase photoBorder)
    {
        bool r = false;

        ItemPhotoBorder item = m_PhotoBorders.Find(p => p.photoBorder.name == photoBorder.name);

        if (item != null)
        {
            m_PhotoBorders.Remove(item);

            r = true;

            m_PhotoBorders.Sort((ItemPhotoBorder p1, ItemPhotoBorder p2) =>
                                    p1.photoBorder.id.CompareTo(p2.photoBorder.id));
        }

        return r;
    }

    /// <summary>
    /// Method <c>FindPhotoBorder</c> finds a photo border for a given identifier.
    /// </summary>
    public ItemPhotoBorder FindPhotoBorder(int id)
    {
        // Returns null when no border has this id, including -1.
        return m_PhotoBorders.Find(p => p.photoBorder.id == id);
    }

    //
    #endregion Public methods.
}
