/*
 * Runs one box that holds one or more bags. A tap on the cover toggles an Animator bool to open or
 * close it. On a box with several bags, the first tap on a bag pulls out the lowest unfinished
 * chapter, and a later tap starts assembly through Game.Instance. Choosing a current bag moves
 * parts between the model's work group and each bag's work group store. The coroutines wait on the
 * Animator's progress floats before they change state. Init(bagsRoot) builds the bag list, which
 * Activate and the touch handlers then read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Box : MonoBehaviour
{
    private const float dbg_DofDistBag = 5.0f;
    /// <summary>
    /// Depth-of-field focus distance that Activate passes to the game camera.
    /// </summary>
    private const float dbg_DofDistBox = 7.0f;

    /// <summary>
    /// Pairs a case transform with its cover renderer. InitBags matches a case to a bag when the
    /// case root's name equals the bag's name.
    /// </summary>
    [Serializable]
    public class BagCase
    {
        public Transform	m_CaseRoot = null;
        public Renderer   	m_Cover = null;
    }

    public GameObject           m_Cover = null;
    public Transform            m_CameraDefault = null;
    public Transform            m_CameraTarget = null;
    public Transform            m_AnimationRoot = null;

    public BagCase[]            m_BagCases = null;

    /// <summary>
    /// Built by InitBags in the order GetComponentsInChildren returns. m_CurrentBagIndex is a
    /// position in this list, not a chapter index.
    /// </summary>
    private List<Bag>           m_Bags = null;

    /// <summary>
    /// Captured in Awake. AnimateBox slides relative to this point and restores the renderer to it
    /// afterwards.
    /// </summary>
    private Vector3             m_OriginalPosition; // position for easing

    private Model               m_Model = null;

    private bool                m_AnimateInProgress;

    private const int           invalidIndex = -1;
    /// <summary>
    /// -1 means no bag is selected. The lookup helpers also return it when nothing is found.
    /// </summary>
    private int                 m_CurrentBagIndex = invalidIndex;

    /// <summary>
    /// Assigned only in InitAnimator, which Activate calls. The progress properties below read it.
    /// </summary>
    private Animator            m_Animator;
    private const string        paramOpenBox = "OpenBox";
    private const string        paramBoxProgress = "BoxProgress_Open";
    /// <summary>
    /// The bag name is appended to these prefixes, giving "OpenBag_" + name and "BagProgress_" +
    /// name for each bag.
    /// </summary>
    private const string        paramOpenBag = "OpenBag_";
    private const string        paramBagProgress = "BagProgress_";
    
    private Vector3             m_TouchPos = Vector3.zero;

    private Material            m_CoverMaterial;

    public bool isBagOut { get; private set; }

    /// <summary>
    /// True only while the current bag's open progress lies strictly between 0.01 and 0.99. Values
    /// near 0 (closed) or 1 (open) count as settled.
    /// </summary>
    private bool bagAnimInProgress
    {
        get
        {
            float progress = GetCurrentBagOpenProgress();
            return (progress > 0.01f && progress < 0.99f);
        }
    }
    
    /// <summary>
    /// Same test as bagAnimInProgress, applied to the cover's progress float.
    /// </summary>
    private bool coverAnimInProgress
    {
        get
        {
            float progress = m_Animator.GetFloat(paramBoxProgress);
            return (progress > 0.01f && progress < 0.99f);
        }
    }

    /// <summary>
    /// Set by PullBag and cleared once UpdateCurrentBag finishes. While set, TouchHitTest ignores
    /// touches.
    /// </summary>
    private bool pullInProgress { get; set; }

    private GameObject contentRoot
    {
        get
        {
            return model.boxContentRoot;
        }
    }

    public Model model
    {
        get
        {
            return m_Model;
        }

        set
        {
            m_Model = value;

            // The cover material exists only after Awake, so the box art is applied here only if
            // Awake has already run.
            if (m_CoverMaterial != null)
            {
                m_CoverMaterial.SetTexture("_LightMap", model.AssetBundleInfo.BoxArt);
            }
        }
    }

    public Vector3 position
    {
        get
        {
            return gameObject.transform.position;
        }
    }

    public Renderer renderer { get; private set; }

    public Bounds bounds
    {
        get
        {
            return renderer.bounds;
        }
    }

    public Transform cameraDefault
    {
        get
        {
            return m_CameraDefault;
        }
    }

    public Bag currentBag
    {
        get
        {
            // Null when no bag is selected.
            return (m_CurrentBagIndex != invalidIndex) ? m_Bags[m_CurrentBagIndex] : null;
        }
    }

    public int currentBagIndex
    {
        get
        {
            return m_CurrentBagIndex;
        }
    }

    public List<Bag> bags
    {
        get
        {
            return m_Bags;
        }
    }

    public bool isSingleBag
    {
        get
        {
            // False when the bag list has not been built.
            return ((m_Bags != null) && (m_Bags.Count == 1));
        }
    }

    public bool isShown
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public bool isAnimating
    {
        get
        {
            return m_AnimateInProgress;
        }
    }

    public bool isAnimSlideOut { get; private set; }

    public bool isCoverOpened { get; private set; }

    public bool allBagsAssembled
    {
        get
        {
            // An empty bag list yields true.
            for (int i = 0; i < bags.Count; ++i)
            {
                if (!bags[i].assembled)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public int completedBagChapterIndex
    {
        get
        {
            // Returns -1 unless the model is completed or every bag is assembled.
            if (!model.completed && !allBagsAssembled)
            {
                return invalidIndex;
            }

            // let's try to find a bag that was actually preassembled
            int index = bags.FindIndex(b => { return b.parts.Count > 0; });           // parts in the actual work group (!not the work group store!)
            if (index >= 0)
            {
                return bags[index].chapterIndex;
            }

            // no preassembled bag found ...
            // ... let's find any bag
            int chapterIndex = invalidIndex;
            // Fallback: the highest chapterIndex among bags whose store holds parts. For example,
            // with chapters 0, 1 and 2 where only 0 and 2 have stored parts, the result is 2. It
            // stays -1 if no store has parts.
            for (int i = 0; i < bags.Count; ++i)
            {
                if ((bags[i].workGroupStore.parts.Count > 0) && (bags[i].chapterIndex > chapterIndex))
                {
                    chapterIndex = bags[i].chapterIndex;
                }
            }

            return chapterIndex;
        }
    }

    /// <summary>
    /// Gives this box its own copy of the cover material so the box art texture can be set without
    /// changing the shared asset. It prefers the material named "Cover" and falls back to the first
    /// material. The model must already be assigned, because the texture comes from
    /// model.AssetBundleInfo.
    /// </summary>
    void Awake()
    {
        renderer = GetComponentInChildren<Renderer>();
        m_OriginalPosition = renderer.transform.position;

        Material coverMat = null;
        int materialIndex = 0;
        for(int i = 0; i < m_Cover.renderer.sharedMaterials.Length; ++i )
        {
            if (m_Cover.renderer.sharedMaterials[i].name == "Cover")
            {
                coverMat = m_Cover.renderer.sharedMaterials[i];
                materialIndex = i;
                break;
            }
        }

        if (coverMat == null)
        {
            coverMat = m_Cover.renderer.sharedMaterial;
            materialIndex = 0;
        }

        if (coverMat != null)
        {
            m_CoverMaterial = TelrotroUtils.InstantiateMaterial(coverMat);
            // sharedMaterials returns a copy of the array, so the edited array has to be assigned
            // back for the swap to take effect.
            Material[] mats = m_Cover.renderer.sharedMaterials;
            mats[materialIndex] = m_CoverMaterial;
            m_Cover.renderer.sharedMaterials = mats;

            if (m_CoverMaterial != null)
            {
                m_CoverMaterial.SetTexture("_LightMap", model.AssetBundleInfo.BoxArt);
            }
        }
    }

    void Start()
	{
	}

    void OnDestroy()
    {
        // The instantiated cover material belongs to this box, so the box destroys it here.
        GameObject.Destroy(m_CoverMaterial);
        m_CoverMaterial = null;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// The object is enabled first because InitAnimator starts a coroutine, and Unity only runs
    /// coroutines on an active GameObject.
    /// </summary>
    public void Activate()
    {
        SetActive(true);
        InitAnimator();

        GameCamera.Instance.SetDofFocusDistance(dbg_DofDistBox, 10.0f);
        Show(true);
    }

    public void Deactivate()
    {
        Show(false);
        SetActive(false);
    }

    /// <summary>
    /// Builds the bag list, resets the bag-out flag, then initializes each bag.
    /// </summary>
    public void Init(Transform bagsRoot)
    {
        InitBags(bagsRoot);
        
        isBagOut = false;

        for(int i = 0; i < bags.Count; ++i)
        {
            bags[i].Init();
        }
    }

    public void Deinit()
    {
        for(int i = 0; i < bags.Count; ++i)
        {
            bags[i].Deinit();
        }
    }
        
    public void CreateWorkGroups()
    {
        for(int i = 0; i < bags.Count; ++i)
        {
            bags[i].CreateWorkGroup();
        }
    }

    public void DestroyWorkGroups()
    {
        // Clearing first moves the live work group back into the current bag's store before any
        // groups are destroyed.
        ClearCurrentBag();

        for(int i = 0; i < bags.Count; ++i)
        {
            bags[i].DestroyWorkGroup();
        }
    }

    /// <summary>
    /// An unknown name maps to -1, which clears the current bag.
    /// </summary>
    public void SetCurrentBag(string bagName)
    {
        Bag bag = bags.Find(b => { return (b.name == bagName); });

        // using chapterIndex because it is a unique id
        SetCurrentBag((bag != null) ? bag.chapterIndex : invalidIndex);
    }

    /// <summary>
    /// Does nothing if the target is already current. Otherwise it hides the model's work group and
    /// moves it into the outgoing bag's store. Then it loads the incoming bag's store into the work
    /// group and empties that store. The current bag's parts therefore sit in the model's work
    /// group, while other bags keep theirs in their stores.
    /// </summary>
    public void SetCurrentBag(int chapterIndex)
    {
        int index = FindBagByChapter(chapterIndex);

        if (m_CurrentBagIndex == index)
        {
            return;
        }

        // commit old work

        if (model.WorkGroup != null)
        {
            model.WorkGroup.Show(E_ShowStyle.Hide, true);
        }
        
        if (currentBag != null)
        {
            currentBag.workGroupStore.AddGroup(model.WorkGroup);
            model.CleanWorkGroup();
        }
        
        m_CurrentBagIndex = index;

        if (currentBag != null && currentBag.workGroupStore != null)
        {
            model.AddToWorkGroup(currentBag.workGroupStore, E_ChangeWG_Reason.SetCurrentBag);
            currentBag.workGroupStore.RemoveAllParts();
        }
    }

    public void ClearCurrentBag()
    {
        SetCurrentBag(invalidIndex);
    }

    private int FindBagByChapter(int chapterIndex)
    {
        // Chapter indices are checked against the bag count before searching. With three bags,
        // chapter 3 gives -1 without a search. The result is a list position, which can differ
        // from the chapter index.
        return ((chapterIndex >= 0) && (chapterIndex < bags.Count)) ? bags.FindIndex(b => { return b.chapterIndex == chapterIndex; }) : invalidIndex;
    }

    /// <summary>
    /// Returns without creating the list when no cases are configured. Inactive bags are included,
    /// and bags without a matching case are skipped.
    /// </summary>
    private void InitBags(Transform bagsRoot)
    {
        if (m_BagCases == null || m_BagCases.Length == 0)
        {
            return;
        }

        Bag[] tmp = bagsRoot.GetComponentsInChildren<Bag>(true);
        m_Bags = new List<Bag>();
        m_Bags.Capacity = tmp.Length;

        for (int i = 0; i < tmp.Length; i++)
        {
            // Find corresponding case
            var bagCase = m_BagCases.FirstOrDefault(bc => bc.m_CaseRoot.name == tmp[i].name);
            if (bagCase == null)
            {
                // shouldn't be able to ever be reached
                continue;
            }

            // Scale bag to match model
            float scale = tmp[i].m_Scale;
            tmp[i].transform.localScale = new Vector3(scale, scale, scale);
            // cache required bag case components
            tmp[i].cover = bagCase.m_Cover;
            tmp[i].caseRoot = bagCase.m_CaseRoot;
            // Stores the case root's offset from its parent, or zero when there is no case root.
            tmp[i].caseOriginalPos = (tmp[i].caseRoot != null) ? tmp[i].caseRoot.transform.position - tmp[i].caseRoot.transform.parent.position : Vector3.zero;
            m_Bags.Add(tmp[i]);
        }

        ClearCurrentBag();
        ShowContent(false);
    }

    private void InitAnimator()
    {
        // Every layer gets full weight before the coroutine restores the saved cover and bag
        // states.
        m_Animator = gameObject.GetComponentInChildren<Animator>();

        for (int i = 0; i < m_Animator.layerCount; ++i)
        {
            m_Animator.SetLayerWeight(i, 1.0f);
        }

        StartCoroutine(_InitAnimator());
    }

    private IEnumerator _InitAnimator()
    {
        // At speed 100 the Animator reaches the restored open or closed poses almost instantly.
        // Speed 1 is restored only after two extra end-of-frame waits let the poses settle.
        m_Animator.speed = 100.0f;

        // The cover reopens only if it was open and the model and bags are not finished.
        OpenCloseCover(isCoverOpened && !model.completed && !model.Box.allBagsAssembled, false);

        yield return new WaitForEndOfFrame();

        if (currentBag != null)
        {
            if (!currentBag.assembled)
            {
                // Re-applies the bag's saved m_OpenBag state, then forces its progress float to
                // exactly 1 or 0.
                yield return PullBag(currentBag.m_OpenBag);

                if (currentBag != null)
                {
                    SetCurrentBagOpenProgress(currentBag.m_OpenBag ? 1 : 0);
                }
            }
            else
            {
                // An assembled bag is pushed back in if it is out, and then it is deselected.
                if (isBagOut)
                {
                    yield return PullBag(false);
                }
                ClearCurrentBag();
            }
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        m_Animator.speed = 1.0f;
    }

    /// <summary>
    /// Sorts by chapterIndex and returns the lowest unassembled chapter, or -1. With chapters 2, 0
    /// and 1 where only 0 is assembled, it returns 1.
    /// </summary>
    private int FindFirstUnfinishedBag()
    {
        List<Bag> list = bags.OrderBy(b => b.chapterIndex).ToList();

        for (int i = 0; i < list.Count; ++i)
        {
            if (!list[i].assembled)
            {
                return list[i].chapterIndex;
            }
        }

        return invalidIndex;
    }

    /// <summary>
    /// Touches are ignored while the box slides or a bag is being pulled. When no bag is out, or
    /// there is a single bag, a cover hit is checked first and always ends the handling. For a
    /// finished model, a cover hit jumps straight into assembly; otherwise it toggles the cover
    /// unless the tutorial is advancing.
    /// </summary>
    public void TouchHitTest(Vector3 screenPos)
    {
        if(isAnimating || pullInProgress)
        {
            return;
        }

        if(!isBagOut || isSingleBag)
        {
            if(CoverTapped(screenPos))
            {
                if (model.completed || model.Box.allBagsAssembled) // Just open completed MB in presentation mode
                {
                    SetCurrentBag(completedBagChapterIndex);
                    Game.Instance.StartBagAssembly(currentBag);
                }
                else
                {
                    if(SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress &&
                       SingletonMonoBehaviourPersistent<Tutorial>.Instance.advancing)
                    {
                        return;
                    }

                    OpenCloseCover(!isCoverOpened, true);
                }

                return;
            }         
        }

        bool startAssembly = false;

        // On a box with several bags, the first hit pulls out the first unfinished bag. A later
        // hit, or any hit once all bags are assembled, starts assembly.
        int index = GetSelectedBag(screenPos);
        if(index >= 0)
        {
            if (!isSingleBag)
            {
                if (!isBagOut && !allBagsAssembled)
                {
                    int chapterIndex = FindFirstUnfinishedBag();
                    if (chapterIndex != invalidIndex)
                    {
                        SetCurrentBag(chapterIndex);
                    }

                    PullBag(true);
                }
                else
                {
                    startAssembly = true;
                }
            }
            else
            {
                startAssembly = true;
            }

            if (startAssembly)
            {
                if (model.completed || model.Box.allBagsAssembled)  // Just open completed MB in presentation mode
                {
                    SetCurrentBag(completedBagChapterIndex);
                }

                Game.Instance.StartBagAssembly(currentBag);
            }
        }
    }

    void Update()
    {
        UpdateContent();
        RememberTouchPoint();
    }

    /// <summary>
    /// Shown parts are refreshed before the renderer and content root become visible together.
    /// </summary>
    private void Show(bool show)
    {
        if (show)
        {
            UpdateShownParts();
        }

        renderer.enabled = show;
        ShowContent(show);
    }

    public void UpdateShownParts()
    {
        for (int i = 0; i < m_Bags.Count; i++)
        {
            m_Bags[i].UpdateShownParts();
        }
    }

    /// <summary>
    /// Returns -1 while the cover is closed or a bag is mid-animation. The test uses axis-aligned
    /// bounds, so it returns the first overlapping bag in list order, not the nearest one.
    /// </summary>
    private int GetSelectedBag(Vector3 screenPos)
    {
        if (!isCoverOpened || bagAnimInProgress)
        {
            return invalidIndex;
        }

        Ray ray = GameCamera.Instance.BoxCamera.ScreenPointToRay(screenPos);

        // test all bags, but only return first found or invalid(-1)
        for (int i = 0; i < m_Bags.Count; ++i )
        {  
            if (m_Bags[i].renderer.bounds.IntersectRay(ray))
            {
                return i;
            }
        }

        return invalidIndex;
    }

    private void RememberTouchPoint()
    {
        // Records where the primary button went down.
        if (Input.GetMouseButtonDown(0))
        {
            m_TouchPos = Input.mousePosition;
        }
    }

    private bool HasTouchMoved()
    {
        if (Vector3.Distance(m_TouchPos, Input.mousePosition) > GameGui.ToDpi(20.0f))
        {
            return true; // POINT HAS MOVED
        }

        return false;
    }

    /// <summary>
    /// Returns false while the cover is animating or while any screen other than "Screen_Box" is on
    /// top. The test is against the cover renderer's bounds.
    /// </summary>
    private bool CoverTapped(Vector3 screenPos)
    {
        if (coverAnimInProgress)
        {
            return false;
        }

        if (IsAnyWindowOpen())
        {
            return false;
        }

        Ray ray = GameCamera.Instance.BoxCamera.ScreenPointToRay(screenPos);

        if (m_Cover.renderer.bounds.IntersectRay(ray))
        {
            return true; // CLICK HIT BOX 
        }

        return false;
    }

    private bool IsAnyWindowOpen()
    {
        GuiView screen = GuiFrontendTelrotro.TopScreen();
        // Returns false when there is no top screen.
        return screen ? (screen.name != "Screen_Box") : false;
    }

    /// <summary>
    /// The flag flips immediately, before the animation runs. The sound plays only when opening and
    /// only if a clip is set. The returned coroutine lets callers yield until the cover settles.
    /// </summary>
    public Coroutine OpenCloseCover(bool open, bool playSound)
    {
        isCoverOpened = open;

        m_Animator.SetBool(paramOpenBox, isCoverOpened);

        if (open && playSound && BoxManager.Instance.BoxOpening != null)
        {
            Player.Instance.PlayUniqueSound(BoxManager.Instance.BoxOpening);
        }

        return StartCoroutine(_OpenCloseCover(open));
    }

    public IEnumerator _OpenCloseCover(bool open)
    {
        if (open && SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress &&
            SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.OpenBox) 
        {
            SingletonMonoBehaviourPersistent<Tutorial>.Instance.Advance(true, false, true);
        }

        // At speed 100 one frame is enough. At normal speed the 0.1s wait lets the progress float
        // leave 0, so the wait loop below does not exit early.
        if (m_Animator.speed >= 100.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(0.1f); // wait for the bag animation to start so it stays in proper state
        }

        if (isSingleBag && open == false)
        {
            ClearCurrentBag();
        }

        // Waits until both the cover and the bag animations sit at rest.
        while (bagAnimInProgress || coverAnimInProgress)
        {
            yield return new WaitForEndOfFrame();
        }

        if (open)
        {
            if (isSingleBag)
            {
                // SetCurrentBag takes a chapter index, and with one bag only chapter 0 passes the
                // range check, so the single bag must carry chapter 0.
                SetCurrentBag(0);
                isBagOut = true;
                currentBag.FadeCover(true);
            }
            else if (currentBag == null)
            {
                int chapterIndex = FindFirstUnfinishedBag();
                if (chapterIndex != invalidIndex)
                {
                    SetCurrentBag(chapterIndex);
                }
            }
        }
        else
        {
            if (isSingleBag)
            {
                isBagOut = false;
            }
        }
    }

    /// <summary>
    /// Returns null when no bag is selected. Pulling out sets isBagOut at once, while pulling in
    /// clears it only after the animation ends. The requested state is stored in m_OpenBag for
    /// _InitAnimator to restore. A single bag has no per-bag animation, so it finishes
    /// synchronously.
    /// </summary>
    private Coroutine PullBag(bool pullOut)
    {
        if (currentBag == null)
        {
            return null;
        }

        if (pullOut)
        {
            isBagOut = true;
        }

        pullInProgress = true;
        currentBag.m_OpenBag = pullOut;

        if (isSingleBag)
        {
            UpdateCurrentBag(pullOut);
            return null;
        }
        
        string paramName = paramOpenBag + currentBag.name;
        m_Animator.SetBool(paramName, pullOut);

        currentBag.FadeCover(pullOut);

        return UpdateCurrentBag(pullOut);
    }

    /// <summary>
    /// With a single bag, the selection is cleared only when pulling in while the bag is not out,
    /// and pullInProgress is released at once.
    /// </summary>
    private Coroutine UpdateCurrentBag(bool pullOut)
    {
        if (isSingleBag)
        {
            if (!isBagOut && !pullOut)
            {
                ClearCurrentBag();
            }
            pullInProgress = false;
            return null;
        }

        return StartCoroutine(_UpdateCurrentBag(pullOut));
    }

    private IEnumerator _UpdateCurrentBag(bool pullOut)
    {
        float timeElapsed = 0.0f;

        // The bag is captured before ClearCurrentBag nulls currentBag, so its fade can still be
        // watched.
        Bag bag = currentBag;

        if (!pullOut)
        {
            ClearCurrentBag();
        }

        // The loop runs at least 0.1s and until the fade finishes. When pulling in, the selection
        // is already cleared, so bagAnimInProgress reads 0 and only the time and fade keep it
        // waiting.
        while (bagAnimInProgress || (timeElapsed < 0.1f /* wait for the anim to start */ || bag.fadeInProgress))
        {
            yield return new WaitForEndOfFrame();
            timeElapsed += Time.deltaTime;
        }

        pullInProgress = false;

        if (!pullOut) 
        {
            isBagOut = false;
        }
    }

    /// <summary>
    /// A single bag follows the cover's progress float. Several bags use the per-bag float. It
    /// returns 0 with no selection.
    /// </summary>
    private float GetCurrentBagOpenProgress()
    {
        if (isSingleBag)
        {
            return m_Animator.GetFloat(paramBoxProgress);
        }
        else
        {
            if (currentBag == null)
            {
                return 0.0f;
            }

            string paramName = paramBagProgress + currentBag.name;
            return m_Animator.GetFloat(paramName);
        }
    }

    private void SetCurrentBagOpenProgress(float progress)
    {
        if (currentBag == null)
        {
            return;
        }

        string paramName = paramBagProgress + currentBag.name;
        m_Animator.SetFloat(paramName, progress);
    }

    public Coroutine AnimateBox(bool slideOut)
    {
        return StartCoroutine(_AnimateBox(slideOut));
    }

    /// <summary>
    /// Slides the box renderer along world forward, off screen or back into view, with SmoothDamp.
    /// After a slide out, it snaps the cover and bag shut at high Animator speed. In both cases the
    /// renderer ends back at m_OriginalPosition.
    /// </summary>
    public IEnumerator _AnimateBox(bool slideOut)
    {
        if (renderer == null)
        {
            yield break;
        }

        m_AnimateInProgress = true;

        isAnimSlideOut = slideOut;

        Transform t = renderer.transform;

        Vector3 pivot = GameCamera.Instance.BoxCamera.WorldToScreenPoint(bounds.center);
        // Setting screen x to 0 moves the pivot to the left screen edge at the box's depth.
        pivot.x = 0.0f;

        Vector3 leftSide = GameCamera.Instance.BoxCamera.ScreenToWorldPoint(pivot);

        float size = bounds.size.magnitude;
        // For example, if the bounds centre is 3 units from the left-edge point and the bounds
        // diagonal is 2, the distance is 3 + 1.8 = 4.8.
        float distance = (bounds.center - leftSide).magnitude + size * 0.9f;

        Vector3 amount = Vector3.forward * distance;

        Vector3 startPos;
        Vector3 targetPos;
        if (slideOut)
        {
            startPos = m_OriginalPosition;
            t.position = startPos;
            targetPos = startPos - amount;
        }
        else
        {
            startPos = m_OriginalPosition - amount;
            t.position = startPos;
            targetPos = m_OriginalPosition;
        }
        
        Vector3 velocity = Vector3.zero;

        Vector3 pos = startPos;

        // A slide out stops at 0.2 units from its target and a slide in at the tighter 0.05.
        float dist_limit = slideOut ? 0.2f : 0.05f;
        while (Vector3.Distance(pos, targetPos) > dist_limit)
        {
            pos = Vector3.SmoothDamp(t.position, targetPos, ref velocity, 0.25f);
            t.position = pos;
            yield return new WaitForEndOfFrame();
        }
        
        if (slideOut) 
        {
            m_Animator.speed = 100.0f;  // close the open parts as fast as possible

            // close cover and bag (if open)
            {
                m_Animator.SetBool(paramOpenBox, false);
                if (m_CurrentBagIndex != invalidIndex)
                {
                    string paramName = paramOpenBag + bags[m_CurrentBagIndex].name;
                    m_Animator.SetBool(paramName, false);

                    // Waits until the bag's progress float reaches exactly 0.
                    while (GetCurrentBagOpenProgress() > 0.0f)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                // flush the current frame
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            m_Animator.speed = 1.0f;
        }

        t.position = m_OriginalPosition;

        m_AnimateInProgress = false;

        // For a single bag, the content shows only after a slide in and hides after a slide out.
        if (isSingleBag)
        {
            ShowContent(!slideOut);
        }
    }

    public void ShowContent(bool show)
    {
        // Snaps the content root to the box before toggling it, so it does not appear at a stale
        // position.
        contentRoot.transform.position = transform.position;
        contentRoot.gameObject.SetActive(show);
    }

    private void UpdateContent()
    {
        if (contentRoot == null)
        {
            return;
        }

        // During a slide, the content follows the animation root; otherwise it follows the box.
        if (isAnimating)
        {
            contentRoot.transform.position = m_AnimationRoot.position;
        }
        else
        {
            contentRoot.transform.position = transform.position;
        }
    }
}
