/*
 * Hides the photo album on wake, then shows or hides it by toggling its game object.
 */
using UnityEngine;

public class PhotoAlbum : MonoBehaviour
{
    public static PhotoAlbum Instance{ get; private set; }

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    void Start() {}

    void OnDestroy() {}

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
