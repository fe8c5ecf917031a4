using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RegionalizableText;

public class Hub : TelrotroBase
{
    #region delegates
    public delegate void ShowHubDelegate(bool show);
    public delegate void ShowShopDelegate(bool show);
    public delegate void ShowCollectionDelegate(bool show);
    public delegate void ShowSocialClubDelegate(bool show);
    public delegate void ShowPhotoAlbumDelegate(bool show);
    public delegate void StartTutorialDelegate(bool show);
    #endregion
    #region delegate methods
    public ShowHubDelegate ShowHub;
    public ShowShopDelegate ShowShop;
    public ShowCollectionDelegate ShowCollection;
    public ShowSocialClubDelegate ShowSocialClub;
    public ShowPhotoAlbumDelegate ShowPhotoAlbum;
    #endregion

    [UnityEngine.SerializeField]
    private Transform m_CameraTarget;
    [UnityEngine.SerializeField]
    private Transform m_BoxDummy;
    [UnityEngine.SerializeField]
    private MeshRenderer m_BoxMesh;
    [UnityEngine.SerializeField]
    private Transform m_ModelDummy;

    public enum E_Mode
    {
        Init,
        Hub,
        Shop,
        Collection,
        SocialClub,
        PhotoAlbum,
    }

    private E_Mode m_Mode = E_Mode.Init;
    private ModelInfo m_ModelInfo;
    private Material m_BoxMaterial;
    private GuiViewLoadingScreen m_LoadingScreen;
    private bool m_HaveToShowLoadingScreen;
    private BoxArt m_BoxArt;

    private Vector3 m_TouchPos = Vector3.zero;

    public static Hub Instance{ get; private set; }
    static bool m_PluginsInitialized = false;

    public ModelInfo modelInfo { get{ return m_ModelInfo; } }
    public UnityEngine.Transform cameraTarget{ get{ return m_CameraTarget; } }
    public E_Mode mode{ get{ return m_Mode; } }

    public Options Options{ get; private set; }
    public Jukebox Jukebox{ get; private set; }

    void Awake()
    {
        base.Awake();

        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        m_Mode = E_Mode.Init;

        //Refs
        Options = GetComponent<Options>();
        Jukebox = GetComponent<Jukebox>();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        InitPlugins();
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent += new System.Action(AskForReviewWillOpenMarket);
        EtceteraAndroidManager.askForReviewRemindMeLaterEvent += new System.Action(AskForReviewRemindMeLater);
        EtceteraAndroidManager.askForReviewDontAskAgainEvent += new System.Action(AskForReviewDontAskAgain);

        //BoxArt
        BoxArtLoader.Instance.BoxArtLoaded += OnBoxArtLoaded;
        BoxArtLoader.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
        BoxArtLoader.Instance.CacheReleased += OnArtsCacheReleased;
    }

    void InitPlugins()
    {
        if (m_PluginsInitialized)
            return;
        m_PluginsInitialized = true;

        CloudTelrotro.Init();
		#if !UNITY_IPHONE
        GameSettings.Load();
        #endif
        #if UNITY_ANDROID && !UNITY_EDITOR
        CALRIRO.Plugins.PushNotifications.PushNotificationsMgr.RegisterForPushNotifications();
        CALRIRO.Plugins.PushNotifications.PushNotificationsMgr.ClearApplicationIconBadgeNumber();
        CALRIRO.Plugins.PushNotifications.PushNotificationsMgr.ClearNotificationCenter();
        #endif

        PersistentInfo.Instance.timeSinceFirstRun = GameSave.TimeSinceFirstRun;

        Analytics.Init();

        //Rate popup
        EtceteraAndroid.askForReviewSetButtonTitles(TextDatabase.Localize[1039], TextDatabase.Localize[1040], TextDatabase.Localize[1038]);
    }

    void DeinitPlugins()
    {
        EtceteraAndroidManager.askForReviewDontAskAgainEvent -= new System.Action(AskForReviewDontAskAgain);
        EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= new System.Action(AskForReviewRemindMeLater);
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= new System.Action(AskForReviewWillOpenMarket);
    }

