using UnityEngine;
using System.Collections;

public class Book : MonoBehaviour
{
    /// <summary>
    /// Tilt of the book around its Z axis in degrees; InitBook applies it to the transform, the
    /// resize and close button offsets are rotated by it, and actualSlipRotation hands it out.
    /// </summary>
    private static float BOOK_ROTATION_Z = 2.3f;
    /// <summary>
    /// Sentinel for m_LeftPageIndexToNextChapter meaning no left page is awaited; FinishPageFlip
    /// refreshes required parts only when the field differs from it and matches the current left
    /// page.
    /// </summary>
    private static int INVALID_CHECK_LEFT_PAGE_INDEX = 10000;
    /// <summary>
    /// Half of the spread whose corner is dragged; ProcessInput sets it from the sign of the touch
    /// x, the book centre being the origin.
    /// </summary>
    private enum E_PageSide
    {
        E_PS_Left,
        E_PS_Right
    };

    /// <summary>
    /// Which horizontal edge the dragged corner lies on; set from the sign of the touch y and
    /// swapped by SwitchPageVerticalConstraints when the fold crosses the middle.
    /// </summary>
    private enum E_PageHeight
    {
        E_PH_Top,
        E_PH_Bottom
    };

    /// <summary>
    /// Scale presets cycled by taps on MovePlace in the order Small, Scale1, Big, then back to
    /// Small; SetBookScale turns each into a corner target.
    /// </summary>
    private enum E_BookScale
    {
        Small,
        Scale1,
        Big
    };

    /// <summary>
    /// When true, InitBook negates m11 of the cached projection matrix, which mirrors the book
    /// vertically in every MVP built by ComputeMVPs.
    /// </summary>
    public bool m_InvertBook = false;

    /// <summary>
    /// Paper clips: start plays when a drag begins, loop follows once start has ended while the
    /// finger is still down, end plays on release, and done plays when a page is assembled while
    /// shaking is enabled.
    /// </summary>
    public AudioClip m_SoundPaperStart = null;
    public AudioClip m_SoundPaperLoop = null;
    public AudioClip m_SoundPaperEnd = null;
    public AudioClip m_SoundPageDone = null;

    /// <summary>
    /// Width-to-height ratio; ComputeBounds fits the height first and derives the width as height
    /// times this value.
    /// </summary>
    public float m_BookWidthRatio = 1.6f;

    /// <summary>
    /// Pulls the book's top-right corner in from the screen corner, in hundredths of the screen
    /// diagonal on the book plane; for example (2, 1) moves it 2% of the diagonal left and 1% down.
    /// </summary>
    public Vector2 m_UpperLeftCornerShift = Vector2.zero;

    public Material[] m_BasicMaterials = null;
    public Texture[] m_PageTextures = null;
    public Texture[] m_PaperTextures = null;
    /// <summary>
    /// InitBook overwrites this with 2, so at that value SwitchShaderBehaviour enables
    /// USE_PS_SHADOWS; above 3 it would enable USE_N_SHADOWS instead.
    /// </summary>
    public float m_PageTessellationFactor = 16.0f;
    /// <summary>
    /// Rate at which smoothed positions close their gap, per second; ProcessInput uses it directly
    /// and ProcessBookTranformation at 0.6 times, both capped at 1/deltaTime so one frame cannot
    /// step past the target.
    /// </summary>
    public float m_PageSpeedFactor = 12.0f;
    /// <summary>
    /// Lower clamp for m_ActualScale and the divisor of the margin formula in
    /// ProcessBookTranformation, so it must stay above zero.
    /// </summary>
    public float m_BookMinimalScale = 0.2f;

    /// <summary>
    /// Passed to every page's InitPage as the shadow gradient length factor.
    /// </summary>
    public float m_ShadowGradientLenghtFactor = 0.3f;

    /// <summary>
    /// Resting page tint alpha is 1 minus this value; with 0.8 the pages start at 0.2 and the right
    /// page at 0.3 (1.5 times).
    /// </summary>
    public float m_ShadowIntensity = 0.8f;

    /// <summary>
    /// Upper bound of the combined shadow during a flip; the active page adds at most this minus
    /// m_ShadowIntensity, 0.1 with the defaults.
    /// </summary>
    public float m_ShadowIntensityMax = 0.9f;

    /// <summary>
    /// Depth gap between stacked page layers; InitBook copies its negation into m_ZBufferFix.z.
    /// </summary>
    public float m_ZBufferDistance = 0.00023f;

    /// <summary>
    /// Enables tap-place debug rendering, the finger-correction debug line and the scene gizmos.
    /// </summary>
    public bool m_CanRenderDebugDraw = true;
    
    /// <summary>
    /// Delay in seconds before a finished page gets the second paper texture, passed to
    /// WaitForPaperTexture.
    /// </summary>
    [HideInInspector]
    public float m_WaitTimeToPlacePTexture = 0.0f;

    /// <summary>
    /// Counts down to zero in Update and is set back to m_WaitTimeToPlacePTexture whenever a paper
    /// swap is scheduled.
    /// </summary>
    [HideInInspector]
    public float m_WaitTimerToPlacePTexture = 0.0f;

    AssemblyManualContent m_ManualContent = null;

    /// <summary>
    /// Manual shown by the book; setting a non-null value selects chapter 0 through
    /// manualChapterIndex, which loads that chapter's pages, while null drops the current chapter.
    /// </summary>
    public AssemblyManualContent ManualContent
    {
        get { return(m_ManualContent); }
    private set {
            m_ManualContent = value;

            if (null == m_ManualContent)
            {
                ManualChapter = null;
            }
            else
            {
                manualChapterIndex = 0;
            }
        }
    }

    ManualChapter ManualChapter;
    int m_ManualChapterIndex;
    /// <summary>
    /// Setting the index loads that chapter: its saved left page index is restored and its pages
    /// and papers go to SetContentsOfBook; when content exists but the index is past the last
    /// chapter, the book gets empty lists instead. Only the upper bound is tested here;
    /// SetManualChapter checks the lower one before calling.
    /// </summary>
    public int manualChapterIndex {
        get { return(m_ManualChapterIndex); }
        set { 
            m_ManualChapterIndex = value;
            
            if (null == ManualContent)
            {
                ManualChapter = null;
            }
            else if (0 < ManualContent.Chapters.Count &&
                     m_ManualChapterIndex < ManualContent.Chapters.Count)
            {
                ManualChapter = ManualContent.Chapters[m_ManualChapterIndex];

                // Restored before SetContentsOfBook, because that ends in FinishPageFlip, which
                // picks the visible textures and tap places from m_LeftPageIndex.
                m_LeftPageIndex = ManualChapter.leftPageIndex;

                SetContentsOfBook(ManualChapter.Pages, ManualChapter.Papers);
            }
            else
            {
                // Empty lists give a single null page texture and null papers, so FinishPageFlip
                // takes its fewer-than-three-textures branch and shows a closed, blank right page.
                SetContentsOfBook(new System.Collections.Generic.List<ManualPage>(),
                                      new System.Collections.Generic.List<ManualPaper>());
            }
        }
    }

    /// <summary>
    /// Raised at the end of each FinishPageFlip with the resulting left page index, -1 for a closed
    /// book.
    /// </summary>
    public delegate void PageWasTurnedDelegate(int leftPageIndex);

    public PageWasTurnedDelegate PageWasTurned;

    /// <summary>
    /// Raised by RefreshRequiredParts with m_PageRequiredParts and m_PageRequiredMultiParts
    /// themselves; those lists are cleared and refilled in place later, so handlers that keep them
    /// see later contents.
    /// </summary>
    public delegate void RequiredPartsDelegate(System.Collections.Generic.List<Part> parts, 
                                               System.Collections.Generic.List<MultiPart> multiParts);

    public RequiredPartsDelegate RequiredParts;
    
    /// <summary>
    /// Raised by FinishNextPage; the flag tells whether the finished page is the current left page,
    /// the index is the chapter's finished page.
    /// </summary>
    public delegate void PageItemsAssembledDelegate(bool leftPage, int finishedIndex);

    public PageItemsAssembledDelegate PageItemsAssembled;

    /// <summary>
    /// Raised with a fixed hint index, a force flag and a priority, from PageFlipping when a
    /// forward turn is blocked and from the two hint coroutines.
    /// </summary>
    public delegate void HintNotifyDelegate(int index, bool force, int priority);

    public HintNotifyDelegate HintNotify;

    /// <summary>
    /// Book-plane position of the bounds' left-bottom corner plus the book translation divided by
    /// the current scale. When the camera's field of view has moved more than 0.1 degree from the
    /// value captured in InitBook, the result is scaled by tan(current/2) / tan(fixed/2); going
    /// from 40 to 60 degrees that is 0.577 / 0.364, about 1.59.
    /// </summary>
    public Vector3 leftDownCorner
    {
        get
        {
            Vector3 retVal = (m_LBCornerPosition + m_TransformBook / m_ActualScale);

            if (Mathf.Abs(m_FixedFov - m_Camera.fieldOfView) > 0.1f)
            {
                retVal *=
                    Mathf.Tan(Mathf.Deg2Rad * m_Camera.fieldOfView * 0.5f) / 
                    Mathf.Tan(Mathf.Deg2Rad * m_FixedFov * 0.5f);
            }

            return retVal;
        }
    }

    /// <summary>
    /// Same computation as leftDownCorner for the right-top corner of the bounds.
    /// </summary>
    public Vector3 rightUpCorner
    {
        get
        {
            Vector3 retVal = (m_RTCornerPosition + m_TransformBook / m_ActualScale);

            if (Mathf.Abs(m_FixedFov - m_Camera.fieldOfView) > 0.1f)
            {
                retVal *=
                    Mathf.Tan(Mathf.Deg2Rad * m_Camera.fieldOfView * 0.5f) / 
                    Mathf.Tan(Mathf.Deg2Rad * m_FixedFov * 0.5f);
            }

            return retVal; 
        }
    }

    /// <summary>
    /// Like leftDownCorner, but a closed book (index -1) shows only its right half, so the
    /// centre-bottom corner m_BookCorners[2] is used as its left-bottom point.
    /// </summary>
    public Vector3 leftDownBook
    {
        get
        {
            Vector3 retVal = ((m_LeftPageIndex == -1)
                ? m_BookCorners[2]
                : (m_LBCornerPosition)) + m_TransformBook / m_ActualScale;

            if (Mathf.Abs(m_FixedFov - m_Camera.fieldOfView) > 0.1f)
            {
                retVal *=
                    Mathf.Tan(Mathf.Deg2Rad * m_Camera.fieldOfView * 0.5f) / 
                    Mathf.Tan(Mathf.Deg2Rad * m_FixedFov * 0.5f);
            }

            return retVal;
        }
    }

    /// <summary>
    /// Returns the live list, which ClearRequiredPartsAndMultiParts empties and
    /// RefreshRequiredParts refills in place.
    /// </summary>
    public System.Collections.Generic.List<Part> pageRequiredParts
    {
        get { return(m_PageRequiredParts); }
    }

    public System.Collections.Generic.List<MultiPart> pageRequiredMultiParts
    {
        get { return(m_PageRequiredMultiParts); }
    }

    public float actualSlipRotation
    {
        get { return(BOOK_ROTATION_Z); }
    }
    
    /// <summary>
    /// Index in m_PageTextures of the page on the left half. -1 means closed: only the right half
    /// shows, with texture 0. Open spreads put the left page at this index and the right page at
    /// index + 1, and turns step by two from -1, giving 1, 3, 5 and so on.
    /// </summary>
    [HideInInspector]
    public int m_LeftPageIndex = -1;
    /// <summary>
    /// Current book scale, kept in [m_BookMinimalScale, 1] by ProcessBookTranformation and copied
    /// to transform.localScale.
    /// </summary>
    [HideInInspector]
    public float m_ActualScale = 1.0f;
    
    // uninitialized, will be updated well in Awake
    private float m_BookWidth = 1.6f;
    private float m_BookHeight = 1.0f;

    /// <summary>
    /// Drag positions in book-local space: m_DesiredPos is where the corner should go,
    /// m_DesiredPosLast the previous smoothed value, and m_TargetPos the smoothed, speed-limited
    /// and circle-constrained corner that drives the fold.
    /// </summary>
    private Vector3 m_DesiredPos = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 m_DesiredPosLast = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 m_TargetPos = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Centres of the two constraint circles on the spine. PrepareBookOrientation puts the
    /// bottom-named one on the dragged corner's edge and the top-named one on the opposite edge,
    /// whichever edge is dragged.
    /// </summary>
    private Vector3 m_ST_TopMidpoint = Vector3.zero;
    private Vector3 m_SB_BottomMidpoint = Vector3.zero;
    /// <summary>
    /// Rest position of the dragged corner and its mirror corner on the other half, where the page
    /// lies once turned; the line through them is the edge the fold is intersected with.
    /// </summary>
    private Vector3 m_EB_EdgeBottomPos = Vector3.zero;
    private Vector3 m_EBL_EdgeBottomPos = Vector3.zero;
    /// <summary>
    /// Ends of the fold line: T0 is the nudged midpoint between rest corner and target, T1 is where
    /// the fold meets the dragged edge's line.
    /// </summary>
    private Vector3 m_T0_Bisector = Vector3.zero;
    private Vector3 m_T1_Bisector = Vector3.zero;
    /// <summary>
    /// Corner of the dragged page's outer edge opposite m_TargetPos, one page height away;
    /// ProcessInput aims along it to offset the grab point.
    /// </summary>
    private Vector2 m_PageFrontUpCornerPos = Vector2.zero; // Front corner position

    private E_PageSide m_EPageSide = E_PageSide.E_PS_Right;
    private E_PageHeight m_EPageHeight = E_PageHeight.E_PH_Bottom;
    /// <summary>
    /// Distance along the page's outer edge from the dragged corner to the point the finger
    /// grabbed, so the grabbed point rather than the corner follows the finger.
    /// </summary>
    private float m_TargetPosOfsetY;
    /// <summary>
    /// True while the finger holds a page; PageFlipping then clamps instead of finishing, and the
    /// release decides which rest corner the page falls to.
    /// </summary>
    private bool m_TargetPosLock = false;

    /// <summary>
    /// Offset moving the origin-centred bounds so their right-top corner lands at the requested
    /// top-right spot; the Orig copy is the base the scale-dependent margin is added to.
    /// </summary>
    private Vector3 m_BookShift = Vector3.zero;
    private Vector3 m_BookShiftOrig = Vector3.zero;
    private Bounds m_BookBounds;
    /// <summary>
    /// Six corners in the order left-up, left-down, centre-down, centre-up, right-down, right-up,
    /// filled by ComputeBounds.
    /// </summary>
    private Vector3[] m_BookCorners;
    /// <summary>
    /// True while a flip is in progress; FinishPageFlip clears it, which stops PageFlipping and the
    /// page mesh updates until the next successful StartPageFlip.
    /// </summary>
    private bool m_ProcessBook = true;

    /// <summary>
    /// Radii of the constraint circles: page length for the dragged edge's circle and the page
    /// diagonal for the other one, set in InitBook.
    /// </summary>
    private float m_TopConstraintRadius = 0.0f;
    private float m_BottomConstraintRadius = 0.0f;
    private float m_PageLength = 0.0f;

