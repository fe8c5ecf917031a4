/*
 * Loads and shows the purchased downloadable products of one type. Start picks them from the
 * product index, hooks each package's asset event and starts loading, and every loaded GameObject
 * is placed under this object and activated. OnDestroy unhooks the same packages.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductLoader : MonoBehaviour
{
    public E_ProductType m_ProductType;
    List<ProductDlc> m_Products;

    void Start()
    {
        if (ProductIndexLoader.Instance == null
            || ProductIndexLoader.Instance.productDlcs == null)
        {
            return;
        }

        m_Products = ProductIndexLoader.Instance.productDlcs.FindAll(p =>
                                                                     p.ProductInfo.ProductType ==
                                                                     m_ProductType &&
                                                                     ProductIndexLoader.Instance.IsPurchased(
                                                                         p));

        for (int i = 0; i < m_Products.Count; ++i)
        {
            if (m_Products[i].dlcPackage == null)
            {
                continue;
            }

            // Subscribing before Load means an asset delivered during Load still reaches the
            // handler.
            m_Products[i].dlcPackage.AssetLoaded += OnAssetLoaded;
            m_Products[i].Load();
        }
    }

    void OnDestroy()
    {
        // Start leaves the list null when the product index is missing.
        if (m_Products == null)
        {
            return;
        }

        for (int i = 0; i < m_Products.Count; ++i)
        {
            if (m_Products[i].dlcPackage == null)
            {
                continue;
            }

            m_Products[i].dlcPackage.AssetLoaded -= OnAssetLoaded;
        }
    }

    void OnAssetLoaded(GameObject parent, Object asset, string url, bool failed)
    {
        // Null or destroyed assets, and assets that are not GameObjects, are ignored.
        if (!asset)
        {
            return;
        }
        GameObject obj = asset as GameObject;
        if (!obj)
        {
            return;
        }
        
        obj.transform.parent = transform;
        obj.SetActive(true);
    }
}