    IEnumerator Start()
    {
        ProductIndexLoader.Instance.GetCacheFreeSpace();
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

        if (!(TextDatabase.DataProvider is TextDatabaseTelrotroDataProvider))
        {
            bool loadFromPCC = false;
            TextDatabase.DataProvider = new TextDatabaseTelrotroDataProvider(loadFromPCC);

            TextDatabase.Language = (Options.Instance.SelectedLanguage == GameLanguage.Auto) ? GameLanguageExtension.ToGameLanguage(Application.systemLanguage) : Options.Instance.SelectedLanguage;
        }

        if (PersistentInfo.Instance.loadingProgress <= 0f)
        {
            GuiFader.FadeInNow();
            yield return endOfFrame;

            //Before the 1st load we don't know if we should launch in-game tutorial
            if (!Tutorial.Instance.finished)
                GuiViewLoadingScreen.SetLoadingTarget(GuiViewLoadingScreen.E_LoadingTarget.Tutorial);

            m_LoadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
            m_LoadingScreen.GenerateNewHint();
            yield return endOfFrame;
            yield return GuiFader.FadeOut(0.15f);
            yield return endOfFrame;
        }
        else
        {
            m_HaveToShowLoadingScreen = true;
            yield return endOfFrame;
        }

        yield return ProductIndexLoader.Instance.Download();

        if (OpenTutorialModel())
            yield break;

        yield return UpdateLoadingScreen(0.5f, endOfFrame);

        if (Jukebox.enabled && !Jukebox.isPlaying)
            Jukebox.Play(true);

        Shop.Init();

        yield return UpdateLoadingScreen(0.7f, endOfFrame);

        yield return UpdateLoadingScreen(0.85f, endOfFrame);
        yield return LoadCurrentModel();

        yield return UpdateLoadingScreen(1f, endOfFrame);

        if (m_LoadingScreen)
        {
            yield return endOfFrame;
            m_LoadingScreen = null;
            GuiFrontendTelrotro.HideScreen<GuiViewLoadingScreen>();
            yield return endOfFrame;
        }

        if (!ProductIndexLoader.Instance.isLoaded)
            ProductIndexLoader.Instance.CreateProductIndexLocally();

        GuiViewDownloads view = GuiFrontendTelrotro.GetScreen<GuiViewDownloads>();
        if (view != null)
            view.InitializeAnims();

        if (PersistentInfo.Instance.shouldAskForReview)
        {
            Etcetera.AskForReview(TextDatabase.Localize[1036], TextDatabase.Localize[1037], 0, 1, false);

            PersistentInfo.Instance.shouldAskForReview = false;
        }
    }

    void OnDestroy()
    {
        if (BoxArtLoader.Instance != null)
        {
            if (m_BoxArt != null)
            {
                BoxArtLoader.Instance.DeleteBoxArt(m_BoxArt);
                m_BoxArt = null;
            }

            BoxArtLoader.Instance.BoxArtLoaded -= OnBoxArtLoaded;
            BoxArtLoader.Instance.CacheWillBeReleased -= OnArtsCacheWillBeReleased;
            BoxArtLoader.Instance.CacheReleased -= OnArtsCacheReleased;
        }

        GameSave.Write();
        ReleaseBoxArt();

        if (m_ModelInfo != null)
            m_ModelInfo = null;

        DeinitPlugins();
    }

    WaitForEndOfFrame UpdateLoadingScreen(float value, WaitForEndOfFrame endOfFrame = null)
    {
        if (m_LoadingScreen != null)
            m_LoadingScreen.progressBar.SetValue(value);

        return endOfFrame;
    }

    public bool OpenTutorialModel()
    {
        if (Tutorial.Instance.progress >= Tutorial.E_Progress.Finished)
            return false;

        if (Tutorial.Instance.progress < Tutorial.E_Progress.AfterCarBuilt)
            Tutorial.Instance.Reset();
        else if (Tutorial.Instance.progress >= Tutorial.E_Progress.AfterCarBuilt && Tutorial.Instance.progress < Tutorial.E_Progress.Finished)
            Tutorial.Instance.RestoreTutorial(Tutorial.E_Progress.PaintShop);

        if (PersistentInfo.Instance.tutorialModelInfo == null)
            return false;

        if (Tutorial.Instance.progress < Tutorial.E_Progress.AfterCarBuilt)
            Tutorial.Instance.Advance(true, true, true);
        LoadScene("dlc", PersistentInfo.Instance.tutorialModelInfo, false);
        return true;
    }

    Coroutine LoadCurrentModel()
    {
        if (m_BoxArt != null)
        {
            BoxArtLoader.Instance.DeleteBoxArt(m_BoxArt);
            m_BoxArt = null;
        }

        if (string.IsNullOrEmpty(GameSave.CurrentModel))
            return null;

        if (GameSave.CurrentModel == Tutorial.Instance.startModel)
        {
            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;
            SetBoxArt(m_ModelInfo.BoxArt);
            return null;
        }
        else {
            if (!ProductIndexLoader.Instance.isLoaded)
                return null;
        }

        int index = ProductIndexLoader.Instance.modelInfo.FindIndex(mi => mi.PackageName == GameSave.CurrentModel);
        ModelInfo info = (index >= 0) ? ProductIndexLoader.Instance.modelInfo[index] : null;

        if ((info == null) || !ProductIndexLoader.Instance.IsPurchased(info))
            return null;

        m_ModelInfo = info;
        m_BoxArt = new BoxArt(index, m_ModelInfo.ProductType);
        return null;
    }