    /// <summary>
    /// Maps book-local points to tap-place types such as PageLeft, PageRight, MovePlace and
    /// ClosePlace.
    /// </summary>
    private TapPlacesManager m_TapPlacesManager = new TapPlacesManager();
    /// <summary>
    /// Tap place found under the finger at the start of the current press.
    /// </summary>
    private TapPlacesManager.E_TapPlaceType m_ETapPlaceType = TapPlacesManager.E_TapPlaceType.None;
    /// <summary>
    /// Whether the book draws in front of the model; ComputeMVPs picks the depth shift from it,
    /// DragBegins clears it and SwitchZOrder toggles it.
    /// </summary>
    private bool m_ZOrderTop = true;

    /// <summary>
    /// The four page meshes: m_ActivePage is the sheet being turned, m_NewPage the page uncovered
    /// under it, m_LeftPage and m_RightPage the resting halves.
    /// </summary>
    private ActivePage m_ActivePage = null;
    private Page m_LeftPage = null;
    private Page m_RightPage = null;
    private Page m_NewPage = null;

    /// <summary>
    /// Small depth offset that places the new page nearer the camera than the resting halves and
    /// the background farther; z comes from m_ZBufferDistance.
    /// </summary>
    private Vector3 m_ZBufferFix = new Vector3(0.0f, 0.0f, -0.00023f);
    private ResizeHelper m_ResizeHelper = null;
    private BookBackground m_BookBackground = null;

    /// <summary>
    /// Translations applied in ComputeMVPs: the book's placement, the resize button's offset from
    /// it, and the close button's offset.
    /// </summary>
    private Vector3 m_TransformBook = Vector3.zero;
    private Vector3 m_TransformResizeHelper = Vector3.zero;
    private Vector3 m_TransformCloseBook = Vector3.zero;

    /// <summary>
    /// Preset currently targeted by the scale animation.
    /// </summary>
    private E_BookScale m_EBookScale = E_BookScale.Small;
    /// <summary>
    /// Camera field of view captured in InitBook; the screen-to-plane conversions use it, and the
    /// corner getters correct for any later change.
    /// </summary>
    private float m_FixedFov = 40.0f;
    /// <summary>
    /// Camera projection captured once in InitBook, optionally mirrored, and used for every MVP.
    /// </summary>
    private Matrix4x4 m_ProjMatrix = Matrix4x4.identity;

    /// <summary>
    /// Fold angle in radians from the latest PageFlipping pass; near zero, modulo a full turn,
    /// means the turned page lies flat.
    /// </summary>
    private float m_PageAngle = 0.0f;

    /// <summary>
    /// m_Tap marks that the current press has already chosen its action, so the tap place is not
    /// looked up again; m_TapVirtual marks a close animation driven without a finger and blocks
    /// touch handling until the finger lifts.
    /// </summary>
    private bool m_Tap = false;
    private bool m_TapVirtual = false;
    /// <summary>
    /// Right-top and left-bottom corners of the unscaled bounds; m_LBCornerPositionShift is the
    /// visible left-bottom corner derived in SetBookScale.
    /// </summary>
    private Vector3 m_RTCornerPosition = Vector3.zero;
    private Vector3 m_LBCornerPosition = Vector3.zero;
    private Vector3 m_LBCornerPositionShift = Vector3.zero;  // Left bottom visible corner position
    /// <summary>
    /// Unit vector from the right-top to the left-bottom corner; scale targets lie along it.
    /// </summary>
    private Vector3 m_DiagonalDirection = Vector3.zero;
    /// <summary>
    /// True while the book is rescaled by a tap; blocks page flipping and z-order switching, and is
    /// cleared on the first frame without touch.
    /// </summary>
    private bool m_BookTransformation = false;
    /// <summary>
    /// Animated corner that encodes the scale: m_BCornerPosition is its target and
    /// m_BCornerPositionLast its current value, read as an offset from m_RTCornerPosition by
    /// ProcessBookTranformation.
    /// </summary>
    private Vector3 m_BCornerPosition = Vector3.zero;
    private Vector3 m_BCornerPositionLast = Vector3.zero;
    /// <summary>
    /// Length of the unscaled diagonal; with m_DiagonalDirection it spans the full book.
    /// </summary>
    private float m_DiagonalLenght = 0.0f;
    private Camera m_Camera = null;

    /// <summary>
    /// Sound state: m_SoundLoop means the loop stage is reached, m_SoundLoopStop is set on release,
    /// m_SoundSetVolume lets FixedUpdate drive volume from page speed, and m_SoundTargetPos is the
    /// corner position at the last volume step.
    /// </summary>
    private bool m_SoundLoop = false;
    private bool m_SoundLoopStop = true;
    private float m_SoundPageVelocity = 0.0f;
    private float m_SoundPan = 0.0f;
    private bool m_SoundSetVolume = false;
    private Vector3 m_SoundTargetPos = Vector3.zero;

    /// <summary>
    /// Left page index at which the next FinishPageFlip should refresh required parts with put-back
    /// allowed; INVALID_CHECK_LEFT_PAGE_INDEX when nothing waits.
    /// </summary>
    int m_LeftPageIndexToNextChapter = INVALID_CHECK_LEFT_PAGE_INDEX;

    /// <summary>
    /// Touch point where a press on a page began; zero means not yet recorded.
    /// </summary>
    Vector3 m_TapStartPos = Vector3.zero;

    /// <summary>
    /// Parts needed for the next assembly page; created by ClearRequiredPartsAndMultiParts and
    /// reused for the component's lifetime.
    /// </summary>
    System.Collections.Generic.List<Part> m_PageRequiredParts = null;
    System.Collections.Generic.List<MultiPart> m_PageRequiredMultiParts = null;

    /// <summary>
    /// Phase of the scale pulse in radians; negative means no pulse, 0 starts one.
    /// </summary>
    float m_PulseFactor = -1.0f;

    /// <summary>
    /// Set by RefreshRequiredParts when the next page asks for put-back; Update consumes it on the
    /// next frame.
    /// </summary>
    bool m_DesireModelPutBack = false;

    /// <summary>
    /// m_CanTap means the finger moved far enough for a page press to start a flip. The hint flags
    /// keep one hint or one hint coroutine per state; m_ShakingEnabled is recomputed each Update
    /// from the model's box and bag state.
    /// </summary>
    bool m_CanTap = false;
    bool m_CannotContinueHintShown = false;
    bool m_CanSwitchAmongModelAndManual = false;
    bool m_TurnToNextPageHintShown = false;
    bool m_ShakingEnabled = false;

    /// <summary>
    /// Touch state written by SetInput and aged once per frame by ScanAndConvertInputPosition.
    /// </summary>
    private struct S_TouchInput
    {
        // Position of input
        public Vector3 m_Pos;

        // Local position of input
        public Vector3 m_PosLocal;

        // Start position in speed calculation
        public Vector3 m_StartPos;

        // Time for speed calculation
        public float m_TimeSum;

        // Input speed
        public Vector3 m_Speed;

        // Input is active
        public bool m_IsTouch;

        // Valid position on screen, set from everywhere
        public bool m_IsValidScreenPos;
    };

    private S_TouchInput m_TouchInfo = new S_TouchInput();
    #region Unity

    /// <summary>
    /// InitBook runs here so geometry, pages and materials exist before Start and the first Update.
    /// </summary>
    void Awake()
    {
        InitBook();
    }
    /// <summary>
    /// Subscriptions made here are removed in OnDestroy; both singletons may be absent.
    /// </summary>
    void Start()
    {
        if(null != Player.Instance)
        {
            Player.Instance.DragBegins += DragBegins;
        }

        if(null != Options.Instance)
        {
            Options.Instance.OptionsChanged += OptionsChanged; 
            audio.volume = Options.Instance.VolumeSound;   
        }
    }

    /// <summary>
    /// Builds the book from the main camera. The parent is placed before ComputeBounds because the
    /// plane conversion reads its local z, ComputeBounds precedes FindPagesAndResizeHelper and the
    /// InitPage calls because those place and size pages from its corners and bounds, and
    /// m_ZBufferFix.z is set before pages are offset by it. Returns false and deactivates the
    /// object when the first four base materials are not all set.
    /// </summary>
    bool InitBook()
    {
        m_Camera = Camera.main;
        
        // Set parentral trasnform
        transform.parent.parent = m_Camera.transform; 
        // The book plane sits one unit in front of the camera with axes aligned to it;
        // ScreenToBookPlane scales by this z.
        transform.parent.localPosition = Vector3.forward * 1.0f;
        transform.parent.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        
        // Set book trasnform
        transform.localEulerAngles = new Vector3(0.0f, 0.0f, BOOK_ROTATION_Z);

        // Compute field of view and projection matrix, camera is static
        m_FixedFov = m_Camera.fieldOfView;
        m_ProjMatrix = m_Camera.projectionMatrix;

        // Inverting requires different setup of projection matrix
        if (m_InvertBook)
        {
            // Negating m11 mirrors clip-space y; ComputeMVPs builds every matrix from this copy,
            // not from the camera.
            m_ProjMatrix.m11 = -m_ProjMatrix.m11;
        }

        // Set ZBufferFix
        m_ZBufferFix.z = -m_ZBufferDistance;
        
        // Compute book bounds in NDC
        m_BookWidth = m_BookHeight * m_BookWidthRatio;

        // The lists must exist before RefreshRequiredParts or the getters run.
        ClearRequiredPartsAndMultiParts();

        ComputeBounds();

        // Init tap places
        m_TapPlacesManager.InitPlaces(m_BookBounds);

        FindPagesAndResizeHelper();
        
        // Tessellation support
        m_PageTessellationFactor = 2.0f;

        // Initialize page objects
        float initialAlpha = 1.0f - m_ShadowIntensity;
        // Pages start with the tint alpha 1 - m_ShadowIntensity; the right page gets 1.5 times
        // that, matching the closed-book tint FinishPageFlip sets.
        m_ActivePage.InitPage(m_BookBounds, m_PageTessellationFactor, initialAlpha, initialAlpha, m_ShadowGradientLenghtFactor);
        m_LeftPage.InitPage(m_BookBounds, m_PageTessellationFactor, initialAlpha, initialAlpha, m_ShadowGradientLenghtFactor);
        m_RightPage.InitPage(m_BookBounds, m_PageTessellationFactor, initialAlpha * 1.5f, initialAlpha * 1.5f, m_ShadowGradientLenghtFactor);
        m_NewPage.InitPage(m_BookBounds, m_PageTessellationFactor, initialAlpha, initialAlpha, m_ShadowGradientLenghtFactor);

        // Initialize book resize helper object
        m_ResizeHelper.InitResizeHelper(m_BookBounds);

        // Init book background
        m_BookBackground.InitBackground(m_BookBounds);
        
        // Set ZBufferFix
        m_ActivePage.SetZBufferFix(m_ZBufferFix);

        // Init materials
        bool bInited = InitMaterials();
        
        // On failure the book is deactivated before any flip state is built.
        if(!bInited)
        {
            gameObject.SetActive(false);
            return false;
        }

        // Prepare initial orientation
        PrepareBookOrientation();

        // Compute page propreties
        float currentBookWidth = m_BookBounds.size.x;
        // With bounds 1.6 by 1.0 the page length is 0.8 and the top circle radius sqrt(1 + 0.64),
        // about 1.28: the dragged corner stays within one page length of its own spine point and
        // within the page diagonal of the opposite one.
        m_PageLength = currentBookWidth * 0.5f;
        m_BookHeight = (m_ST_TopMidpoint - m_SB_BottomMidpoint).magnitude;

        // Page constraints to slide on cylinders
        m_TopConstraintRadius = Mathf.Sqrt(m_BookHeight * m_BookHeight + m_PageLength * m_PageLength);
        m_BottomConstraintRadius = m_PageLength;

        // Initialize all positions
        m_DesiredPos = m_EB_EdgeBottomPos;
        m_DesiredPosLast = m_DesiredPos;
        m_TargetPos = m_DesiredPos;
        m_Tap = false;

        // Starts closed at the smallest scale; FinishPageFlip here works from the m_PageTextures
        // array set on the component, as no chapter is loaded yet.
        CloseAndMinimizeBook(true);

        // With all three paper clips present, the source starts empty and non-looping so
        // FixedUpdate's clip checks begin from a known state.
        if(null != m_SoundPaperStart && null != m_SoundPaperLoop && null != m_SoundPaperEnd)
        {
            audio.clip = null;
            audio.loop = false;
        }

        // No manual until OnModelPreChange supplies one; this also clears ManualChapter.
        ManualContent = null;

        // Model changes reset chapter progress and reload the manual; removed in OnDestroy.
        if(null != Game.Instance)        
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
        }

        m_CannotContinueHintShown = false;
        m_CanSwitchAmongModelAndManual = false;
        m_TurnToNextPageHintShown = false;

