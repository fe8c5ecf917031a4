using UnityEngine;
using System.Collections;
using Frontend;

//
//	Singleton with info about the current state of the Tutorial (for now)
//
public sealed class Tutorial : SingletonMonoBehaviourPersistent<Tutorial> {
	public delegate void ShowTutorialDelegate(bool show, TutorialHint.E_ShowType showType);
	public delegate void AdvanceTutorialDelegate(E_Progress progress, bool stepCompleted, bool advanceImmediately);

	// Tutorial progress, used to decide which screen has to be shown
	public enum E_Progress {
		Start,
		OpenBox,
		StartAssembly,
		OpenManual,
		DragPart,
		Orbit,
		Zoom,
		Pan,
		ResetZoom,
		SlideInventory,
		ConnectFirstPart,
		TurnThePage,
		AssembleWholeModel,
		PaintShop,
		PaintFirstPart,
		AfterPainted,
		StickerShop,
		DragSticker,
		ApplySticker,
		AfterStickered,
		PhotoStudio,
		InPhotoStudio,
		MainMenu,
		End,

		// Steps of the menus and the inventory, named as their callers name them, at the place
		// their comparisons give them among the steps above.
		GiveUsAMoment = OpenManual,
		FirstClosedPage = OpenManual,
		OpenModelSelection_Menu = StartAssembly,
		HighlightBottomParts = Orbit,
		AddingFirstPiece = Orbit,
		HighlightBottomParts_Done = SlideInventory,
		DrillTutorial = SlideInventory,
		InventoryBlinking = SlideInventory,
		AssembleWithCursor = TurnThePage,
		Wait_AssembleWithCursor = AssembleWholeModel,
		FinishModel_Menu = PaintShop,
		Assembled_1 = PaintShop,
		AfterCarBuilt = PaintShop,
		Painted_1 = StickerShop,
		StickerPicked = PhotoStudio,
		PhotoTaken = MainMenu,
		Finished = End
	}

	[SerializeField]
	private string			Start_PackageName = "DodgeViper_prefab"; // without bundle extension

	[SerializeField]
	private float			Orbit_Angle = 30.0f; // degrees

	[SerializeField]
	private float			Zoom_Distance = 0.8f; // current_distance = (min_distance or max_distance) + Zoom_Distance

	[SerializeField]
	private float			Pan_Distance = 0.3f; // current_pan = (min_pan or max_pan) + Pan_Distance

	[SerializeField]
	private AudioClip		StepCompletedSound;

	// Delegates
	public ShowTutorialDelegate			ShowTutorial;
	public AdvanceTutorialDelegate		AdvanceTutorial;

	// Readonly - While advancing tutorial
	private bool							m_HintDone; // when user closed the current hint
	private bool							m_HintShown = false; // when the current hint is shown
	private bool							m_Advancing;

	public E_Progress		progress { get; private set; }

	public bool				finished
	{
		get { return (progress >= E_Progress.End); }
	}

	public bool				inProgress
	{
		// Active only before End and only while the tutorial start model is loaded in Game, or
		// while in the Hub.
		get { return !finished && ( (Game.Instance != null && Game.Instance.Model != null && Game.Instance.Model.AssetBundleInfo.PackageName == Start_PackageName) || Hub.Instance != null); }
	}

	public bool				hintShown
	{
		get { return m_HintShown; }
	}

	public bool				advancing
	{
		get { return m_Advancing; }
	}

	public string	startModel
	{
		get {
			if (string.IsNullOrEmpty(Start_PackageName)) {
				Debug.LogError("Start_PackageName is null or empty!");
			}
			
			return Start_PackageName;
		}
	}

	public float	orbitAngle
	{
		get { return Orbit_Angle; }
	}

	public float	zoomDist
	{
		get { return Zoom_Distance; }
	}

	public float	panDist
	{
		get { return Pan_Distance; }
	}

	//	Initialization/Destruction
	protected override void BaseAwake() {
		LoadProgress();
	}

	protected override void BaseDestroy() {
		SaveProgress();
	}