    void OnBoxArtLoaded(int index, E_ProductType type)
    {
        if (m_BoxArt != null && index == m_BoxArt.index && type == m_BoxArt.type)
            SetBoxArt(modelInfo.BoxArt);
    }

    void SetBoxArt(Texture2D boxArt)
    {
        if (boxArt && m_BoxMesh)
        {
            m_BoxMaterial = TelrotroUtils.InstantiateMaterial(m_BoxMesh.renderer.sharedMaterial);
            m_BoxMaterial.mainTexture = boxArt;
            m_BoxMesh.renderer.sharedMaterial = m_BoxMaterial;
        }
    }

    void ReleaseBoxArt()
    {
        if (m_BoxMaterial != null)
        {
            m_BoxMaterial.mainTexture = null;
            Destroy(m_BoxMaterial);
            m_BoxMaterial = null;
        }
    }

    public void OpenHub()
    { SetMode(E_Mode.Hub); }

    public void OpenShop()
    { SetMode(E_Mode.Shop); }

    public void OpenCollection()
    { SetMode(E_Mode.Collection); }

    public void OpenPhotoGallery()
    { SetMode(E_Mode.PhotoAlbum); }

    public void LoadScene(string scene, ModelInfo modelInfo, bool fadeIn = true)
    {
        if (HubCamera.Instance)
        {
            HubCamera.Instance.StopAllCoroutines();
            HubCamera.Instance.CancelInvoke();
        }
        if (Player.Instance)
        {
            Player.Instance.StopAllCoroutines();
            Player.Instance.CancelInvoke();
        }

        PersistentInfo.LoadScene(scene, modelInfo, 0.5f, fadeIn);
    }

    public bool OpenWorkbenchWithModel(int modelIndex)
    {
        if (modelIndex < 0 || modelIndex >= ProductIndexLoader.Instance.productDlcs.Count)
            return false;

        return OpenWorkbenchWithModel(ProductIndexLoader.Instance.productDlcs[modelIndex]);
    }

    public bool OpenWorkbenchWithModel(ProductDlc modelDlc)
    {
        if (null == modelDlc)
            return false;

        if (TelrotroUtils.IsTutorialModel(modelDlc.ProductInfo))
        {
            if (OpenTutorialModel())
                return true;
        }

        if (!ProductIndexLoader.Instance.IsPurchased(modelDlc))
            return false;

        if (!modelDlc.dlcPackage.isCached && !TelrotroUtils.IsTutorialModel(modelDlc.ProductInfo) && !TelrotroUtils.IsBuiltInProduct(modelDlc.ProductInfo))
        {
            System.Func<bool> purchaseCallback = delegate {
                if (ProductIndexLoader.Instance.IsPurchased(modelDlc.ProductInfo))
                {
                    if (!modelDlc.dlcPackage.isLoadInProgress)
                        Shop.GetProduct(modelDlc.ProductInfo.ProductId);
                    return true;
                }
                return false;
            };

            GuiFrontendTelrotro.DisplayProductDetailPopup(modelDlc.ProductInfo, purchaseCallback, false);
            return false;
        }

        LoadScene("dlc", modelDlc.ProductInfo as ModelInfo, true);
        return true;
    }

    void SetMode(E_Mode mode)
    {
        if (m_Mode == mode)
            return;

        switch (m_Mode)
        {
            case E_Mode.Hub: SetMode_Hub(false); break;
            case E_Mode.Shop: SetMode_Shop(false); break;
            case E_Mode.Collection: SetMode_Collection(false); break;
            case E_Mode.SocialClub: break;
            case E_Mode.PhotoAlbum: SetMode_PhotoGallery(false); break;
        }

        m_Mode = mode;

        switch (m_Mode)
        {
            case E_Mode.Hub: SetMode_Hub(true); break;
            case E_Mode.Shop: SetMode_Shop(true); break;
            case E_Mode.Collection: SetMode_Collection(true); break;
            case E_Mode.SocialClub: break;
            case E_Mode.PhotoAlbum: SetMode_PhotoGallery(true); break;
        }
    }