        return(true);
    }

    /// <summary>
    /// Undoes the Start and InitBook subscriptions and stops the hint coroutines.
    /// </summary>
    void OnDestroy()
    {
        if(null != Game.Instance)        
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
        }

        if(null != Player.Instance)
        {
            Player.Instance.DragBegins -= DragBegins;
        }

        if(null != Options.Instance)
        {
            Options.Instance.OptionsChanged -= OptionsChanged;
        }

        StopAllCoroutines();

        m_CannotContinueHintShown = false;
        m_CanSwitchAmongModelAndManual = false;
        m_TurnToNextPageHintShown = false;
    }

    /// <summary>
    /// Coroutines end when the object is disabled; the hint flags are cleared so Update and
    /// FinishNextPage can start them again after re-enabling.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();

        m_CannotContinueHintShown = false;
        m_CanSwitchAmongModelAndManual = false;
        m_TurnToNextPageHintShown = false;
    }

    /// <summary>
    /// Animates the book down to minimal scale by aiming the scale corner at the right-top corner,
    /// scale 0 clamped up to m_BookMinimalScale. m_BCornerPositionLast starts 0.002 along the
    /// diagonal away, so ProcessBookTranformation keeps moving after the next touch-free
    /// ProcessInput clears m_BookTransformation. With closeBook the index becomes -1 in the book
    /// and its chapter; FinishPageFlip then redraws.
    /// </summary>
    void CloseAndMinimizeBook(bool closeBook)
    {
        m_BCornerPosition = m_RTCornerPosition;
        m_BCornerPositionLast = m_BCornerPosition + m_DiagonalDirection * 0.002f;
        m_BookTransformation = true;

        // Init book input values
        m_TouchInfo.m_Speed = Vector2.zero;

        // Init book scales
        m_EBookScale = E_BookScale.Small;
        
        if (closeBook)
        {
            m_LeftPageIndex = -1;
            if (ManualChapter != null)
            {
                ManualChapter.leftPageIndex = m_LeftPageIndex;
            }
        }

        FinishPageFlip(false);
    }

    /// <summary>
    /// Same scale animation as CloseAndMinimizeBook, without touching the page index or redrawing
    /// pages.
    /// </summary>
    void MinimizeBook()
    {
        m_BCornerPosition = m_RTCornerPosition;
        m_BCornerPositionLast = m_BCornerPosition + m_DiagonalDirection * 0.002f;
        m_TouchInfo.m_Speed = Vector2.zero;
        m_BookTransformation = true;
        m_EBookScale = E_BookScale.Small;
    }

    /// <summary>
    /// Maps a viewport point (0 to 1 on both axes) to the book plane: centre at the origin, height
    /// 2·z·tan(fov/2) and width that times the aspect. With fov 40, z 1 and 16:9, (1, 1) maps to
    /// about (0.647, 0.364).
    /// </summary>
    Vector3 ScreenToBookPlane2D(Vector2 inPointOnScreen)
    {
        Vector3 retVal = new Vector3(inPointOnScreen.x - 0.5f, inPointOnScreen.y - 0.5f);

        retVal *=
            transform.parent.localPosition.z *
            Mathf.Tan(Mathf.Deg2Rad * m_FixedFov * 0.5f) * 2.0f;

        retVal.x *= m_Camera.aspect;
        
        return retVal;
    }
    /// <summary>
    /// Same mapping as ScreenToBookPlane2D; the input z is dropped.
    /// </summary>
    Vector3 ScreenToBookPlane(Vector3 inPointOnScreen)
    {
        Vector3 retVal =
            new Vector3(inPointOnScreen.x - 0.5f, inPointOnScreen.y - 0.5f);

        retVal *=
            transform.parent.localPosition.z *
            Mathf.Tan(Mathf.Deg2Rad * m_FixedFov * 0.5f) * 2.0f;

        retVal.x *= m_Camera.aspect;

        return retVal;
    }

    /// <summary>
    /// Fits the book into the upper right of the screen. Height runs from the shifted top-right
    /// corner down to 12% of screen height, width is height times the ratio, and if the left edge
    /// would pass 25% of screen width, width shrinks to fit and height follows. With fov 40, 16:9
    /// and no shift: height 0.641 and width 1.025 would reach x -0.378 past -0.324, so width
    /// becomes 0.971 and height 0.607.
    /// </summary>
    void ComputeBounds()
    {
        Vector3 rtCorner = ScreenToBookPlane2D(new Vector2(1.0f, 1.0f));

        Vector3 downCorner = -rtCorner;
        Vector3 vectorBookDiagonal = downCorner - rtCorner;
        float bookDiagonal = vectorBookDiagonal.magnitude;

        Vector3 rtBookCorner = rtCorner - 
                    new Vector3(m_UpperLeftCornerShift.x, m_UpperLeftCornerShift.y) * 0.01f * bookDiagonal;

        Vector3 xLBCorner = ScreenToBookPlane2D(new Vector2(0.25f, 0.12f));

        // First fit is normal y to the screen - at least 12% saved and 12% in height used for controls 
        m_BookHeight = rtBookCorner.y - xLBCorner.y;
        m_BookWidth = m_BookHeight * m_BookWidthRatio;

        if (rtBookCorner.x - m_BookWidth < xLBCorner.x)
        {
            // Book width crossing display border
            float aspectFix = xLBCorner.x - (rtBookCorner.x - m_BookWidth);
            m_BookWidth -= aspectFix;
            m_BookHeight = m_BookWidth / m_BookWidthRatio;
        }

        // Recomputed from the final height so width and height keep the exact ratio in both
        // branches.
        m_BookWidth = m_BookHeight * m_BookWidthRatio;
        // Bounds stay centred on the origin; placement comes from m_BookShift through
        // m_TransformBook.
        m_BookBounds = new Bounds(Vector3.zero, new Vector3(m_BookWidth, m_BookHeight));
        
        // Book corners: left-up, left-down, center-down, center-up, right-down, right-up
        m_BookCorners = new Vector3[6];
        m_BookCorners[0] = m_BookBounds.min;     // left-up
        // Bounds min has negative y, so negating it turns the left-down corner into left-up; the
        // same holds for max and right-down.
        m_BookCorners[0].y = -m_BookCorners[0].y;
        m_BookCorners[1] = m_BookBounds.min;     // left-down
        m_BookCorners[4] = m_BookBounds.max;     // right-down
        m_BookCorners[4].y = -m_BookCorners[4].y;
        m_BookCorners[5] = m_BookBounds.max;     // right-up
        // Spine points: bottom is the midpoint of left-down and right-down, top the midpoint of
        // right-up and left-up.
        m_BookCorners[2] = (m_BookCorners[4] + m_BookCorners[1]) * 0.5f;
        m_BookCorners[3] = (m_BookCorners[5] + m_BookCorners[0]) * 0.5f;

        // Book up-right and left-down corners
        m_RTCornerPosition = m_BookBounds.max;
        m_LBCornerPosition = m_BookBounds.min;

        // Book diagonal direction and requested offset
        m_DiagonalDirection = m_LBCornerPosition - m_RTCornerPosition;
        m_DiagonalLenght = m_DiagonalDirection.magnitude;
        m_DiagonalDirection.Normalize();
        
        // Compute center position to compact space in right up corner
        m_BookShift = rtBookCorner - m_BookBounds.max;
        m_BookShiftOrig = m_BookShift;

        m_TransformBook = m_BookShift;
    }

    // Materials are initial on scene to allow prefab pages ;-)
    bool InitMaterials()
    {
        // Requires the first four base materials, read by index, so the array must hold at least
        // four. Each is instantiated so later texture writes through sharedMaterial change only
        // this book's copies; slots 0 to 3 go to left, right, active and new page, and both
        // resting halves start with paper texture 0.
        bool bInited = false;

        if (null != m_BasicMaterials[0] && null != m_BasicMaterials[1] && 
            null != m_BasicMaterials[2] && null != m_BasicMaterials[3] )
        {
            // Instantiate materials
            Material[] materials = new Material[m_BasicMaterials.Length];
            for (int iii = 0, eee = m_BasicMaterials.Length; iii < eee; ++iii)
            {
                materials[iii] = (Material)Instantiate(m_BasicMaterials[iii]);
            }
			
			materials[0].SetTexture("_MainTex", m_PaperTextures[0]);
            materials[1].SetTexture("_MainTex", m_PaperTextures[0]);

            // Set instantiated materials
            m_LeftPage.GetComponent<MeshRenderer>().material = materials[0];
            m_RightPage.GetComponent<MeshRenderer>().material = materials[1];
            m_ActivePage.GetComponent<MeshRenderer>().material = materials[2];
            m_NewPage.GetComponent<MeshRenderer>().material = materials[3];
            
            bInited = true;
        }

        return(bInited);
    }

    /// <summary>
    /// Finds the three static pages by global object name and the active page, background and
    /// resize helper among children. Each half is placed at the centre of its half of the book,
    /// e.g. the left page at the midpoint of left-up and centre-down; the new page is pulled toward
    /// the camera by m_ZBufferFix and the background pushed back by the same amount.
    /// </summary>
    void FindPagesAndResizeHelper()
    {
        // Find out pages
        GameObject updatedObject = GameObject.Find("LeftPage");
        if (null != updatedObject)
        {
            m_LeftPage = updatedObject.GetComponentInChildren<Page> ();
            m_LeftPage.transform.localPosition = 
                (m_BookCorners[0] + m_BookCorners[2]) * 0.5f;
        }
        updatedObject = GameObject.Find("RightPage");
        if (null != updatedObject)
        {
            m_RightPage = updatedObject.GetComponentInChildren<Page> ();
            m_RightPage.transform.localPosition = 
                (m_BookCorners[3] + m_BookCorners[4]) * 0.5f;
        }
        updatedObject = GameObject.Find("NewPage");
        if (null != updatedObject)
        {
            m_NewPage = updatedObject.GetComponentInChildren<Page> ();
            m_NewPage.transform.localPosition = (m_BookCorners[3] + m_BookCorners[4]) * 0.5f + m_ZBufferFix;
        }

        // Find out book active part and background
        m_ActivePage = GetComponentInChildren<ActivePage> ();
        m_BookBackground = GetComponentInChildren<BookBackground>();

        // Find out book resizing helper object
        m_ResizeHelper = GetComponentInChildren<ResizeHelper>();
        m_BookBackground.transform.localPosition = -m_ZBufferFix;
    }

    /// <summary>
    /// Loads page and paper textures. The page array is padded to an odd length so texture 0 is the
    /// cover and every spread has a right slot: 4 pages give 5 slots with the last null, 3 pages
    /// give 3. At most two papers are used, 0 for ordinary pages and 1 for finished ones; missing
    /// ones stay null. Ends with FinishPageFlip to redraw at the current index.
    /// </summary>
    public void SetContentsOfBook(System.Collections.Generic.List<ManualPage> inPages, 
                                  System.Collections.Generic.List<ManualPaper> inPapers)
    {
        Material mtrl = null;
        int pageTextCount = inPages.Count;
        if (pageTextCount % 2 == 0)
        {
            pageTextCount++;
        }

        m_PageTextures = new Texture[pageTextCount];

        for (int ccc = 0, ddd = inPages.Count; ccc < ddd; ++ccc)
        {
            m_PageTextures[ccc] = inPages[ccc].Page;
        }
        if (pageTextCount != inPages.Count)
        {
            m_PageTextures[inPages.Count] = null;
        }

        int runCount = 
            (inPapers.Count > 2) ? 2 : inPapers.Count;

        m_PaperTextures = new Texture[2];
        for (int iii = 0, eee = runCount; iii < eee; ++iii)
        {
            m_PaperTextures[iii] = inPapers[iii].Paper;
        }

        // Set different left page texture
        mtrl = m_LeftPage.GetComponent<MeshRenderer>().sharedMaterial;
        // Both halves go back to paper 0; SetPaperByStatusInGame swaps finished ones when spreads
        // are drawn.
        mtrl.SetTexture("_MainTex", m_PaperTextures[0]);

        // Set different right page texture
        mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;
        mtrl.SetTexture("_MainTex", m_PaperTextures[0]);

        FinishPageFlip(false);
    }

    /// <summary>
    /// Shows the given chapter and publishes its required parts; an out-of-range chapter or missing
    /// manual marks the book closed and hides it instead.
    /// </summary>
    public void SetManualChapter(int chapter)
    {
        if (null != ManualContent && 
            0 <= chapter &&
            ManualContent.Chapters.Count > chapter)
        {
            manualChapterIndex = chapter;

            gameObject.SetActive(true);
            RefreshRequiredParts(false);
        }
        else
        {
            m_LeftPageIndex = -1;

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Marks the next assembly page finished once its parts are assembled. For an even, right-side
    /// page the next page with parts is searched and its spread's left index is stored, e.g.
    /// finishing 4 with parts next on 6 waits for left page 5; an odd page refreshes parts at once.
    /// It then reports which side was finished, redraws, and restarts the turn hint when the next
    /// page sits on the following spread.
    /// </summary>
    void FinishNextPage()
    {
        if (ManualChapter != null)
        {
            ManualChapter.finishedPageIndex = ManualChapter.nextAssemblyPageIndex;

            m_LeftPageIndexToNextChapter =
                INVALID_CHECK_LEFT_PAGE_INDEX;

            if(ManualChapter.nextAssemblyPageIndex % 2 == 0)
            {
                SetNextPageToAssembly();

                // An even next index is a right page whose spread starts one lower; an odd index
                // starts its own spread.
                m_LeftPageIndexToNextChapter =
                    ((ManualChapter.nextAssemblyPageIndex % 2 == 0) ?
                        ManualChapter.nextAssemblyPageIndex - 1 :
                            ManualChapter.nextAssemblyPageIndex);
            }
            else
            {
                RefreshRequiredParts(false);
            }

            // Left flag when the finished page is the left one; otherwise a right-page report when
            // the next page directly follows, or when the finished page is right of the left page
            // and the next lies more than two ahead.
            if(null != PageItemsAssembled)
            {
                if (ManualChapter.finishedPageIndex.Equals(ManualChapter.leftPageIndex))
                {
                    PageItemsAssembled(true, ManualChapter.finishedPageIndex);
                }
                else if ((ManualChapter.nextAssemblyPageIndex - ManualChapter.finishedPageIndex).Equals(1))
                {
                    PageItemsAssembled(false, ManualChapter.finishedPageIndex);
                }
                else if ((ManualChapter.finishedPageIndex - ManualChapter.leftPageIndex).Equals(1) &&
                         ManualChapter.nextAssemblyPageIndex - ManualChapter.finishedPageIndex > 2)
                {
                    PageItemsAssembled(false, ManualChapter.finishedPageIndex);
                }
            }

            FinishPageFlip(false);
            
            // The hint is due when the next page is the left page of the following spread: e.g.
            // left 3 with page 3 finished and next 5, or left 3 with page 4 finished and next 5.
            bool checkShowNextPageHint = false;
            if (ManualChapter.leftPageIndex > 0 &&
                ManualChapter.leftPageIndex.Equals(ManualChapter.finishedPageIndex) &&
                (ManualChapter.nextAssemblyPageIndex - ManualChapter.finishedPageIndex).Equals(2))
            {
                checkShowNextPageHint = true;
            }
            else if (ManualChapter.leftPageIndex > 0 &&
                     !ManualChapter.leftPageIndex.Equals(ManualChapter.finishedPageIndex) &&
                     (ManualChapter.nextAssemblyPageIndex - ManualChapter.finishedPageIndex).Equals(1))
            {
                checkShowNextPageHint = true;
            }

            if (checkShowNextPageHint &&
                m_ShakingEnabled)
            {
                // A running hint is stopped first so one hint coroutine waits at a time.
                if (m_TurnToNextPageHintShown)
                {
                    StopCoroutine("CheckNextPageHint");
                    m_TurnToNextPageHintShown = false;
                }

                // Started by name so StopCoroutine with the same name can cancel it.
                StartCoroutine("CheckNextPageHint", ManualChapter.leftPageIndex);
            }
        }
    }

    /// <summary>
    /// Scans forward from the page after the finished one to the first page with any required parts
    /// or multi-parts; with none left the result is Pages.Count. E.g. finished 2, pages 3 and 4
    /// empty and 5 with parts gives 5. A finished index of -1 starts the scan at page 0.
    /// </summary>
    void SetNextPageToAssembly()
    {
        if (ManualChapter != null)
        {
            int nextPageIndex = ManualChapter.finishedPageIndex;
            int limit = ManualChapter.Pages.Count;

            while(++nextPageIndex < limit)
            {
                if (0 < ManualChapter.Pages[nextPageIndex].RequiredParts.Count ||
                    0 < ManualChapter.Pages[nextPageIndex].RequiredMultiParts.Count)
                {
                    break;
                }
            }

            ManualChapter.nextAssemblyPageIndex = nextPageIndex;
        }
    }

    /// <summary>
    /// Finds the next page with parts as SetNextPageToAssembly does, then either clamps to the last
    /// page when none remain, defers the refresh to the next spread when empty pages were skipped
    /// and the book is not on that page, or rebuilds the required lists and raises RequiredParts.
    /// allowedPutBack lets a PutBack page ask Update to return the work group to the inventory. The
    /// resulting index is stored as the chapter's next assembly page in every branch.
    /// </summary>
    void RefreshRequiredParts(bool allowedPutBack)
    {
        if (ManualChapter != null)
        {
            int nextPageIndex = ManualChapter.finishedPageIndex;
            int limit = ManualChapter.Pages.Count;

            while(++nextPageIndex < limit)
            {
                if (0 < ManualChapter.Pages[nextPageIndex].RequiredParts.Count ||
                    0 < ManualChapter.Pages[nextPageIndex].RequiredMultiParts.Count)
                {
                    break;
                }
            }
            
            // Past the end nothing is left to assemble; the lists and event stay as they were.
            if(nextPageIndex >= ManualChapter.Pages.Count)
            {
                // If limit on finished page, no more assembling
                nextPageIndex = (ManualChapter.Pages.Count - 1);
            }
            else if(ManualChapter.finishedPageIndex != -1 &&
                    nextPageIndex - 1 > ManualChapter.finishedPageIndex &&
                    m_LeftPageIndex != nextPageIndex)
            {
                m_LeftPageIndexToNextChapter = m_LeftPageIndex + 2;
            }
            else
            {
                m_DesireModelPutBack = false;
                if(0 <= nextPageIndex &&
                   ManualChapter.Pages[nextPageIndex].PutBack &&
                   allowedPutBack)
                {
                    m_DesireModelPutBack = true;
                }

                ClearRequiredPartsAndMultiParts();

                // A closed book asks only for the model's base part; this reads
                // Game.Instance.Model, so a model must exist here.
                if (m_LeftPageIndex == -1)
                {
                    // On a background we desire the base part all the time
                    m_PageRequiredParts.Add(Game.Instance.Model.WorkGroup.basePart);
                }
                else if(nextPageIndex < limit)
                {
                    // E.g. next 5 while the furthest reached left page is 3: the parts of page 4
                    // are listed instead.
                    int fixNextPageIndex = nextPageIndex;
                    if(IsOdd(nextPageIndex) &&
                       nextPageIndex > ManualChapter.reachedPageIndex)
                    {
                        // Especial case, we need to display
                        // required parts on any odd left page, thus we must
                        // skip finished pages shown on an even page
                        fixNextPageIndex--;
                    }

                    // Counting down adds the parts in reverse list order.
                    int runIndex = ManualChapter.Pages[fixNextPageIndex].RequiredParts.Count;
                    while(0 < runIndex--)
                    {
                        m_PageRequiredParts.Add(ManualChapter.Pages[fixNextPageIndex].RequiredParts[runIndex].RequiredPart);
                    }

                    runIndex = ManualChapter.Pages[fixNextPageIndex].RequiredMultiParts.Count;

                    while(0 < runIndex--)
                    {
                        m_PageRequiredMultiParts.Add(ManualChapter.Pages[fixNextPageIndex].RequiredMultiParts[runIndex].RequiredMultiPart);
                    }
                }

                if(null != RequiredParts)
                {
                    RequiredParts(m_PageRequiredParts, m_PageRequiredMultiParts);
                }
            }

            ManualChapter.nextAssemblyPageIndex = nextPageIndex;
        }
    }

    /// <summary>
    /// Creates the lists on first use and clears them afterwards, keeping the same instances for
    /// the getters and event handlers.
    /// </summary>
    void ClearRequiredPartsAndMultiParts()
    {
        if(null == m_PageRequiredParts)
        {
            m_PageRequiredParts =
                new System.Collections.Generic.List<Part>();
        }

        m_PageRequiredParts.Clear();

        if(null == m_PageRequiredMultiParts)
        {
            m_PageRequiredMultiParts =
                new System.Collections.Generic.List<MultiPart>();
        }

        m_PageRequiredMultiParts.Clear();
    }

    /// <summary>
    /// On a model switch the work-group subscription moves to the new model, every chapter of the
    /// current manual is reset to -1 progress, the book is emptied, hidden and closed, and last the
    /// new model's manual is set, which loads its first chapter's pages while the object stays
    /// inactive until SetManualChapter.
    /// </summary>
    void OnModelPreChange(Model oldModel, Model newModel)
    {
        if(null != oldModel)
        {
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }

        if(null != newModel)
        {
            newModel.WorkGroupChanged += OnWorkGroupChanged;
        }

        // The reset runs before ManualContent is replaced, so it clears the chapters of the manual
        // held so far.
        if (null != ManualContent)
        {
            int idx = ManualContent.Chapters.Count;

            while (0 < idx--)
            {
                ManualContent.Chapters[idx].nextAssemblyPageIndex = -1;
                ManualContent.Chapters[idx].finishedPageIndex = -1;
                ManualContent.Chapters[idx].leftPageIndex = -1;
                ManualContent.Chapters[idx].reachedPageIndex = -1;
            }
        }

        // Delete temporals
        m_LeftPageIndex = -1;
        System.Collections.Generic.List<ManualPage> dummyPages =
            new System.Collections.Generic.List<ManualPage>();

        System.Collections.Generic.List<ManualPaper> dummyPapers = 
            new System.Collections.Generic.List<ManualPaper>();

        SetContentsOfBook(dummyPages, dummyPapers);

        // Deactivating runs OnDisable, which stops the hint coroutines.
        gameObject.SetActive(false);

        // Close book
        CloseAndMinimizeBook(false);

        m_ZOrderTop = true;
        m_LeftPageIndex = -1;

        ManualContent = (null != newModel) ? newModel.ManualContent : null;
    }

    /// <summary>
    /// Returns the chapter's finished page index, or -1 without a manual or for an out-of-range
    /// chapter.
    /// </summary>
    public int GetManualFinishedChapterPage(int chapter)
    {
        int retVal = -1;

        if(null != ManualContent &&
           -1 < chapter &&
           ManualContent.Chapters.Count > chapter)
        {
            retVal = ManualContent.Chapters[chapter].finishedPageIndex;
        }

        return(retVal);
    }

    /// <summary>
    /// A model drag moves the book behind the model.
    /// </summary>
    private void DragBegins(Group originalGroup, Group draggedGroup)
    {
        m_ZOrderTop = false;
    }

    /// <summary>
    /// AssembleAll finishes every page and cancels any pending spread refresh; AddPart and
    /// AssemblePage finish the next page once the work group holds all currently required parts and
    /// multi-parts, with pulse and sound only while shaking is enabled; Load defers the parts
    /// refresh to the next spread.
    /// </summary>
    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        if (workGroup != null &&
            ManualChapter != null)
        {
            if (reason == E_ChangeWG_Reason.AssembleAll)
            {
                ManualChapter.finishedPageIndex = ManualChapter.Pages.Count - 1;

                RefreshRequiredParts(false);

                m_LeftPageIndexToNextChapter =
                    INVALID_CHECK_LEFT_PAGE_INDEX;
                
                FinishPageFlip(false);
            }
            else if (reason == E_ChangeWG_Reason.AddPart ||
                     reason == E_ChangeWG_Reason.AssemblePage)
            {
                if (TelrotroUtils.CheckRequiredParts(m_PageRequiredParts, workGroup) &&
                    TelrotroUtils.CheckRequiredMultiParts(m_PageRequiredMultiParts, workGroup, false))
                {
                    FinishNextPage();

                    if (m_ShakingEnabled)
                    {
                        m_PulseFactor = 0.0f;
                        PlayPageDoneSound();
                    }
                }
            }
            else if (reason == E_ChangeWG_Reason.Load)
            {
                m_LeftPageIndexToNextChapter = m_LeftPageIndex + 2;
            }
        }
    }

    /// <summary>
    /// Frame order: pending put-back, shaking state, input, flip detection and fold geometry
    /// (skipped while rescaling), scale animation, mesh updates while a flip runs, background, and
    /// last the MVP matrices, which need the final transform and cut lines.
    /// </summary>
    void Update()
    {
        if (m_DesireModelPutBack)
        {
            m_DesireModelPutBack = false;

            // The put-back runs one frame after RefreshRequiredParts requested it.
            Game.Instance.Model.PutWorkGroupBackToInventory();
        }

        // Game.Instance is read here and must exist while the book updates.
        Model model = Game.Instance.Model;

        // Shaking covers the turn hint, the pulse and the done sound; it is on while the model is
        // unfinished and its box has an unassembled current bag.
        m_ShakingEnabled = (null != model) ?
                           (!model.completed &&
                            model.hasBox &&
                            null != model.Box.currentBag &&
                            !model.Box.currentBag.assembled) :
                           false;

        // Leaving the shaking state cancels any waiting turn hint.
        if (!m_ShakingEnabled &&
            m_TurnToNextPageHintShown)
        {
            StopCoroutine("CheckNextPageHint");
            m_TurnToNextPageHintShown = false;
        }

        // Process input and change target position
        ProcessInput();

        // Page was not flipped - possible change in current target position
        if(!m_BookTransformation)
        {
            PageFlipping();
        }

        // Book transformation
        ProcessBookTranformation();

        // Page dragging can be processed
        if(m_ProcessBook)
        {
            UpdateResizeHelper();

            // Update tessellated meshes
            m_LeftPage.UpdatePage();
            m_RightPage.UpdatePage();
            m_NewPage.UpdatePage();
            m_ActivePage.UpdatePage();
        }

        m_BookBackground.UpdateBackground();

        // Compute matrices for vertex shader
        ComputeMVPs(m_ZOrderTop);

        // Crossing scale 0.5 upward starts the fully-scaled hint timer; dropping back cancels it,
        // so the hint fires only if the book stays large long enough.
        if(!m_CanSwitchAmongModelAndManual &&
            m_ActualScale > 0.5f)
        {
            m_CanSwitchAmongModelAndManual = true;
            StartCoroutine("CheckManualFullyScaled");
        }
        else if(m_CanSwitchAmongModelAndManual &&
            m_ActualScale <= 0.5f)
        {
            m_CanSwitchAmongModelAndManual = false;
            StopCoroutine("CheckManualFullyScaled");
        }

        m_WaitTimerToPlacePTexture = Mathf.Max(m_WaitTimerToPlacePTexture - Time.deltaTime, 0.0f);
    }

    /// <summary>
    /// Builds each renderer's MVP as projection × view × book translation × local-to-world and
    /// writes it, with the fold's cut line and shadow parameters, to its shared material; the book
    /// translation is applied here rather than through the transform. zOrderFix adds a constant
    /// times (m33 - m23) to the clip z translation, -4 with the book on top and 0.9999 behind;
    /// behind, the factors 0.999 and 1.00001 keep new page, active page, helper and background
    /// apart in depth.
    /// </summary>
    private void ComputeMVPs(bool beTop)
    {
        // CCW ordering is different, projection inversion requires to NDC plane shift
        // and also test vertex position requires surface shift
        float zOrderFix = -4.0f;
        if (!beTop)
        {
            zOrderFix = 0.9999f;
        }

        Material material;
        Quaternion xRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

        Vector3 wTransformBook = transform.TransformDirection(m_TransformBook);
        Matrix4x4 bookTransform =
            Matrix4x4.TRS(wTransformBook,
                          xRotation,
                          Vector3.one);

        // The resize helper's offset grows with the book scale and is added on top of the book
        // translation.
        Vector3 wTransformResizeHelper =
            m_ResizeHelper.transform.TransformDirection(m_TransformResizeHelper * m_ActualScale);

        Matrix4x4 bookTransformResizeHelper =
            Matrix4x4.TRS(wTransformResizeHelper + wTransformBook,
                          xRotation,
                          Vector3.one);

        Matrix4x4 vMat = m_Camera.worldToCameraMatrix;        
        Matrix4x4 baseMat = m_ProjMatrix * vMat * bookTransform;

        // Set values for left page

        Matrix4x4 l2wMat = m_LeftPage.renderer.localToWorldMatrix;
        Matrix4x4 finalMat = baseMat * l2wMat;
        material =
            m_LeftPage.GetComponent<MeshRenderer>().sharedMaterial;
        finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        material.SetMatrix("MatrixMVP", finalMat);
        // Each cut-line vector packs two 2D values: base and centre base, then direction and
        // centre direction.
        material.SetVector("_LineBase", new Vector4(m_LeftPage.m_CutLineBase.x, m_LeftPage.m_CutLineBase.y,
                                                    m_LeftPage.m_CutLineBaseCenter.x, m_LeftPage.m_CutLineBaseCenter.y));
        material.SetVector("_LineDirNormal", new Vector4(m_LeftPage.m_CutLineDir.x, m_LeftPage.m_CutLineDir.y,
                                                         m_LeftPage.m_CutLineDirCenter.x, m_LeftPage.m_CutLineDirCenter.y));
        material.SetVector("_ShadowParams", m_LeftPage.m_ShadowParams);
        SwitchShaderBehaviour(material);

        // Set values for right page
        l2wMat = m_RightPage.renderer.localToWorldMatrix;
        finalMat = baseMat * l2wMat;
        material =
            m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;
        finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        material.SetMatrix("MatrixMVP", finalMat);
        material.SetVector("_LineBase", new Vector4(m_RightPage.m_CutLineBase.x, m_RightPage.m_CutLineBase.y,
                                                    m_RightPage.m_CutLineBaseCenter.x, m_RightPage.m_CutLineBaseCenter.y));
        material.SetVector("_LineDirNormal", new Vector4(m_RightPage.m_CutLineDir.x, m_RightPage.m_CutLineDir.y,
                                                         m_RightPage.m_CutLineDirCenter.x, m_RightPage.m_CutLineDirCenter.y));
        material.SetVector("_ShadowParams", m_RightPage.m_ShadowParams);
        SwitchShaderBehaviour(material);

        // Set values for new page
        l2wMat = m_NewPage.renderer.localToWorldMatrix;
        finalMat = baseMat * l2wMat;
        material =
            m_NewPage.GetComponent<MeshRenderer>().sharedMaterial;
        
        if (!beTop)
        {
            finalMat.m23 += zOrderFix * 0.999f * (finalMat.m33 - finalMat.m23);
        }
        else
        {
            finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        }

        material.SetMatrix("MatrixMVP", finalMat);
        material.SetVector("_LineBase", new Vector4(m_NewPage.m_CutLineBase.x, m_NewPage.m_CutLineBase.y,
                                                    m_NewPage.m_CutLineBaseCenter.x, m_NewPage.m_CutLineBaseCenter.y));
        material.SetVector("_LineDirNormal", new Vector4(m_NewPage.m_CutLineDir.x, m_NewPage.m_CutLineDir.y,
                                                         m_NewPage.m_CutLineDirCenter.x, m_NewPage.m_CutLineDirCenter.y));
        material.SetVector("_ShadowParams", m_NewPage.m_ShadowParams);
        SwitchShaderBehaviour(material);

        // Set values for active page
        l2wMat = m_ActivePage.renderer.localToWorldMatrix;
        finalMat = baseMat * l2wMat;
        material =
            m_ActivePage.GetComponent<MeshRenderer>().sharedMaterial;
        
        if (!beTop)
        {
            finalMat.m23 += zOrderFix * 0.999f * (finalMat.m33 - finalMat.m23);
        }
        else
        {
            finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        }
        
        material.SetMatrix("MatrixMVP", finalMat);
        material.SetVector("_LineBase", new Vector4(m_ActivePage.m_CutLineBase.x, m_ActivePage.m_CutLineBase.y,
                                                    m_ActivePage.m_CutLineBaseCenter.x, m_ActivePage.m_CutLineBaseCenter.y));
        material.SetVector("_LineDirNormal", new Vector4(m_ActivePage.m_CutLineDir.x, m_ActivePage.m_CutLineDir.y,
                                                         m_ActivePage.m_CutLineDirCenter.x, m_ActivePage.m_CutLineDirCenter.y));
        material.SetVector("_ShadowParams", m_ActivePage.m_ShadowParams);
        SwitchShaderBehaviour(material);

        // Set values for book background
        l2wMat = m_BookBackground.renderer.localToWorldMatrix;
        finalMat = baseMat * l2wMat;
        material =
            m_BookBackground.GetComponent<MeshRenderer>().sharedMaterial;
        
        if (!beTop)
        {
            finalMat.m23 += zOrderFix * 1.00001f * (finalMat.m33 - finalMat.m23);
        }
        else
        {
            finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        }
        
        material.SetMatrix("MatrixMVP", finalMat);

        // Set values for resize helper
        l2wMat = m_ResizeHelper.renderer.localToWorldMatrix;
        // The resize helper uses its own translation instead of baseMat.
        finalMat = m_ProjMatrix * vMat * bookTransformResizeHelper * l2wMat;
        material =
            m_ResizeHelper.GetComponent<MeshRenderer>().sharedMaterial;
        
        if (!beTop)
        {
            finalMat.m23 += zOrderFix * 0.999f * (finalMat.m33 - finalMat.m23);
        }
        else
        {
            finalMat.m23 += zOrderFix * (finalMat.m33 - finalMat.m23);
        }
        
        material.SetMatrix("MatrixMVP", finalMat);
    }

    /// <summary>
    /// Selects one of two shader shadow variants from the tessellation factor; at the value 2 set
    /// by InitBook, USE_PS_SHADOWS.
    /// </summary>
    void SwitchShaderBehaviour(Material material)
    {
        if (m_PageTessellationFactor > 3.0f)
        {
            material.DisableKeyword("USE_PS_SHADOWS");
            material.EnableKeyword("USE_N_SHADOWS");
        }
        else
        {
            material.DisableKeyword("USE_N_SHADOWS");
            material.EnableKeyword("USE_PS_SHADOWS");
        }
    }

    /// <summary>
    /// Runs the paper sound: volume follows the dragged corner's speed while m_SoundSetVolume
    /// holds, the start clip hands over to the loop while dragging continues, and release plays the
    /// end clip. Pan from ProcessInput is copied every step.
    /// </summary>
    void FixedUpdate()
    {
        if(m_SoundSetVolume)
        {
            // Speed in book units per second; e.g. 0.01 moved in a 0.02 s step gives 0.5, so the
            // target volume is 0.5 capped by the sound option. Volume then moves toward it by at
            // most 3 per second.
            m_SoundPageVelocity = 
                ((m_TargetPos - m_SoundTargetPos).magnitude / Time.deltaTime);

            m_SoundTargetPos = m_TargetPos;

            float toVolumeLevel = Mathf.Clamp(m_SoundPageVelocity / 1.0f,
                                              0.0f, Options.Instance.VolumeSound);

            if (toVolumeLevel < audio.volume)
            {
                audio.volume = Mathf.Max(toVolumeLevel, audio.volume - Time.deltaTime * 3.0f);
            }
            else
            {
                audio.volume = Mathf.Min(toVolumeLevel, audio.volume + Time.deltaTime * 3.0f);
            }
        }

        // Play sound end
        if(m_SoundPaperStart == audio.clip)
        {
            if(!m_SoundLoopStop)
            {
                if(!audio.isPlaying)
                {
                    m_SoundLoop = true;
                }
            }
            else
            {
                PlayFinishSound();
            }
        }

        // Play loop
        if (m_SoundLoop)
        {
            if (!m_SoundLoopStop)
            {
                if (!audio.isPlaying)
                {
                    audio.clip = m_SoundPaperLoop;
                    audio.loop = true;
                    audio.Play();
                }
            }
            else
            {
                PlayFinishSound();
            }
        }

        // Set pan
        audio.pan = m_SoundPan;
    }

    /// <summary>
    /// Switches to the end clip, restarts it from the beginning and restores the option volume;
    /// speed-driven volume stops. Does nothing when no end clip is assigned.
    /// </summary>
    void PlayFinishSound()
    {
        if(null != m_SoundPaperEnd)
        {
            m_SoundLoop = false;
            audio.clip = m_SoundPaperEnd;

            if(!audio.isPlaying)
            {
                audio.Play();
            }

            audio.loop = false;
            audio.timeSamples = 0;
            audio.volume = Options.Instance.VolumeSound;

            m_SoundSetVolume = false;
        }
    }

    /// <summary>
    /// Plays the page-done clip from the start at the option volume, replacing whatever clip was
    /// set.
    /// </summary>
    void PlayPageDoneSound()
    {
        if (null != m_SoundPageDone)
        {
            audio.clip = m_SoundPageDone;
            audio.loop = false;
            audio.timeSamples = 0;
            audio.volume = Options.Instance.VolumeSound;
            audio.Play();
        }
    }

    /// <summary>
    /// Animates the scale corner and derives the scale. Each frame m_BCornerPositionLast moves
    /// 0.6·speed·dt of the way to its target; the scale is the larger of the x and y ratios of its
    /// offset from the right-top corner to the book diagonal, the x span shortened by one page
    /// length when closed. E.g. a 1.6 × 1.0 book, closed, offset (-0.4, -0.5): x -0.4 / -0.8 = 0.5,
    /// y 0.5, scale 0.5.
    /// </summary>
    void ProcessBookTranformation()
    {
        if(m_BookTransformation ||
           (m_BCornerPosition - m_BCornerPositionLast).magnitude > 0.0001f)
        {
            Vector3 current =
                m_BCornerPositionLast + 
                (m_BCornerPosition - m_BCornerPositionLast) * Time.deltaTime * 
                    Mathf.Min(m_PageSpeedFactor, 1.0f/Time.deltaTime) * 0.6f;

            m_BCornerPositionLast = current;

            // Compute NDC scale factor
            Vector3 toBookRTCorner = current - m_RTCornerPosition;
            Vector3 bookBackup = m_DiagonalDirection * m_DiagonalLenght;

            float scaleFacX = toBookRTCorner.x /
                                    (bookBackup.x + ((0 > m_LeftPageIndex) ? m_PageLength : 0.0f));

            float scaleFacY = toBookRTCorner.y / bookBackup.y;
            
            // Set scale
            m_ActualScale = (scaleFacX > scaleFacY) ? scaleFacX : scaleFacY;

            // When user initiating rescaling - allow max scaling
            if(!m_BookTransformation)
            {
                // When no tap animation drives the change, an out-of-range target is pulled back
                // to the current corner, which stops the animation there.
                if (m_ActualScale > 1.0f ||
                    m_ActualScale < m_BookMinimalScale)
                {
                    m_BCornerPosition = m_BCornerPositionLast;
                }
            }
            
            // Restrict to non-negative values
            m_ActualScale = Mathf.Clamp(m_ActualScale, m_BookMinimalScale, 1.0f);

            // Compute margin, X + 1/7 is for making a shadow hidden under the book
            Vector3 xPos = (m_DiagonalDirection * ((m_ActualScale - m_BookMinimalScale) / m_BookMinimalScale) * 0.07f);
            
            // The margin moves the book along the diagonal as it grows: with minimal scale 0.2 and
            // scale 1 it is (0.8 / 0.2) · 0.07 = 0.28 units.
            m_BookShift = m_BookShiftOrig + xPos;

            // Since the bounds are centred on the origin, adding half the scaled diagonal to the
            // right-top corner keeps the scaled book's right-top corner at m_RTCornerPosition +
            // m_BookShift for any scale.
            m_TransformBook =
                (m_RTCornerPosition +
                 bookBackup * m_ActualScale * 0.5f +
                 m_BookShift);

            transform.localScale =
                Vector3.one * m_ActualScale;
        }

        // Pulse: the phase grows 16 rad/s and scale swings by sin(phase), ±10% for the first
        // half-cycle and ±5% after; at 2π, about 0.39 s, it ends.
        if(m_PulseFactor >= 0)
        {
            m_PulseFactor +=
                Time.deltaTime * 16.0f;

            float pulseCoef = (Mathf.PI > m_PulseFactor) ? 0.1f : 0.05f;

            transform.localScale =
                Vector3.one *
                (m_ActualScale + Mathf.Sin(Mathf.Min(m_PulseFactor, 2.0f * Mathf.PI)) * m_ActualScale * pulseCoef);

            if(2.0f * Mathf.PI <= m_PulseFactor)
            {
                m_PulseFactor = -1.0f;
            }
        }
    }
    /// <summary>
    /// Decides when a drag ends a flip and turns m_TargetPos into the fold. Right side: back past
    /// 98% of the page length falls back, left of 62% is blocked while the next spread lies beyond
    /// the next assembly page, and past -99.7% with a flat page turns forward. The left side
    /// mirrors this without the block. Then the target is held inside both circles and the fold,
    /// angle and opposite corner are computed.
    /// </summary>
    private void PageFlipping()
    {
        if (m_ProcessBook)
        {
            // [0, 2PI] -> [-PI, PI]
            const float LIMIT_ANGLE = Mathf.Deg2Rad * 1.0f;
            // bCheck holds when the page angle is within one degree of zero, modulo a full turn,
            // so a flip completes only with the sheet lying flat.
            float angleDeviation = Mathf.Abs(BookHelper.AngleClip(m_PageAngle + Mathf.PI) - Mathf.PI);
            bool bCheck = (angleDeviation < LIMIT_ANGLE) ? true : false;

            if (m_EPageSide == E_PageSide.E_PS_Right)
            {
                
                if (m_TargetPos.x > m_PageLength * 0.98f)
                {
                    if(!m_TargetPosLock)
                    {
                        // Prev page
                        FinishPageFlip(false);
                    }
                    else
                    {
                        m_TargetPos.x = m_PageLength * 0.98f;
                    }

                    m_CannotContinueHintShown = false;
                }
                else if (m_TargetPos.x < m_PageLength * 0.62f)
                {
                    // E.g. left 3 and next assembly page 4: 5 > 4, so the corner stops at 63% of
                    // the page length and the hint is sent once until the page returns past 98%;
                    // with next 5 the turn is free.
                    if (ManualChapter != null &&
                        ManualChapter.leftPageIndex + 2 > ManualChapter.nextAssemblyPageIndex)
                    {
                        m_TargetPos.x = m_PageLength * 0.63f;
                        if(!m_CannotContinueHintShown)
                        {
                            m_CannotContinueHintShown = true;
                            if (null != HintNotify)
                            {
                                HintNotify(5000, true, 1);
                            }
                        }
                    }

                    if (!m_TargetPosLock &&
                        m_TargetPos.x < m_PageLength * -0.997f &&
                        bCheck)
                    {
                        // Next page
                        FinishPageFlip(true);
                    }
                }
            }
            else 
            {
                if (m_TargetPos.x < m_PageLength * -0.98f)
                {
                    if(!m_TargetPosLock)
                    {
                        FinishPageFlip(false);
                    }
                    else
                    {
                        m_TargetPos.x = m_PageLength * -0.98f;
                    }
                }
                else if (!m_TargetPosLock &&
                    m_TargetPos.x > m_PageLength * 0.997f &&
                    bCheck)
                {
                    // Prev page
                    FinishPageFlip(true);
                }
            }
        }

        // Compute page virtual position, position is constrained by two cylinders
        if (m_ProcessBook)
        {
            // Make position in bounds of bottom cylinder
            Vector3 td = m_TargetPos - m_SB_BottomMidpoint;
            // Projects the target onto the circle of radius page length around the dragged edge's
            // spine point when it lies outside.
            float tNorm = td.magnitude;
            td.Normalize();
            if (tNorm > m_BottomConstraintRadius)
            {
                m_TargetPos = m_SB_BottomMidpoint + td * m_BottomConstraintRadius;
            }
            
            // Make position in bounds of top cylinder
            Vector3 tdUp = m_TargetPos - m_ST_TopMidpoint;
            float tNormUp = tdUp.magnitude;
            tdUp.Normalize();
            // Same for the diagonal-radius circle around the opposite spine point.
            if (tNormUp > m_TopConstraintRadius)
            {
                m_TargetPos = m_ST_TopMidpoint + tdUp * m_TopConstraintRadius;
            }

            Vector3 edgeBOtom_MinusTargetPos = m_EB_EdgeBottomPos - m_TargetPos;
            // The fold is the perpendicular bisector between rest corner and target, since folding
            // the page there puts its corner on the target; T0 is the midpoint, then nudged 0.01
            // along the normal, the sign depending on side and on whether the target is below the
            // rest corner.
            m_T0_Bisector = m_TargetPos + edgeBOtom_MinusTargetPos * 0.5f;
            Vector3 veoMtarget_normal = new Vector3(edgeBOtom_MinusTargetPos.y, -edgeBOtom_MinusTargetPos.x).normalized;
            if(m_TargetPos.y < m_EB_EdgeBottomPos.y)
            {
                if(m_EPageSide == E_PageSide.E_PS_Left)
                {
                    m_T0_Bisector -= veoMtarget_normal * 0.01f;
                }
                else
                {
                    m_T0_Bisector += veoMtarget_normal * 0.01f;
                }
            }
            else
            {
                if(m_EPageSide == E_PageSide.E_PS_Left)
                {
                    m_T0_Bisector += veoMtarget_normal * 0.01f;
                }
                else
                {
                    m_T0_Bisector -= veoMtarget_normal * 0.01f;
                }
            }

            Vector3 opBod = m_T0_Bisector + veoMtarget_normal;
            bool bIntersects = false;
            // T1 is where the fold meets the line through both rest corners; without an
            // intersection nothing below runs and the previous fold stays.
            m_T1_Bisector = BookHelper.LineIntersection(m_EB_EdgeBottomPos, m_EBL_EdgeBottomPos, 
                                                    opBod, m_T0_Bisector, ref bIntersects);
            
            // Do not need expensive computation
            if (bIntersects)
            {
                // Compute big and small bookHeight * 2 coordinate
                Vector3 edgeVect = m_T1_Bisector + veoMtarget_normal * m_BookHeight * 2.0f;
                // Cut line endpoints reach twice the page height beyond T1 and T0 along the fold,
                // so the line spans the whole page.
                Vector3 edgeVectLeft = m_T0_Bisector - veoMtarget_normal * m_BookHeight * 2.0f;

                // acos gives 0 to π against +x; when T0 is above T1 the angle is mirrored to 2π -
                // a, and a left-side drag subtracts π before wrapping.
                Vector3 xAxis = (m_T1_Bisector - m_TargetPos).normalized;
                m_PageAngle =
                    Mathf.Acos(Vector3.Dot(xAxis, new Vector3(1.0f, 0.0f)));

                if (m_T0_Bisector.y > m_T1_Bisector.y)
                {
                    m_PageAngle = (2.0f * Mathf.PI) - m_PageAngle;
                }

                if(m_EPageSide == E_PageSide.E_PS_Left)
                {
                    m_PageAngle -= Mathf.PI;
                }

                m_PageAngle = BookHelper.AngleClip(m_PageAngle);

                // The opposite corner lies one page height from the target, perpendicular to
                // target→T1; the perpendicular's sign depends on corner height and side so it
                // points across the page.
                Vector3 newFrontUpCornerPos =
                    m_T1_Bisector - m_TargetPos;

                newFrontUpCornerPos.Normalize();
                
                Vector3 newCorner = Vector3.zero;
                if(m_EPageHeight == E_PageHeight.E_PH_Top)
                {
                    if(m_EPageSide == E_PageSide.E_PS_Left)
                    {
                        newCorner = m_TargetPos + 
                                    new Vector3(-newFrontUpCornerPos.y, newFrontUpCornerPos.x) * m_BookHeight;
                    }
                    else
                    {
                        newCorner = m_TargetPos + 
                                    new Vector3(newFrontUpCornerPos.y, -newFrontUpCornerPos.x) * m_BookHeight;
                    }
                }
                else
                {
                    if(m_EPageSide == E_PageSide.E_PS_Left)
                    {
                        newCorner = m_TargetPos + 
                                    new Vector3(newFrontUpCornerPos.y, -newFrontUpCornerPos.x) * m_BookHeight;
                    }
                    else
                    {
                        newCorner = m_TargetPos + 
                                    new Vector3(-newFrontUpCornerPos.y, newFrontUpCornerPos.x) * m_BookHeight;
                    }
                }

                m_PageFrontUpCornerPos.x = newCorner.x;
                m_PageFrontUpCornerPos.y = newCorner.y;

                m_TargetPos.z = 0.0f;

                // Update active page
                m_ActivePage.SetPageParameters(m_TargetPos, m_PageAngle);

                // Transform cut line points to world space
                Vector3 finalPoint1 = transform.TransformPoint(edgeVectLeft);
                Vector3 finalPoint2 = transform.TransformPoint(edgeVect);

                // Get various shadow tint margines
                float bottomShadow = 1.0f - m_ShadowIntensity;

                // Set shadow tint on various pages
                if (m_EPageSide == E_PageSide.E_PS_Left)
                {
                    // Negative touch, amount in interval [-1.0f, 1.0f]
                    float leftShadow = 
                        Mathf.Max(0.0f, -m_TargetPos.x * 0.4f / m_PageLength);

                    // E.g. page length 0.8 and x -0.4 give leftShadow 0.2. activePageIntensity is
                    // the smaller of 0.1 (defaults) and 1 - x/L, e.g. x 0.76 gives 0.05.
                    float activePageIntensity =
                        Mathf.Min(m_ShadowIntensityMax - m_ShadowIntensity,
                                  1.0f - m_TargetPos.x / m_PageLength);
                      
                    m_NewPage.CutPage(PageBase.E_PageCut.E_PC_Right, finalPoint1, finalPoint2, 0.0f,
                        bottomShadow - activePageIntensity, bottomShadow);

                    m_LeftPage.CutPage(PageBase.E_PageCut.E_PC_Left, finalPoint1, finalPoint2, leftShadow,
                        bottomShadow - activePageIntensity, bottomShadow);

                    m_ActivePage.CutPage(PageBase.E_PageCut.E_PC_Left, finalPoint1, finalPoint2, 0.0f,
                        bottomShadow - activePageIntensity, bottomShadow);

                    // Turning back from left page 1 uncovers the background, so it is cut as well
                    // and the active page takes the 1.5× tint of the closed right page.
                    if (m_LeftPageIndex == 1)
                    {
                        float sfToLeft =
                            Mathf.Min(m_ShadowIntensityMax - (1.0f - bottomShadow * 1.5f),
                                  1.0f - m_TargetPos.x / m_PageLength);

                        m_ActivePage.SetShadowIntensityValue(bottomShadow * 1.5f - sfToLeft,
                                                             bottomShadow * 1.5f);

                        m_BookBackground.CutPage(finalPoint1, finalPoint2);
                    }
                }
                else
                {
                    // Positive input, amount in interval [-1.0f, 1.0f]
                    float rightShadow =
                        Mathf.Max(0.0f, m_TargetPos.x * 0.4f /  m_PageLength);
                    
                    // Mirrors the left case with x negated; e.g. x 0.4 on page length 0.8 gives
                    // rightShadow 0.2.
                    float activePageIntensity =
                        Mathf.Min(m_ShadowIntensityMax - m_ShadowIntensity,
                                  1.0f - -m_TargetPos.x / m_PageLength);

                    m_NewPage.CutPage(PageBase.E_PageCut.E_PC_Left, finalPoint1, finalPoint2,
                        0.0f, bottomShadow - activePageIntensity,
                        bottomShadow);

                    m_RightPage.CutPage(PageBase.E_PageCut.E_PC_Right, finalPoint1, finalPoint2,
                        rightShadow, bottomShadow - activePageIntensity,
                        bottomShadow);

                    m_ActivePage.CutPage(PageBase.E_PageCut.E_PC_Right, finalPoint1, finalPoint2,
                        0.0f, bottomShadow - activePageIntensity,
                        bottomShadow);

                    // From the closed book the right page keeps the 1.5× closed tint.
                    if (m_LeftPageIndex == -1)
                    {
                        m_RightPage.SetShadowIntensityValue(bottomShadow * 1.5f, bottomShadow * 1.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the resize button near the right-up corner, 3.5% of the height down and 2% right,
    /// lifted by four m_ZBufferFix steps and rotated by the book tilt, then shifts its tap place
    /// horizontally to match and enlarges it as the book shrinks: 1 + max(0, 1 - 1.3·s), e.g. 1.74
    /// at s 0.2 and 1 from s about 0.77 up.
    /// </summary>
    void UpdateResizeHelper()
    {
        // Update resize button
        m_TransformResizeHelper = m_BookCorners[5] + m_ZBufferFix * 4.0f;
        m_TransformResizeHelper.y -= m_BookHeight * 0.035f;
        m_TransformResizeHelper.x += m_BookHeight * 0.02f;

        Quaternion xRotation = Quaternion.Euler(0.0f, 0.0f, BOOK_ROTATION_Z);
        m_TransformResizeHelper = (xRotation * m_TransformResizeHelper);
        
        m_TapPlacesManager.SetTapPlaceShift(TapPlacesManager.E_TapPlaceType.MovePlace,
                                            new Vector2(m_TransformResizeHelper.x - m_BookCorners[5].x, 0.0f));
        m_TapPlacesManager.SetTapPlaceScale(TapPlacesManager.E_TapPlaceType.MovePlace,
                                            1.0f + Mathf.Max(0.0f, 1.0f - m_ActualScale * 1.3f));

        // For debugging
        if (m_CanRenderDebugDraw)
        {
            m_TapPlacesManager.DebugRender(transform.localToWorldMatrix);
        }
    }

    /// <summary>
    /// Same placement as UpdateResizeHelper for the close button, with two depth steps instead of
    /// four.
    /// </summary>
    void UpdateCloseBook()
    {
        // Update close button
        m_TransformCloseBook = m_BookCorners[5] + m_ZBufferFix * 2.0f;
        m_TransformCloseBook.y -= m_BookHeight * 0.035f;
        m_TransformCloseBook.x += m_BookHeight * 0.02f;

        Quaternion xRotation = Quaternion.Euler(0.0f, 0.0f, BOOK_ROTATION_Z);
        m_TransformCloseBook = (xRotation * m_TransformCloseBook);
        
        m_TapPlacesManager.SetTapPlaceShift(TapPlacesManager.E_TapPlaceType.ClosePlace,
                                            new Vector2(m_TransformCloseBook.x - m_BookCorners[5].x, 0.0f));
        m_TapPlacesManager.SetTapPlaceScale(TapPlacesManager.E_TapPlaceType.ClosePlace,
                                            1.0f + Mathf.Max(0.0f, 1.0f - m_ActualScale * 1.3f));

        // For debugging
        if (m_CanRenderDebugDraw)
        {
            m_TapPlacesManager.DebugRender(transform.localToWorldMatrix);
        }
    }

    /// <summary>
    /// Ignored while the book rescales.
    /// </summary>
    public void SwitchZOrder()
    {
        if(!m_BookTransformation)
        {
            m_ZOrderTop = !m_ZOrderTop;
        }
    }

    public bool IsInFront()
    {
        return m_ZOrderTop;
    }

    // Used to decide which tap place lies under the given screen position
    public TapPlacesManager.E_TapPlaceType IsPosOnBook(Vector2 inPos)
    {
        // Takes pixel coordinates and normalizes them, unlike SetInput which expects normalized
        // ones. The point goes to the book plane, minus the book translation, onto the plane's
        // depth in camera space, to world and into book-local space before the hit test.
        Vector3 screenPos = new Vector3(inPos.x / Screen.width, inPos.y / Screen.height);
        screenPos = ScreenToBookPlane(screenPos);
        screenPos -= m_TransformBook;

        // Use camera as screen
        screenPos.z = transform.parent.localPosition.z;        
        screenPos = m_Camera.transform.TransformPoint(screenPos);
        
        // Convert to local point
        screenPos = transform.InverseTransformPoint(screenPos);

        TapPlacesManager.E_TapPlaceType tapPlaceType =
            m_TapPlacesManager.GetTapPlaceType(screenPos);

        return(tapPlaceType);
    }

    /// <summary>
    /// Feeds one touch sample in viewport coordinates (0 to 1). It counts as valid when a touch is
    /// already running, when a press starts on any tap place other than BookRightTouch, or when the
    /// finger moves from BookRightTouch onto PageRight; the return is also true when the previous
    /// hit was BookRightTouch. The flag is cleared each frame, so a sample must arrive every frame
    /// the finger stays down; a frame without one reads as a release.
    /// </summary>
    public bool SetInput(Vector3 inPos, bool inInputStart)
    {
        // Get screen position
        inPos = ScreenToBookPlane(inPos);
        inPos -= m_TransformBook;

        m_TouchInfo.m_Pos = inPos;

        // Use camera as screen
        inPos.z = transform.parent.localPosition.z;
        m_TouchInfo.m_PosLocal = m_Camera.transform.TransformPoint(inPos);

        // Convert to local point
        m_TouchInfo.m_PosLocal = transform.InverseTransformPoint(m_TouchInfo.m_PosLocal);

        //Check that touch is in valid area for current page size
        TapPlacesManager.E_TapPlaceType lastRequest = m_TapPlacesManager.GetLastRequestResult();
        TapPlacesManager.E_TapPlaceType retRequest =
            m_TapPlacesManager.GetTapPlaceType(m_TouchInfo.m_PosLocal);

        // Allow position gathering only if only touch was registered, not click
        m_TouchInfo.m_IsValidScreenPos =
            m_TouchInfo.m_IsTouch ||
            ((retRequest != TapPlacesManager.E_TapPlaceType.None &&
             retRequest != TapPlacesManager.E_TapPlaceType.BookRightTouch) &&
             inInputStart) ||
            (lastRequest == TapPlacesManager.E_TapPlaceType.BookRightTouch &&
             retRequest == TapPlacesManager.E_TapPlaceType.PageRight);

        return(m_TouchInfo.m_IsValidScreenPos ||
               lastRequest == TapPlacesManager.E_TapPlaceType.BookRightTouch);
    }

    /// <summary>
    /// Ages the touch: a new press resets speed and start, speed is re-sampled every 80 ms, e.g.
    /// 0.05 moved over 0.1 s gives 0.5 per second, and m_IsTouch follows the validity flag, which
    /// is then cleared.
    /// </summary>
    void ScanAndConvertInputPosition(ref S_TouchInput outTouchInput)
    {
        if (outTouchInput.m_IsValidScreenPos)
        {
            // Init speed on button press
            if (!outTouchInput.m_IsTouch)
            {
                outTouchInput.m_Speed = Vector3.zero;
                outTouchInput.m_StartPos = outTouchInput.m_Pos;
                outTouchInput.m_TimeSum = 0.0f;
            }          

            // Increment sum of times
            outTouchInput.m_TimeSum += Time.deltaTime;

            // The work, each 80ms sample offset
            if (0.08f < outTouchInput.m_TimeSum)
            {
                // Ae = (Ye - Ys), T = Sigma(dt)
                Vector3 t = outTouchInput.m_Pos - outTouchInput.m_StartPos;
                outTouchInput.m_Speed = t / outTouchInput.m_TimeSum;

                // Reset saved values
                outTouchInput.m_TimeSum = 0.0f;
                outTouchInput.m_StartPos = outTouchInput.m_Pos;
            }

            // Set that we have touched on the book
            outTouchInput.m_IsTouch = true;
        }
        else
        {
            outTouchInput.m_IsTouch = false;
        }

        // Reset for repeat
        outTouchInput.m_IsValidScreenPos = false;
    }

    /// <summary>
    /// Turns the touch into actions: continues a page drag, starts one after a small movement on a
    /// page half, cycles the scale on MovePlace, or runs the close animation on ClosePlace; without
    /// touch it releases the page to the nearer rest corner. Last, m_DesiredPos is smoothed into
    /// m_TargetPos.
    /// </summary>
    void ProcessInput()
    {
        // Currently editable pages will be sewed and position will be computed
        ScanAndConvertInputPosition(ref m_TouchInfo);

        // Process only if user is on book, otherwise clear portions of page gradient
        if (m_TouchInfo.m_IsTouch &&
            !m_TapVirtual)
        {
            // This work can be done either at background or at finger position
            Vector3 touchPos = m_TouchInfo.m_PosLocal;

            // Research action
            if(!m_Tap)
            {
                m_ETapPlaceType =
                    m_TapPlacesManager.GetTapPlaceType(touchPos);
            }
    
            // In drag active page
            if (m_TargetPosLock && !m_BookTransformation && !m_TapVirtual)
            {
                // Position switch
                if(m_T0_Bisector.y > m_BookHeight * 0.5f ||
                   m_T0_Bisector.y < m_BookHeight * -0.5f)
                {
                    // When the fold's midpoint leaves the page's height band, the other horizontal
                    // edge becomes the dragged one.
                    SwitchPageVerticalConstraints();
                }

                // The finger position is moved back along the page's outer edge, away from the
                // opposite corner, by the grab offset, so the corner lands where the grabbed point
                // needs it.
                m_DesiredPos = touchPos;
                
                // Correct position by Apex finger position fix
                Vector2 posLessFix = new Vector2(m_TargetPos.x, m_TargetPos.y);
                
                // Page direction vector
                Vector2 newVec = (m_PageFrontUpCornerPos - posLessFix).normalized;
                
                // Correct position by finger offset
                Vector2 correctionTo = new Vector2(m_DesiredPos.x, m_DesiredPos.y);

                if(m_CanRenderDebugDraw)
                {
                    Debug.DrawLine(transform.TransformPoint(correctionTo), 
                                   transform.TransformPoint(new Vector2(m_DesiredPos.x, m_DesiredPos.y)), 
                                   Color.magenta);
                }

                // Correct
                correctionTo -= newVec * m_TargetPosOfsetY;

                // Set result
                m_DesiredPos = new Vector3(correctionTo.x, correctionTo.y);

                m_ActivePage.SetVisible(true);
            }
            else                 
            {
                // Change to second animated state
                if (!m_Tap && !m_TapVirtual &&
                   (m_ETapPlaceType == TapPlacesManager.E_TapPlaceType.PageLeft ||
                    m_ETapPlaceType == TapPlacesManager.E_TapPlaceType.PageRight))
                {
                    // Check that book is in right interlevel animation -> deactivate
                    // book transformation and dragging action
                    if(!m_BookTransformation && !m_ProcessBook)
                    {
                        // Avoid miss-calls
                        if(m_TapStartPos.sqrMagnitude < 0.001f)
                        {
                            m_TapStartPos = touchPos;
                        }
                        else if((m_TapStartPos - touchPos).sqrMagnitude >
                                (m_BookHeight * 0.002f))
                        {
                            m_CanTap = true;
                            m_TapStartPos = Vector3.zero;
                        }

                        if(m_CanTap)
                        {
                            m_ActivePage.SetVisible(false);
                            m_TargetPosOfsetY = 0.0f;
                            Vector3 tapCenter = touchPos;
                            
                            // The book centre is the origin, so the signs pick the quadrant.
                            if(tapCenter.x > 0.0f)
                            {
                                m_EPageSide = E_PageSide.E_PS_Right;
                            }
                            else
                            {
                                m_EPageSide = E_PageSide.E_PS_Left;
                            }
                            
                            if(tapCenter.y > 0.0f)
                            {
                                m_EPageHeight = E_PageHeight.E_PH_Top;
                            }
                            else
                            {
                                m_EPageHeight = E_PageHeight.E_PH_Bottom;
                            }
                            
                            // Change target position offset according to touch position
                            m_TargetPosOfsetY = Mathf.Clamp(tapCenter.y, m_BookHeight * -0.5f, m_BookHeight * 0.5f) - m_BookHeight * -0.5f;
                            // Offset from the dragged edge: height 0.6 and y 0.1 give 0.4 from the
                            // bottom edge, then 0.2 because the top edge is the dragged one.
                            if(m_EPageHeight == E_PageHeight.E_PH_Top)
                            {
                                m_TargetPosOfsetY = m_BookHeight - m_TargetPosOfsetY;
                            }                        
                            
                            // Orientation must match the new corner before StartPageFlip and
                            // before m_EB_EdgeBottomPos is read.
                            PrepareBookOrientation();

                            bool bStart = false;
                            // Turn to right
                            if (m_EPageSide == E_PageSide.E_PS_Left)
                            {
                                // Dragging on the left half turns back, so the new page covers the
                                // left half.
                                bStart = StartPageFlip(true);

                                m_NewPage.transform.localPosition =
                                    (m_BookCorners[0] + m_BookCorners[2]) * 0.5f + m_ZBufferFix;
                            }
                            else
                            {
                                bStart = StartPageFlip(false);

                                m_NewPage.transform.localPosition =
                                    (m_BookCorners[3] + m_BookCorners[4]) * 0.5f + m_ZBufferFix;
                            }

                            // The page starts at rest at the dragged corner, locked for dragging,
                            // with the start sound.
                            if (bStart)
                            {
                                m_DesiredPos = m_EB_EdgeBottomPos;
                                m_DesiredPosLast = m_DesiredPos;
                                m_TargetPos = m_DesiredPos;

                                m_TargetPosLock = true;
                                m_ProcessBook = true;

                                if (null != m_SoundPaperStart)
                                {
                                    audio.timeSamples = 0;
                                    audio.volume = Options.Instance.VolumeSound;
                                    audio.loop = false;
                                    audio.clip = m_SoundPaperStart;
                                    audio.Play();
                                    m_SoundSetVolume = true;
                                    m_SoundLoopStop = false;
                                    m_SoundTargetPos = m_TargetPos;
                                }
                            }
                        }
                    }
                }
                else if(m_ETapPlaceType == TapPlacesManager.E_TapPlaceType.MovePlace)
                {
                    // Each press cycles the preset once, since m_BookTransformation stays set
                    // until the finger lifts.
                    if(!m_Tap && !m_BookTransformation)
                    {
                        m_BookTransformation = true;

                        {
                            // Change to next animated state
                            switch(m_EBookScale)
                            {
                                case E_BookScale.Small:
                                {
                                    SetBookScale(E_BookScale.Scale1);                            
                                }
                                break;
                            case E_BookScale.Scale1:
                            {
                                SetBookScale(E_BookScale.Big);
                            }
                                break;
                            case E_BookScale.Big:
                            {
                                SetBookScale(E_BookScale.Small);                            
                            }
                                break;
                            default:                  
                                break;
                            }
                        }
                    }
                }
                else if (m_ETapPlaceType == TapPlacesManager.E_TapPlaceType.ClosePlace &&
                        !m_TapVirtual)
                {
                    // Close drives a backward turn from left page 1 without a finger. The desired
                    // corner is set past the right edge; on the next frame, with m_TapVirtual set,
                    // the release path snaps it to the right rest corner and PageFlipping finishes
                    // the turn at index -1.
                    m_ActivePage.SetVisible(false);
                    m_TargetPosOfsetY = 0.0f;

                    m_EPageSide = E_PageSide.E_PS_Left;
                    m_EPageHeight = E_PageHeight.E_PH_Bottom;
                    
                    PrepareBookOrientation();

                    m_TapVirtual = true;
                    // Forcing index 1 makes the turn end at -1, the closed book, from any spread.
                    m_LeftPageIndex = 1;
                    if (ManualChapter != null)
                    {
                        ManualChapter.leftPageIndex = m_LeftPageIndex;
                    }
                    // Close book on it
                    bool bStart = StartPageFlip(true);
                    m_NewPage.transform.localPosition =
                        (m_BookCorners[0] + m_BookCorners[2]) * 0.5f + m_ZBufferFix;

                    if (bStart)
                    {
                        m_DesiredPos = m_EB_EdgeBottomPos;
                        m_DesiredPosLast = m_DesiredPos;
                        m_TargetPos = m_DesiredPos;

                        m_TargetPosLock = true;
                        m_ProcessBook = true;

                        m_DesiredPos.x += m_BookWidth * 1.1f;
                        m_DesiredPos.y += m_BookHeight * 0.2f;

                        if (null != m_SoundPaperStart)
                        {
                            audio.timeSamples = 0;
                            audio.volume = Options.Instance.VolumeSound;
                            audio.loop = false;
                            audio.clip = m_SoundPaperStart;
                            audio.Play();
                            m_SoundSetVolume = true;
                            m_SoundLoopStop = false;
                            m_SoundTargetPos = m_TargetPos;
                        }
                    }
                    else
                    {
                        // Without a started flip the virtual state is dropped at once.
                        m_TapVirtual = false;
                    }
                }
            }

            if (m_CanTap)
            {
                m_Tap = true;
            }
        }
        else
        {
            // No touch: reset the press state and release any held page.
            m_CanTap = false;
            m_TapStartPos = Vector3.zero;

            m_SoundLoopStop = true;
            m_BookTransformation = false;
            m_Tap = false;

            if(!m_TouchInfo.m_IsTouch)
            {
                m_TapVirtual = false;
            }

            // The page falls to the rest corner nearer in x: with page length 0.8, released on the
            // right side at x 0.1 it falls back, at -0.1 it turns. A forward turn blocked by the
            // assembly state falls back regardless.
            if(m_TargetPosLock)
            {
                if (m_EPageSide == E_PageSide.E_PS_Right &&
                    ManualChapter != null &&
                    ManualChapter.leftPageIndex + 2 > ManualChapter.nextAssemblyPageIndex)
                {
                    m_DesiredPos = m_EB_EdgeBottomPos;
                }
                else if(Mathf.Abs(m_DesiredPos.x - m_EB_EdgeBottomPos.x) < 
                        Mathf.Abs(m_DesiredPos.x - m_EBL_EdgeBottomPos.x))
                {
                    m_DesiredPos = m_EB_EdgeBottomPos;
                }
                else
                {
                    m_DesiredPos = m_EBL_EdgeBottomPos;
                }
            }

            m_TargetPosLock = false;
        }

        // Compute target position
        m_TargetPos =
            m_DesiredPosLast + 
            (m_DesiredPos - m_DesiredPosLast) * Time.deltaTime * 
                Mathf.Min(m_PageSpeedFactor,
                    1.0f/Time.deltaTime);

        // Compute target linear velocity
        Vector3 tPosSpeed = m_TargetPos - m_DesiredPosLast;
        // Smoothing closes speed·dt of the gap per frame, e.g. speed 12 at 60 fps is 20%; the step
        // is then capped at five book widths per second, about 0.083 per frame for width 1 at 60
        // fps.
        float tPosMaxDist = 
            m_BookWidth * 5.0f * Time.deltaTime;

        // Page flip speed limiter
        if(tPosSpeed.magnitude > tPosMaxDist)
        {
            m_TargetPos = m_DesiredPosLast +
                (tPosSpeed.normalized * tPosMaxDist);
        }

        m_DesiredPosLast = m_TargetPos;

        // Sound source pan
        m_SoundPan = Mathf.Clamp(m_TargetPos.x / m_PageLength, -1.0f, 1.0f) * 0.9f;
    }

    /// <summary>
    /// Retargets the scale animation. Targets lie on the diagonal from the right-top corner: Small
    /// at the minimal scale, Big at full size, Scale1 halfway; a closed book uses about half the
    /// distance because only its right half shows. The start point is rebuilt from the current
    /// translation so the animation resumes from the present size: open, scale 0.5 and width 1.6
    /// give an x offset of -0.8, which ProcessBookTranformation reads back as 0.5.
    /// </summary>
    void SetBookScale(E_BookScale newScale)
    {
        m_EBookScale = newScale;
        
        Vector3 minorStep = Vector3.zero;
        Vector3 majorStep = Vector3.zero;

        // Fit current position, because interpolation can start only near zero scale X
        if(m_LeftPageIndex == -1)
        {
            majorStep = m_RTCornerPosition + m_DiagonalDirection * m_DiagonalLenght * 0.51f;
            minorStep = m_RTCornerPosition + m_DiagonalDirection * m_DiagonalLenght * m_BookMinimalScale * 0.49f;
        }
        else
        {
            majorStep = m_RTCornerPosition + m_DiagonalDirection * m_DiagonalLenght * 1.02f;
            minorStep = m_RTCornerPosition + m_DiagonalDirection * m_DiagonalLenght * m_BookMinimalScale * 0.99f;
        }

        m_LBCornerPositionShift = m_TransformBook - m_BookShift;
        m_LBCornerPositionShift.y -= m_BookHeight * m_ActualScale * 0.5f;
        m_LBCornerPositionShift.x -= ((0 < m_LeftPageIndex) ? m_PageLength * m_ActualScale : 0.0f);
        
        // Clean current position
        m_BCornerPositionLast = m_LBCornerPositionShift;
        
        switch(m_EBookScale)
        {
        case E_BookScale.Small:
            {
                m_BCornerPosition = minorStep;
            }
            break;
        case E_BookScale.Scale1:
            {
                m_BCornerPosition = minorStep + (majorStep - minorStep) * 0.5f;
            }
            break;
        case E_BookScale.Big:
            {
                m_BCornerPosition = majorStep;
            }
            break;
        default:
            break;
        }

        m_TouchInfo.m_Speed     = Vector2.zero;
    }

    /// <summary>
    /// Swaps the dragged corner to the other edge of the same page side: the grab offset is
    /// measured from the new edge, the former opposite corner becomes the target, and
    /// m_DesiredPosLast follows so smoothing does not jump; orientation is rebuilt for the new
    /// corner.
    /// </summary>
    void SwitchPageVerticalConstraints()
    {
        m_TargetPosOfsetY = m_BookHeight - m_TargetPosOfsetY;
        if(m_EPageHeight == E_PageHeight.E_PH_Top)
        {
            m_EPageHeight = E_PageHeight.E_PH_Bottom;
        }
        else
        {
            m_EPageHeight = E_PageHeight.E_PH_Top;
        }

        Vector3 lastFrontCornerPos =
            new Vector3(m_PageFrontUpCornerPos.x, m_PageFrontUpCornerPos.y);

        m_PageFrontUpCornerPos = new Vector2(m_TargetPos.x, m_TargetPos.y);
        m_TargetPos = lastFrontCornerPos;
        m_DesiredPosLast = m_TargetPos;

        PrepareBookOrientation();
    }

    /// <summary>
    /// Picks the control corner and rest points for the current side and height: a top-left drag
    /// rests at left-up and lands at right-up, a bottom-right drag rests at right-down and lands at
    /// left-down, and so on. Both circle centres lie on the spine, the bottom-named one on the
    /// dragged edge.
    /// </summary>
    void PrepareBookOrientation()
    {
        if(m_EPageHeight == E_PageHeight.E_PH_Top)
        {
            m_ST_TopMidpoint = m_BookCorners[2];
            m_SB_BottomMidpoint = m_BookCorners[3];

            if(m_EPageSide == E_PageSide.E_PS_Left)
            {
                m_ActivePage.SetControlCorner(ActivePage.E_ControlCorner.E_CC_TL);

                m_EB_EdgeBottomPos = m_BookCorners[0];
                m_EBL_EdgeBottomPos = m_BookCorners[5];
            }
            else
            {
                m_ActivePage.SetControlCorner(ActivePage.E_ControlCorner.E_CC_TR);

                m_EB_EdgeBottomPos = m_BookCorners[5];
                m_EBL_EdgeBottomPos = m_BookCorners[0];
            }
        }
        else
        {
            m_ST_TopMidpoint = m_BookCorners[3];
            m_SB_BottomMidpoint = m_BookCorners[2];

            if(m_EPageSide == E_PageSide.E_PS_Left)
            {
                m_ActivePage.SetControlCorner(ActivePage.E_ControlCorner.E_CC_BL);

                m_EB_EdgeBottomPos = m_BookCorners[1];
                m_EBL_EdgeBottomPos = m_BookCorners[4];
            }
            else
            {
                m_ActivePage.SetControlCorner(ActivePage.E_ControlCorner.E_CC_BR);

                m_EB_EdgeBottomPos = m_BookCorners[4];
                m_EBL_EdgeBottomPos = m_BookCorners[1];
            }
        }        
    }

    /// <summary>
    /// Gives a page the finished paper (texture 1) when its index is at or below the chapter's
    /// finished page and it has any required parts, otherwise paper 0. The finished paper comes
    /// through a delayed coroutine while the object is active, since StartCoroutine needs an active
    /// object; when inactive, paper 0 is set. E.g. finished 4: page 3 with parts gets finished
    /// paper, page 2 without parts stays plain.
    /// </summary>
    void SetPaperByStatusInGame(int pageIndex,
                                Material material)
    {
        bool isPageFinished = false;

        if (ManualChapter != null)
        {
            int pageReqPartsCount = 0;

            if (pageIndex >= 0 && pageIndex < ManualChapter.Pages.Count)
            {
                pageReqPartsCount += 
                    ManualChapter.Pages[pageIndex].RequiredParts.Count +
                    ManualChapter.Pages[pageIndex].RequiredMultiParts.Count;
            }

            if (pageIndex <= ManualChapter.finishedPageIndex &&
                0 < pageReqPartsCount)
            {
                isPageFinished = true;
            }
        }

        if(isPageFinished)
        {
            if(gameObject.activeSelf)
            {
                StartCoroutine(WaitForPaperTexture(m_WaitTimeToPlacePTexture, material));
                m_WaitTimerToPlacePTexture = m_WaitTimeToPlacePTexture;
            }
            else
            {
                material.SetTexture("_MainTex", m_PaperTextures[0]);
            }
        }
        else
        {
            material.SetTexture("_MainTex", m_PaperTextures[0]);
        }
    }

    /// <summary>
    /// Loads textures for a drag starting at the current spread and returns whether it may begin. A
    /// closed book turns only forward: the active page shows texture 1, the new page texture 2. An
    /// open book turns back from any spread and forward unless on the last one; with 7 textures
    /// left 5 is last, while left 3 shows 5 on the active and 6 on the new page. Page shadows are
    /// reset at the end.
    /// </summary>
    bool StartPageFlip(bool inMoveFromLeft)
    {
        bool bStarted = false;
        Material mtrl = null;
        // Fewer than three textures means a cover only: nothing turns and the cover is shown
        // alone.
        if(m_PageTextures.Length < 3)
        {
            bStarted = false;

            // Deactivate visibility of background page
            m_LeftPage.SetVisible(false);
            m_RightPage.SetVisible(true);
            m_NewPage.SetVisible(false);
            m_ActivePage.SetVisible(false);

            m_LeftPageIndex = -1;
            if (ManualChapter != null)
            {
                ManualChapter.leftPageIndex = m_LeftPageIndex;
            }

            Material right =
                m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;

            right.SetTexture("_MainTex", null);
            right.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);
        }
        else if (m_LeftPageIndex == -1)
        {
            // Deactivate left page
            m_LeftPage.SetVisible(false);
            m_RightPage.SetVisible(true);
            
            // Unbind new page
            m_NewPage.SetVisible(false);

            // Left page
            mtrl = m_LeftPage.GetComponent<MeshRenderer>().sharedMaterial;
            // From closed, the left half is preloaded with texture 1, the page that becomes left
            // after the turn.
            mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 2]);
            SetPaperByStatusInGame(m_LeftPageIndex + 2, mtrl);

            // Right page
            mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;
            mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);
            mtrl.SetTexture("_MainTex", null);

            // Set textures
            mtrl = m_ActivePage.GetComponent<MeshRenderer>().sharedMaterial;
            SetPaperByStatusInGame(m_LeftPageIndex + 2, mtrl);
            mtrl.SetTexture("_Overlay",
                            m_PageTextures[m_LeftPageIndex + 2]);

            mtrl = m_NewPage.GetComponent<MeshRenderer>().sharedMaterial;
            SetPaperByStatusInGame(m_LeftPageIndex + 3, mtrl);
            mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 3]);

            // Activate present pages
            if(!inMoveFromLeft)
            {
                m_ActivePage.SetVisible(true);

                bStarted = true;
                m_NewPage.SetVisible(true);
            }
        }
        else
        {
            bStarted = false;

            // Fix left index position
            if(m_PageTextures.Length - 2 > m_LeftPageIndex ||
               inMoveFromLeft)
            {
                bStarted = true;
                m_LeftPage.SetVisible(true);
                m_RightPage.SetVisible(true);
                m_NewPage.SetVisible(false);
                
                // Set textures
                if(!m_TapVirtual)
                {
                    mtrl = m_LeftPage.GetComponent<MeshRenderer>().sharedMaterial;
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex]);
                    SetPaperByStatusInGame(m_LeftPageIndex, mtrl);
                    
                    mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);
                    SetPaperByStatusInGame(m_LeftPageIndex + 1, mtrl);
                }

                m_ActivePage.SetVisible(true);
                if(inMoveFromLeft)
                {
                    // Turning back from left page 1 shows texture 0, the cover, on the active page
                    // without paper, and the close button is disabled.
                    if(m_LeftPageIndex != 1)
                    {
                        m_NewPage.SetVisible(true);

                        mtrl = m_NewPage.GetComponent<MeshRenderer>().sharedMaterial;
                        mtrl.SetTexture("_MainTex", m_PaperTextures[0]);
                        SetPaperByStatusInGame(m_LeftPageIndex - 2, mtrl);
                        mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex - 2]);

                        mtrl = m_ActivePage.GetComponent<MeshRenderer>().sharedMaterial;
                        SetPaperByStatusInGame(m_LeftPageIndex - 1, mtrl);
                    }
                    else  // m_LeftPageIndex == 1
                    {
                        m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.ClosePlace, false);

                        mtrl = m_ActivePage.GetComponent<MeshRenderer>().sharedMaterial;
                        mtrl.SetTexture("_MainTex", null);
                    }

                    // Going back, the turning sheet shows the previous right page, left - 1.
                    mtrl.SetTexture("_Overlay", 
                                    m_PageTextures[m_LeftPageIndex - 1]);
                }
                else if(m_PageTextures.Length - 2 != m_LeftPageIndex)
                {
                    m_NewPage.SetVisible(true);

                    mtrl = m_NewPage.GetComponent<MeshRenderer>().sharedMaterial;
                    SetPaperByStatusInGame(m_LeftPageIndex + 3, mtrl);
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 3]);

                    mtrl = m_ActivePage.GetComponent<MeshRenderer>().sharedMaterial;
                    SetPaperByStatusInGame(m_LeftPageIndex + 2, mtrl);
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 2]);
                }
            }
        }

        // Restore shadow
        m_NewPage.Reset();
        m_LeftPage.Reset();
        m_RightPage.Reset();
        m_ActivePage.Reset();

        return(bStarted);
    }

    /// <summary>
    /// Applies a finished turn, or redraws the current spread when inSwitchPage is false; the page
    /// part runs only while m_LeftPageIndex is below the last texture index. A switch moves two
    /// back on the left side (not below -1) or two forward on the right side (not past the last
    /// index). Then the chapter's reached and left indices are updated, parts are refreshed when
    /// the chapter opens from closed or an awaited left page is reached, and PageWasTurned is
    /// raised.
    /// </summary>
    public void FinishPageFlip(bool inSwitchPage)
    {
        // Left plan index
        if (m_PageTextures.Length - 1 > m_LeftPageIndex)
        {
            // Process only update of button
            m_ProcessBook = false;

            m_Tap = false;
            
            Material mtrl = null;
            // We have just two page plans to show?
            if(m_PageTextures.Length < 3)
            {
                // Deactivate visibility of background page
                m_LeftPage.SetVisible(false);
                m_RightPage.SetVisible(true);
                m_NewPage.SetVisible(false);
                m_ActivePage.SetVisible(false);
                
                // Deactivate visibility
                m_ActivePage.transform.localPosition = 
                    m_RightPage.transform.localPosition * 10.0f;

                // Always a right page
                m_LeftPageIndex = -1;
                if (ManualChapter != null)
                {
                    ManualChapter.leftPageIndex = m_LeftPageIndex;
                }

                mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;

                mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);

                m_BookBackground.ResetShadow(false);

                m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.PageLeft, false);
                m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.BookLeft, false);
            }
            else
            {
                if(inSwitchPage)
                {
                    if(m_EPageSide == E_PageSide.E_PS_Left)
                    {
                        // E.g. left 1 turned back gives -1, the closed book.
                        m_LeftPageIndex -= 2;
                        if(m_LeftPageIndex < 0)
                        {
                            m_LeftPageIndex = -1;
                        }
                    }
                    else
                    {
                        // Leaving the closed state resets the right page's 1.5× tint to the open
                        // tint.
                        if(m_LeftPageIndex == -1)
                        {
                            // From shading
                            float rightShadow = (1.0f - m_ShadowIntensity);
                            m_RightPage.SetShadowIntensityValue(rightShadow,
                                                                rightShadow);
                            m_RightPage.ClearReset();
                        }

                        // E.g. -1 turned forward gives 1.
                        m_LeftPageIndex += 2;
                        if(m_LeftPageIndex >= m_PageTextures.Length - 1)
                        {
                            m_LeftPageIndex = m_PageTextures.Length - 1;
                        }
                    }
                }
                
                // Logic switch
                if(m_LeftPageIndex == -1)
                {
                    // Deactivate visibility of background page
                    m_LeftPage.SetVisible(false);
                    m_RightPage.SetVisible(true);
                    m_NewPage.SetVisible(false);
                    
                    mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;

                    mtrl.SetTexture("_MainTex", null);
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);
                    
                    float rightShadow = (1.0f - m_ShadowIntensity);

                    m_RightPage.SetShadowIntensityValue(rightShadow * 1.5f, rightShadow * 1.5f);
                    m_RightPage.ClearReset();

                    // Duplicate on active page
                    m_ActivePage.SetShadowIntensityValue(rightShadow * 1.5f, rightShadow * 1.5f);
                    m_ActivePage.ClearReset();
                    // The hidden active page is also moved to ten times the right page's offset.
                    m_ActivePage.SetVisible(false);
                    
                    // Deactivate visibility
                    m_ActivePage.transform.localPosition = 
                        m_RightPage.transform.localPosition * 10.0f;

                    // Background
                    m_BookBackground.ResetShadow(false);
                    
                    m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.PageLeft, false);
                    m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.BookLeft, false);
                }
                else
                {
                    m_LeftPage.SetVisible(true);
                    m_RightPage.SetVisible(true);
                    m_NewPage.SetVisible(false);
                    
                    // Set textures
                    mtrl = m_LeftPage.GetComponent<MeshRenderer>().sharedMaterial;

                    SetPaperByStatusInGame(m_LeftPageIndex, mtrl);
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex]);

                    mtrl = m_RightPage.GetComponent<MeshRenderer>().sharedMaterial;
                    mtrl.SetTexture("_Overlay", m_PageTextures[m_LeftPageIndex + 1]);
                    SetPaperByStatusInGame(m_LeftPageIndex + 1, mtrl);
                    
                    m_ActivePage.SetVisible(false);
   
                    // Background
                    m_BookBackground.ResetShadow(true);
                                        
                    // An open spread enables the left-page, left-book and close tap places; the
                    // closed layout disables the first two.
                    m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.PageLeft, true);
                    m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.BookLeft, true);
                    m_TapPlacesManager.ActiveTapPlace(TapPlacesManager.E_TapPlaceType.ClosePlace, true);
                }
            }
            
            // Restore shadow
            m_NewPage.Reset();
            m_LeftPage.Reset();
            m_RightPage.Reset();
            m_ActivePage.Reset();
        }

        // Runs even when the page part was skipped, so the button follows the current scale.
        UpdateResizeHelper();

        if (ManualChapter != null)
        {
            // reachedPageIndex keeps the furthest left page seen; RefreshRequiredParts compares
            // odd next pages against it.
            ManualChapter.reachedPageIndex =
                Mathf.Max(m_LeftPageIndex, ManualChapter.reachedPageIndex);

            // Opening a chapter from closed replaces the base-part-only list with the next page's
            // parts.
            if(ManualChapter.leftPageIndex == -1 &&
               ManualChapter.leftPageIndex != m_LeftPageIndex)
            {
                RefreshRequiredParts(false);
            }
            ManualChapter.leftPageIndex = m_LeftPageIndex;
        }

        if(null != PageWasTurned)
        {
            PageWasTurned(m_LeftPageIndex);
        }

       // Reaching the awaited spread publishes its parts with put-back allowed and clears the
       // wait.
       if(INVALID_CHECK_LEFT_PAGE_INDEX != m_LeftPageIndexToNextChapter &&
           m_LeftPageIndex == m_LeftPageIndexToNextChapter)
        {
            RefreshRequiredParts(true);

            m_LeftPageIndexToNextChapter =
                INVALID_CHECK_LEFT_PAGE_INDEX;
        }
    }

    /// <summary>
    /// Scene-view drawing of the constraint circles, fold points, book outline, cut line and scale
    /// corner.
    /// </summary>
    void OnDrawGizmos()
    {
        // For debugging
        if (m_CanRenderDebugDraw &&
            null != m_ResizeHelper)
        {
            // Render top lock area
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.TransformPoint(m_ST_TopMidpoint), m_TopConstraintRadius);
            // Render bottom lock area
            Gizmos.DrawWireSphere(transform.TransformPoint(m_SB_BottomMidpoint), m_BottomConstraintRadius);
            
            Gizmos.DrawSphere(transform.TransformPoint(m_TargetPos), 0.025f);
            Gizmos.DrawSphere(transform.TransformPoint(m_T0_Bisector), 0.025f);
            Gizmos.DrawSphere(transform.TransformPoint(m_T1_Bisector), 0.025f);

            // Cutting code logic
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.TransformPoint(m_SB_BottomMidpoint), 0.025f);
            Gizmos.DrawSphere(transform.TransformPoint(m_ST_TopMidpoint), 0.025f);
            Gizmos.DrawSphere(transform.TransformPoint(m_EB_EdgeBottomPos), 0.025f);

            Gizmos.color = Color.white;
            Gizmos.DrawSphere(transform.TransformPoint(m_DesiredPos), 0.025f);
            Debug.DrawLine(transform.TransformPoint(m_SB_BottomMidpoint), 
                           transform.TransformPoint(m_TargetPos), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_TargetPos), 
                           transform.TransformPoint(m_EB_EdgeBottomPos), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_T0_Bisector), 
                           transform.TransformPoint(m_T1_Bisector), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_TargetPos), 
                           transform.TransformPoint(m_T1_Bisector), Color.white);

            Debug.DrawLine(transform.TransformPoint(m_BookCorners[0]), 
                           transform.TransformPoint(m_BookCorners[1]), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_BookCorners[1]), 
                           transform.TransformPoint(m_BookCorners[4]), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_BookCorners[4]), 
                           transform.TransformPoint(m_BookCorners[5]), Color.white);
            Debug.DrawLine(transform.TransformPoint(m_BookCorners[0]), 
                           transform.TransformPoint(m_BookCorners[5]), Color.white);

            Vector3 vect = (m_T0_Bisector - m_T1_Bisector).normalized;
            Vector3 edgeVect = m_T1_Bisector - vect * m_BookHeight * 2.0f;
            Vector3 edgeVectLeft = m_T0_Bisector + vect * m_BookHeight * 2.0f;
            Debug.DrawLine(transform.TransformPoint(edgeVectLeft), 
                           transform.TransformPoint(edgeVect), Color.yellow);

            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.TransformPoint(m_LBCornerPositionShift), 0.02f);
        }
    }
    #endregion
    /// <summary>
    /// Waits 10 to 15 s; if the book is still on the given spread or earlier, sends the turn hint,
    /// starts a pulse when none runs, and schedules itself again, so it repeats until the user
    /// moves past, the chapter is gone or it is stopped by name.
    /// </summary>
    System.Collections.IEnumerator CheckNextPageHint(int lastIndex)
    {
        m_TurnToNextPageHintShown = true;

        yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 15.0f));

        if (ManualChapter != null)
        {
            if (ManualChapter.leftPageIndex.Equals(lastIndex) ||
                ManualChapter.leftPageIndex < lastIndex)
            {
                if(null != HintNotify)
                {
                    HintNotify(5004, true, 0);

                    // Starts a pulse only when none is running (negative phase) or one is just
                    // starting.
                    if (m_PulseFactor < 0.00001f)
                    {
                        m_PulseFactor = 0.0f;
                    }
                }

                StartCoroutine("CheckNextPageHint", lastIndex);
            }
            else
            {
                m_TurnToNextPageHintShown = false;
            }
        }
        else
        {
            m_TurnToNextPageHintShown = false;
        }
    }

    void OptionsChanged(Options options)
    {
        audio.volume = options.VolumeSound;        
    }

    /// <summary>
    /// Sends the fully-scaled hint once after 10 to 13 s; Update stops it by name when the scale
    /// drops to 0.5 or below.
    /// </summary>
    System.Collections.IEnumerator CheckManualFullyScaled()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 13.0f));

        if (null != HintNotify)
        {
            HintNotify(5005, true, -1);
        }
    }

    /// <summary>
    /// Puts the finished paper (texture 1) on the material after the delay; delays up to 0.0001 s
    /// set it at once and yield one frame.
    /// </summary>
    System.Collections.IEnumerator WaitForPaperTexture(float waitTime,
                                                       Material material)
    {
        if(waitTime > 0.0001)
        {
            yield return new WaitForSeconds(waitTime);
            material.SetTexture("_MainTex", m_PaperTextures[1]);
        }
        else
        {
            material.SetTexture("_MainTex", m_PaperTextures[1]);
            yield return null;
        }
    }

    /// <summary>
    /// Also true for negative odd values, since -1 % 2 is -1 in C#.
    /// </summary>
    bool IsOdd(int value)
    {
        return !(value % 2 == 0);
    }
}
