/*
 * Runs the photo editor screen as a single instance that keeps the selected photo, border and
 * effect. To render a photo it hands the photo's full texture to the render manager, lets the
 * chosen effect and border queue their materials, and runs the batch into a target texture. The
 * same path draws the border and effect preview icons, which are redrawn only after the selected
 * photo changes. Items without their own render target get one of two shared static textures and
 * materials, used in turn.
 */
using System;
using UnityEngine;

//
// Class: PhotoEditor
//
public class PhotoEditor : MonoBehaviour
{
    public delegate void ShowPhotoEditorDelegate(bool show, int modelNameId, string packageName);

    // delegate showing the photo-editor Ui
    public ShowPhotoEditorDelegate ShowPhotoEditor;

    #region Private variables.
    //

    // Photo Editor instance
    public static PhotoEditor Instance
    {
        get;
        private set;
    }

    // flag if to rerender effects
    private bool m_NeedRerenderEffects = false;

    // flag if to rerender borders
    private bool m_NeedRerenderBorders = false;

    // selected item photo
    private ItemPhoto m_SelectedItemPhoto;

    // current render temporary id
    private static int m_CurrentRenderId = 0;

    // material temporary render
    private static Material[] m_MaterialRender = new Material[2] {null, null};

    // render texture temporary
    private static RenderTexture[] m_TextureRender = new RenderTexture[2] {null, null};

    // photo edit model manager
    private PhotoEditorRenderManager m_PhotoRenderManager;

    //
    #endregion Private variables.

    #region Public properties.
    //

    // flag to know if its shown
    public bool isShown
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    // selected photo border
    public ItemPhotoBorder selectedPhotoBorder
    {
        get;
        set;
    }

    // selected photo effect
    public ItemPhotoEffect selectedPhotoEffect
    {
        get;
        set;
    }

    // currently selected item photo
    public ItemPhoto selectedItemPhoto
    {
        get { return m_SelectedItemPhoto; }
        set
        {
            // Any change of photo marks both icon sets stale, so the next RenderBorderIcons and
            // RenderEffectIcons calls redraw them; assigning the same photo leaves the flags
            // alone.
            if (m_SelectedItemPhoto != value)
            {
                m_NeedRerenderBorders = true;
                m_NeedRerenderEffects = true;
            }

            m_SelectedItemPhoto = value;
        }
    }

    // photo effect manager
    public PhotoEffectManager photoEffectManager
    {
        get;
        private set;
    }

    // photo edit model manager
    public PhotoEditorRenderManager photoRenderManager
    {
        get { return m_PhotoRenderManager; }
    }

    // model name identifier for title
    public int modelNameId
    {
        get;
        set;
    }

    // selected photo border identifier
    public int selectedPhotoBorderId
    {
        // Returns -1 when no border, or no border object, is selected.
        get { return selectedPhotoBorder != null && selectedPhotoBorder.photoBorder != null ? selectedPhotoBorder.photoBorder.id : -1; }
        // An id that no registered border has yields null and so clears the selection.
        set { selectedPhotoBorder = photoEffectManager.FindPhotoBorder(value); }
    }

    // selected photo effect identifier
    public int selectedPhotoEffectId
    {
        get { return selectedPhotoEffect != null && selectedPhotoEffect.photoEffect != null ? selectedPhotoEffect.photoEffect.id : -1; }
        set { selectedPhotoEffect = photoEffectManager.FindPhotoEffect(value); }
    }

    // temporary
    private Material materialRender
    {
        get { return m_MaterialRender[m_CurrentRenderId]; }
        set
        {
            // Assigning null destroys the material in the current slot after detaching its
            // texture; a non-null value simply replaces the slot entry.
            if (value == null)
            {
                if ((m_MaterialRender[m_CurrentRenderId] != null))
                {
                    m_MaterialRender[m_CurrentRenderId].mainTexture = null;
                    Destroy(m_MaterialRender[m_CurrentRenderId]);

                    m_MaterialRender[m_CurrentRenderId] = null;
                }
            }
            else
            {
                m_MaterialRender[m_CurrentRenderId] = value;
            }
        }
    }

