/*
 * Holds one shared collection view that starts hidden and is shown or hidden by toggling its game
 * object; a picked model index opens the tutorial model if possible, else the hub's workbench.
 */
using UnityEngine;

public class ModelCollection : MonoBehaviour
{
    public static ModelCollection Instance{ get; private set; }
    public bool isShown{ get; private set; }

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        Show(false);
    }

    void Start() {}

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void Show(bool show)
    {
        isShown = show;
        gameObject.SetActive(show);
    }

    public void DisplayModel(int modelIndex)
    {
        // Once the product index is loaded, modelIndex must lie within productDlcs or this lookup
        // throws.
        if (ProductIndexLoader.Instance.isLoaded && TelrotroUtils.IsTutorialModel(ProductIndexLoader.Instance.productDlcs[modelIndex].ProductInfo))
        {
            if (Hub.Instance.OpenTutorialModel())
                return;
        }

        Hub.Instance.OpenWorkbenchWithModel(modelIndex);
    }
}
