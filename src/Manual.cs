/*
 * Puts a property facade over a Book found among the object's children and relays its events.
 * Awake finds the Book, registers this component with Game.Instance and subscribes to
 * screen-change events: the book is hidden when another screen opens and shown for the workbench.
 * Start subscribes to the Book's own events and re-raises them through public delegates, and
 * OnDestroy removes both sets of handlers. Most properties read or write Book fields directly, so
 * they need the Book found in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Manual:MonoBehaviour
{
	public delegate void PageWasTurnedDelegate(int leftPageIndex);
	public delegate void RequiredPartsDelegate(List<Part> parts, List<MultiPart> multiParts);
    public delegate void PageWasFinishedDelegate(bool leftPage, int finishedIndex);

    public PageWasTurnedDelegate PageWasTurned;
	public RequiredPartsDelegate RequiredParts;
    public PageWasFinishedDelegate PageWasFinished;

	public bool isShown { get { return m_Book.gameObject.activeSelf; } }
	public int LeftPageIndex
	{
		get { return m_Book.m_LeftPageIndex; }
		// Stores the value and clamps it to the last page-texture index. An even result is moved
		// down by one, with a floor of -1, so the stored index is always odd; then any page flip
		// is finished. With 10 textures, 4 becomes 3, 20 becomes 9 and 0 becomes -1.
		set
		{
			m_Book.m_LeftPageIndex = value;
			m_Book.m_LeftPageIndex = (m_Book.m_PageTextures.Length - 1 > m_Book.m_LeftPageIndex) ? m_Book.m_LeftPageIndex : m_Book.m_PageTextures.Length-1;
			if (m_Book.m_LeftPageIndex % 2 == 0)
			{
				m_Book.m_LeftPageIndex--;
				m_Book.m_LeftPageIndex = (-1 < m_Book.m_LeftPageIndex) ? m_Book.m_LeftPageIndex : -1;
			}
			m_Book.FinishPageFlip(false);
		}
	}

	public AssemblyManualContent ManualContent { get { return m_Book.ManualContent; } private set { } }
	public float relativeScale
	{
		// Maps the Book's scale from the range between its minimal scale and 1 onto 0 to 1; for
		// example, a minimal scale of 0.5 and an actual scale of 0.75 give 0.5.
		get { return (m_Book.m_ActualScale - m_Book.m_BookMinimalScale) / (1.0f - m_Book.m_BookMinimalScale); }
	}

	public bool isInFront
	{
		get { return m_Book.IsInFront(); }
	}

	public float actualScale
	{
		get { return m_Book.m_ActualScale; }
	}

	public float actualSlipAngle
	{
		get { return m_Book.actualSlipRotation; }
	}

	public float waitTimeToChangeTex
	{
		get { return m_Book.m_WaitTimeToPlacePTexture; }
		set { m_Book.m_WaitTimeToPlacePTexture = value; }
	}
	
	public Vector3 leftDownCornerW
	{
		get { return m_Book.transform.TransformPoint(m_Book.leftDownCorner); }
	}
	
	public Vector3 rightUpCornerW
	{
		get { return m_Book.transform.TransformPoint(m_Book.rightUpCorner); }
	}
	
	public Vector3 leftDownManualW
	{
		get { return m_Book.transform.TransformPoint(m_Book.leftDownBook); }
	}

	public int manualChapter
	{
		get
		{			
			return m_Book.manualChapterIndex;
		}
		set 
		{			
			m_Book.SetManualChapter(value);
		}
	}
	
	public int manualChaptersCount
	{
		get
		{
			// Returns 0 when the Book has no manual content.
			return (null != m_Book.ManualContent) ? m_Book.ManualContent.Chapters.Count : 0;
		}
	}

	public Book book
	{
		get { return m_Book; }
		private set { }
	}

	public List<Part> pageRequiredParts { get { return m_Book.pageRequiredParts;}}
	public List<MultiPart> pageRequiredMultiParts { get { return m_Book.pageRequiredMultiParts;}}

	Book m_Book;
	void Awake()
	{
		m_Book = GetComponentInChildren<Book>();
		// Registers itself only with a Book present; the handlers below are hooked whenever
		// Game.Instance exists.
		if (null != m_Book && null != Game.Instance)
		{
			Game.Instance.AssemblyManual = this;
		}

		if (null != Game.Instance)
		{
			Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
			Game.Instance.ShowPaintShop += OnShowPaintShop;
			Game.Instance.ShowStickerShop += OnShowStickerShop;
			Game.Instance.ShowWorkbench += OnShowWorkbench;
			Game.Instance.ShowGameMode += OnShowGameMode;
		}
	}

	void Start()
	{
		// Connects the Book's events to the handlers below, which re-raise them through this
		// component's delegates.
		m_Book.PageWasTurned += OnPageWasTurned;
		m_Book.RequiredParts += OnRequiredParts;
        m_Book.PageItemsAssembled += OnPageFinished;
        m_Book.HintNotify += OnHintNotify;
	}

	void OnDestroy()
	{
		// Uses the same null checks as Awake, so a missing Game.Instance or Book is tolerated at
		// teardown.
		if (null != Game.Instance)
		{
			Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
			Game.Instance.ShowPaintShop -= OnShowPaintShop;
			Game.Instance.ShowStickerShop -= OnShowStickerShop;
			Game.Instance.ShowWorkbench -= OnShowWorkbench;
			Game.Instance.ShowGameMode -= OnShowGameMode;
		}
		if (null != m_Book)
		{
			m_Book.PageWasTurned -= OnPageWasTurned;
			m_Book.RequiredParts -= OnRequiredParts;
            m_Book.PageItemsAssembled -= OnPageFinished;
            m_Book.HintNotify -= OnHintNotify;
		}
	}

	public void Show(bool inShow, bool showOnlyWithContent)
	{
		// When both flags are set, the book is activated only if it has more than two page
		// textures. Any other call, including every hide, sets the active state directly.
		if (inShow && showOnlyWithContent)
		{
			if (2 < m_Book.m_PageTextures.Length)
			{
				m_Book.gameObject.SetActive(inShow);
			}
		}
		else
		{
			m_Book.gameObject.SetActive(inShow);
		}
	}

	/// <summary>
	/// Opening this screen hides the book; a call with show false leaves it as it is.
	/// </summary>
	void OnShowPhotoStudio(bool show)
	{
		if (show)
		{
			Show(false, false);
		}
	}

	void OnShowEffectStudio(bool show)
	{
		if (show)
		{
			Show(false, false);
		}
	}

	void OnShowPaintShop(bool show)
	{
		if (show)
		{
			Show(false, false);
		}
	}

	void OnShowStickerShop(bool show)
	{
		if (show)
		{
			Show(false, false);
		}
	}

	void OnShowGameMode(bool show)
	{
		if (show)
		{
			Show(false, false);
		}
	}

	/// <summary>
	/// Opening the workbench shows the book.
	/// </summary>
	void OnShowWorkbench(bool show)
	{
		if (show)
		{
			Show(true, false);
		}
	}

	void OnPageWasTurned(int leftPageIndex)
	{
		// Re-raises the event only when something has subscribed, so a null delegate is never
		// invoked.
		if (null != PageWasTurned)
		{
			PageWasTurned(leftPageIndex);
		}
	}

	void OnRequiredParts(List<Part> parts, List<MultiPart> multiParts)
	{
		if (null != RequiredParts)
		{
			RequiredParts(parts, multiParts);
		}
	}

    void OnPageFinished(bool leftPage, int finishedIndex)
    {
        if (null != PageWasFinished)
        {
            PageWasFinished(leftPage, finishedIndex);
        }
    }

    void OnHintNotify(int index, bool force, int priority)
    {
        // Passes the Book's integer priority straight through as a StaticHint.E_HintPriority
        // value.
        StaticHint.Instance.ShowHint(index, force, (StaticHint.E_HintPriority)priority);
    }
}
