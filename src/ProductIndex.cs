/*
 * Holds serialized lists of model, bargain, sticker and paint info and turns each list into JSON
 * with LitJson. The getters put an empty list in place of a null field, so the converters never
 * get null.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ProductIndex : UnityEngine.MonoBehaviour
{
	public List<ModelInfo>   	m_ModelInfo;
	public List<BargainInfo> 	m_BargainInfo;
	public List<StickerInfo> 	m_StickerInfo;
	public List<PaintInfo>   	m_PaintInfo;

	public List<ModelInfo>   	modelInfo   { get { if (m_ModelInfo   == null) m_ModelInfo   = new List<ModelInfo>();   return m_ModelInfo;   } }
	public List<BargainInfo> 	bargainInfo { get { if (m_BargainInfo == null) m_BargainInfo = new List<BargainInfo>(); return m_BargainInfo; } }
	public List<StickerInfo> 	stickerInfo { get { if (m_StickerInfo == null) m_StickerInfo = new List<StickerInfo>(); return m_StickerInfo; } }
	public List<PaintInfo>   	paintInfo   { get { if (m_PaintInfo   == null) m_PaintInfo   = new List<PaintInfo>();   return m_PaintInfo;   } }
	
	public string BargainInfoToJson()
	{
		return ProductInfoListToJson<BargainInfo>(bargainInfo);
	}

	public string ModelInfoToJson()
	{
		return ProductInfoListToJson<ModelInfo>(modelInfo);
	}

	public string PaintInfoToJson()
	{
		return ProductInfoListToJson<PaintInfo>(paintInfo);
	}

	public string StickerInfoToJson()
	{
		return ProductInfoListToJson<StickerInfo>(stickerInfo);
	}

    /// <summary>
    /// Takes each item's box-art texture off before serializing, so the JSON holds no textures,
    /// then puts it back. Dictionary.Add throws if the same item appears twice in the list.
    /// </summary>
    static string ProductInfoListToJson<T>(IList<T> productInfos) where T : ProductInfo
    {
        Dictionary<T, Texture2D> pair = new Dictionary<T, Texture2D>();
        for (int i = 0; i < productInfos.Count; i++)
        {
            pair.Add(productInfos[i], productInfos[i].BoxArt);
            productInfos[i].BoxArt = null;
        }

        string json = JsonMapper.ToJson(productInfos);

        foreach (KeyValuePair<T, Texture2D> keyValue in pair)
        {
            keyValue.Key.BoxArt = keyValue.Value;
        }

        return json;
    }
}
