/*
 * Component exposing serialized sticker info; Unity's Reset fills it from this object's name and a
 * child Category's name id.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class StickerSet : ProductBase
{
    [SerializeField]
    private StickerInfo m_StickerInfo;

    public override ProductInfo ProductInfo { get { return m_StickerInfo; } }

    void Reset()
    {
        var category = GetComponentInChildren<Category>();
		m_StickerInfo = new StickerInfo(this.name, category.NameId);
    }
}