	//	Methods
	public void Advance(bool stepCompleted = true, bool advanceImmediately = false, bool saveProgress = true)
	{
		// Immediate path skips the hint wait, sound and analytics and does not check m_Advancing.
		if (advanceImmediately)
		{
			if (progress < E_Progress.End) {
				progress++;
			}
			
			if (saveProgress) {
				SaveProgress();
			}
			
			if (AdvanceTutorial != null) {
				AdvanceTutorial(progress, stepCompleted, advanceImmediately);
			}
		}
		else
		{
			StartCoroutine(_Advance(stepCompleted, advanceImmediately));
		}
	}

	public void OnTutorialHintDone()
	{
		// user has closed the tutorial message
		m_HintDone = true;
		m_HintShown = false;
	}

	public void OnTutorialHintShown()
	{
		m_HintShown = true;
	}

	public void Reset()
	{
		progress = E_Progress.Start;

		GameSave.DeleteModel(Start_PackageName);

		SaveProgress();

		GameSave.ShopBubbleShown = 0;
	}

	public void SkipTutorial()
	{
		// Saving is deferred to the single SaveProgress after the loop instead of once per step.
		while(Tutorial.Instance.progress < E_Progress.End)
		{
			Advance(true, true, false);
		}
		
		SaveProgress();
	}
	
	public void RestoreTutorial(E_Progress prog = E_Progress.PaintShop) // temporary solution - state it's not obvious and prone to be broken
	{
		progress = prog;
		
		SaveProgress();
	}

	public void Show(bool show, TutorialHint.E_ShowType showType)
	{
		if (ShowTutorial != null) {
			ShowTutorial(show, showType);
		}
	}

	//	Internal methods
	private void SaveProgress()
	{
		GameSave.TutorialProgress = progress.ToString();
	}

	private void LoadProgress()
	{
		string prog = GameSave.TutorialProgress;
		
		try
		{
			// An unknown or missing saved name falls back to Start, e.g. after an enum entry is
			// renamed.
			progress = (E_Progress)System.Enum.Parse(typeof(E_Progress),prog);
		}
		catch (System.Exception)
		{
			progress = E_Progress.Start;
		}
	}

	IEnumerator _Advance(bool stepCompleted = true, bool advanceImmediately = false)
	{
		// Only one delayed advance runs at a time; a call made while one is pending is dropped,
		// not queued.
		if (m_Advancing) {
			yield break;
		}

		// Analytics report the target step computed up front; End is reported again once reached.
		E_Progress newProgress = (progress < E_Progress.End) ? progress + 1 : E_Progress.End;

		// Metrics
		string featureUnlocked = newProgress.ToString();
		int timeSinceBuildStarted = ( Game.Instance && Game.Instance.Model ) ? Game.Instance.Model.TimeSinceBuildStarted : -1;
		Analytics.ReportFeatureUnlocked((int)newProgress, featureUnlocked, "Tutorial", timeSinceBuildStarted);
	
		WaitForEndOfFrame waitOneFrame = new WaitForEndOfFrame();
		
		m_Advancing = true;

		if (stepCompleted && !advanceImmediately && StepCompletedSound != null && Player.Instance != null) {
			Player.Instance.PlayUniqueSound(StepCompletedSound);
		}

		m_HintDone = false;
		m_HintShown = false;
		// wait a frame so that we know for sure that the config that was saved is loaded in Game
		yield return waitOneFrame;

		// Hide tutorial hint
		Show(false, (advanceImmediately ? TutorialHint.E_ShowType.Instantly :
		            (stepCompleted ? TutorialHint.E_ShowType.BubbleDestroy : TutorialHint.E_ShowType.BubblePoke)));

		// Wait for the user to close the message
		while (!m_HintDone) {
			yield return waitOneFrame;
		}

		// Advance tutorial
		yield return new WaitForSeconds(0.3f);

		if (progress < E_Progress.End) {
			progress++;
		}
		
		SaveProgress();

		if (AdvanceTutorial != null) {
			AdvanceTutorial(progress, stepCompleted, advanceImmediately);
		}
		
		m_Advancing = false;
	}
}