    void SetMode_Hub(bool show)
    {
        if (m_ModelDummy != null)
            m_ModelDummy.gameObject.SetActive(show);
        if (m_BoxDummy != null)
            m_BoxDummy.gameObject.SetActive(show);

        if (ShowHub != null)
            ShowHub(show);
    }

    void SetMode_Shop(bool show)
    {
        if (ShowShop != null)
            ShowShop(show);
    }

    void SetMode_Collection(bool show)
    {
        if (ModelCollection.Instance != null)
            ModelCollection.Instance.Show(show);

        if (ShowCollection != null)
            ShowCollection(show);
    }

    void SetMode_PhotoGallery(bool show)
    {
        if (PhotoAlbum.Instance != null)
            PhotoAlbum.Instance.Show(show);

        if (ShowPhotoAlbum != null)
            ShowPhotoAlbum(show);
    }

    void RememberTouchPoint()
    {
        if (Input.GetMouseButtonDown(0))
            m_TouchPos = Input.mousePosition;
    }

    bool HasTouchMoved()
    {
        if (Vector3.Distance(m_TouchPos, Input.mousePosition) > GameGui.ToDpi(5.0f))
            return true;

        return false;
    }

    bool CheckBoxTouch()
    {
        if (!Input.GetMouseButtonUp(0))
            return false;

        if (HasTouchMoved())
            return false;

        Vector3 touchPos = Input.mousePosition;

        Ray ray = HubCamera.Instance.mainCamera.ScreenPointToRay(touchPos);
        RaycastHit hit;

        if (m_BoxMesh.collider.Raycast(ray, out hit, 100.0f))
            return true;

        return false;
    }

    void Update()
    {
        if (m_HaveToShowLoadingScreen)
        {
            m_LoadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
            if (m_LoadingScreen != null)
            {
                m_LoadingScreen.progressBar.SetValue(0.5f);
                m_HaveToShowLoadingScreen = false;
            }
        }

        if (mode == E_Mode.Hub && modelInfo != null && m_BoxMesh != null)
        {
            RememberTouchPoint();

            if (CheckBoxTouch())
            {
                GuiView topScreen = GuiFrontendTelrotro.TopScreen();
                bool isActualHubScreen = topScreen ? (topScreen.name == GuiFrontendTelrotro.viewName_ScreenHub) : false;

                if (isActualHubScreen)
                {
                    int productDlcIndex = ProductIndexLoader.Instance.productDlcs.FindIndex(mdlc => mdlc.ProductInfo.PackageName == GameSave.CurrentModel);
                    OpenWorkbenchWithModel(productDlcIndex);
                }
            }
        }

        Vector4 switches = Vector4.zero;
        switches.x = (QualitySettings.antiAliasing > 0) ? 1 : 0;
        Shader.SetGlobalVector("GlobalSwitches", switches);

        if (m_ModelInfo != null && m_BoxArt != null && m_ModelInfo.BoxArt == null)
            BoxArtLoader.Instance.DownloadBoxArt(m_BoxArt);

        PersistentInfo.Instance.timeSinceFirstRun += Time.deltaTime;
    }

    void OnApplicationQuit()
    {
        Analytics.ReportGameEnded();

        GameSave.TimeSinceFirstRun = PersistentInfo.Instance.timeSinceFirstRun;
    }

    void OnApplicationFocus(bool focus)
    {
        Caching.maximumAvailableDiskSpace =  NativeUtils.GetFreeDiskspace() + Caching.spaceOccupied;
    }

    void OnArtsCacheWillBeReleased()
    {
        if (m_BoxArt != null)
        {
            if (BoxArtLoader.Instance != null)
                BoxArtLoader.Instance.DeleteBoxArt(m_BoxArt);
            m_BoxArt = null;
        }
    }

    void OnArtsCacheReleased()
    {
        if (ProductIndexLoader.Instance == null)
            return;

        if (!ProductIndexLoader.Instance.isLoaded)
            return;

        int index = ProductIndexLoader.Instance.modelInfo.FindIndex(mi => mi.PackageName == GameSave.CurrentModel);
        ModelInfo info = (index >= 0) ? ProductIndexLoader.Instance.modelInfo[index] : null;

        if (info == null)
            return;

        m_ModelInfo = info;
        m_BoxArt = new BoxArt(index, m_ModelInfo.ProductType);
    }

    void AskForReviewWillOpenMarket()
    {
        Analytics.ReportAskForReview(RateResult.OpenMarket);
    }

    void AskForReviewRemindMeLater()
    {
        Analytics.ReportAskForReview(RateResult.RemindLater);
    }

    void AskForReviewDontAskAgain()
    {
        Analytics.ReportAskForReview(RateResult.DontAsk);
    }
}
