/*
 * Component that exposes its serialized paint info as this product's ProductInfo.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PaintSet : ProductBase
{
    [SerializeField]
    private PaintInfo m_PaintInfo;
    public override ProductInfo ProductInfo
    {
        get
        {
            return m_PaintInfo;
        }
    }
}