    // temporary
    private static RenderTexture textureRender
    {
        get
        {
            // Created lazily at photo size, with no depth buffer and point filtering; the name
            // ends in 1 or 2 after the slot.
            if (m_TextureRender[m_CurrentRenderId] == null)
            {
                m_TextureRender[m_CurrentRenderId] = new RenderTexture(ItemPhoto.photoSizeX,
                                                                       ItemPhoto.photoSizeY,
                                                                       0,
                                                                       RenderTextureFormat.ARGB32);

                m_TextureRender[m_CurrentRenderId].name = "ItemPhoto-static" + (m_CurrentRenderId + 1);
                m_TextureRender[m_CurrentRenderId].filterMode = FilterMode.Point;
            }

            return m_TextureRender[m_CurrentRenderId];
        }
        set
        {
            // Only null is handled: it destroys the slot's texture so the next read creates a new
            // one; any other value is ignored.
            if (value == null)
            {
                Destroy(m_TextureRender[m_CurrentRenderId]);

                m_TextureRender[m_CurrentRenderId] = null;
            }
        }
    }

    //
    #endregion Public properties.

    #region MonoBehaviour methods.
    //

    void Awake()
    {
        // A second editor destroys its own GameObject and leaves the existing instance in place;
        // Unity's bool conversion also treats a destroyed instance as absent.
        if ((bool)Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        selectedPhotoBorder = null;
        selectedPhotoEffect = null;

        photoEffectManager = new PhotoEffectManager();

        m_PhotoRenderManager = gameObject.GetComponent<PhotoEditorRenderManager>();
    }

    void Start()
    {
        // Effects and borders that woke before the editor are registered now.
        foreach (PhotoEffectBase effect in FindObjectsOfType<PhotoEffectBase>()) photoEffectManager.RegisterPhotoEffect(effect);
        foreach (PhotoBorderBase border in FindObjectsOfType<PhotoBorderBase>()) photoEffectManager.RegisterPhotoBorder(border);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake must not clear the live instance.
        if (Instance != this)
        {
            return;
        }

        Instance = null;

        selectedPhotoEffect = null;
        photoEffectManager = null;
        selectedPhotoBorder = null;
    }

    //
    #endregion MonoBehaviour methods.

    #region Public methods.
    //

    public void RenderPhoto(bool renderLogo = true,
                            ItemPhoto sourceItemPhoto = null,
                            ItemPhotoEffect photoEffect = null,
                            ItemPhotoBorder photoBorder = null,
                            Texture targetTexture = null)
    {
        // With no photo given, the selected one is used; if there is neither, or the photo has no
        // render target, nothing is drawn.
        if (sourceItemPhoto == null)
        {
            sourceItemPhoto = selectedItemPhoto;

            if (sourceItemPhoto == null)
            {
                return;
            }
        }

        if (sourceItemPhoto.textureRender == null)
        {
            return;
        }

        // A missing effect or border is looked up from the ids stored on the photo, so a border
        // icon still shows the photo's current effect and an effect icon its current border.
        if (photoEffect == null)
        {
            photoEffect = photoEffectManager.FindPhotoEffect(sourceItemPhoto.effectId);
        }

        if (photoBorder == null)
        {
            photoBorder = photoEffectManager.FindPhotoBorder(sourceItemPhoto.borderId);
        }

        if (targetTexture == null)
        {
            targetTexture = sourceItemPhoto.textureRender;
        }

        // Input and output must be set before the effect and border queue their materials, and the
        // batch runs last.
        photoRenderManager.SetInputTexture(sourceItemPhoto.textureFull);
        photoRenderManager.SetOutputTexture(targetTexture);

        if (photoEffect != null)
        {
            // renderLogo false marks an icon render; it is passed on as thumbnail, so the photo's
            // stored choice stays unchanged.
            photoEffect.photoEffect.ProcessEffect(sourceItemPhoto, !renderLogo);
        }

        if (photoBorder != null)
        {
            photoBorder.photoBorder.ProcessBorder(sourceItemPhoto, !renderLogo);
        }
        else
        {
            // When no border matches, the photo's desired border is reset to 0, even during icon
            // renders.
            sourceItemPhoto.SetDesiredBorder(0);
        }

        photoRenderManager.ExecuteRenderBatch(renderLogo);
    }

    public void Show(bool show, GuiFrontend frontend, int mNameId, string packageName)
    {
        gameObject.SetActive(show);

        if (show)
        {
            modelNameId = mNameId;
            Instance.photoRenderManager.modelNameTextureName = packageName;
            selectedPhotoBorder = null;
            selectedPhotoEffect = null;
            selectedItemPhoto = null;
        }
        else
        {
            // On hide, only the effect selection is cleared; the border and photo selections stay.
            selectedPhotoEffect = null;
            if ((PhotoStudio.Instance != null))
            {
                PhotoStudio.Instance.UpdatePhotosCountByModel();
            }
        }

        if (ShowPhotoEditor != null)
        {
            ShowPhotoEditor(show, modelNameId, packageName);
        }
    }

    public void SelectPhotoBorder(int index)
    {
        // index is a position in the id-sorted border list, not a border id; the photo is then
        // rendered with its logo.
        selectedPhotoBorder = photoEffectManager.photoBorders[index];
        RenderPhoto(true, selectedItemPhoto, selectedPhotoEffect, selectedPhotoBorder);
    }

    public void RenderBorderIcons()
    {
        if (m_NeedRerenderBorders)
        {
            // Each border renders the selected photo into its own icon texture; the flag is
            // cleared even when no photo is selected, so the icons wait for the next photo change.
            for (int i = 0, imax = photoEffectManager.photoBorders.Count; i < imax; i++)
            {
                if (selectedItemPhoto != null)
                {
                    RenderPhoto(false,
                                selectedItemPhoto,
                                null,
                                photoEffectManager.photoBorders[i],
                                photoEffectManager.photoBorders[i].photoBorder.textureRender);
                }
            }

            m_NeedRerenderBorders = false;
        }
    }

    public void SelectPhotoEffect(int index)
    {
        selectedPhotoEffect = photoEffectManager.photoEffects[index];
        RenderPhoto(true, null, selectedPhotoEffect, selectedPhotoBorder);
    }

    public void RenderEffectIcons()
    {
        if (m_NeedRerenderEffects)
        {
            for (int i = 0, imax = photoEffectManager.photoEffects.Count; i < imax; i++)
            {
                if (selectedItemPhoto != null)
                {
                    RenderPhoto(false,
                                selectedItemPhoto,
                                photoEffectManager.photoEffects[i],
                                null,
                                photoEffectManager.photoEffects[i].photoEffect.textureRender);
                }
            }

            m_NeedRerenderEffects = false;
        }
    }

    public void LoadFullTextureOnItem(ItemPhoto item)
    {
        // The full material is built once: it is copied from the thumbnail material when there is
        // one, otherwise made from a shader found by name, and then given the full texture.
        if (null == item.materialFull)
        {
            if (item.materialThumbnail != null)
            {
                item.materialFull = new Material(item.materialThumbnail);
            }
            else
            {
                item.materialFull = new Material(Shader.Find("TALNOVIO/Particles/Alpha Blended"));
            }

            item.materialFull.mainTexture = item.textureFull;
        }
    }

    public void UpdateFilterAndBorderOnItem(ItemPhoto item)
    {
        // A non-selected item that still shares the selected photo's render texture drops it, so
        // SetUsableRenderTexture gives it the slot at the current index.
        if (item != selectedItemPhoto && item.textureRender == selectedItemPhoto.textureRender)
        {
            item.textureRender = null;
        }

        LoadFullTextureOnItem(item);

        SetUsableRenderTexture(item);

        ItemPhotoBorder border = photoEffectManager.FindPhotoBorder(item.borderId);

        // Without a valid stored border, the first registered one, which has the lowest id, is
        // chosen and recorded on the item; effects below follow the same rule.
        if (border == null
            && (0 < photoEffectManager.photoBorders.Count))
        {
            border = photoEffectManager.photoBorders[0];

            item.SetDesiredBorder(border.photoBorder.id);
        }

        ItemPhotoEffect effect = photoEffectManager.FindPhotoEffect(item.effectId);

        if (effect == null
            && (0 < photoEffectManager.photoEffects.Count))
        {
            effect = photoEffectManager.photoEffects[0];

            item.SetDesiredEffect(effect.photoEffect.id);
        }

        // Rendering happens only when some effect exists, even if a border was found.
        if (effect != null)
        {
            Instance.RenderPhoto(true, item, effect, border, item.textureRender);
        }
    }

    //
    #endregion Public methods.

    #region Private methods.
    //

    private void SetUsableRenderTexture(ItemPhoto item)
    {
        // An item that lacks a render material or texture gets both from the current slot, and the
        // index then flips. Example: starting at 0, item A gets slot 0 and the index becomes 1;
        // item B gets slot 1; a third item C gets slot 0 again and shares A's texture.
        if (item.materialRender == null
            || item.textureRender == null)
        {
            // The slot's material is made once from this item's full material and is reused by
            // later items given this slot.
            if (materialRender == null)
            {
                materialRender = new Material(item.materialFull);
            }

            materialRender.mainTexture = textureRender;

            item.materialRender = materialRender;
            item.textureRender = textureRender;

            m_CurrentRenderId = (m_CurrentRenderId + 1) % 2;
        }
    }

    //
    #endregion Private methods.
}
