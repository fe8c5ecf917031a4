/*
 * Runs the workbench screen: it wires its buttons to model assembly and view changes, listens to
 * game, player and model events, and refreshes button state and the progress bar on every update.
 * OnInitialize must run first, since it looks up every child widget the other methods use. When
 * the model's work group changes and the whole model or the current bag is done, a coroutine waits
 * until the tap parts are placed and then pushes a celebration view. Model event handlers move
 * from the old model to the new one in OnModelPreChange. Hint visibility is kept in a static flag
 * that other code reads through HintShown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GuiMenuWorkbench : GuiMenuCommon
{
	/// <summary>
	/// Pushed through Frontend when the whole model is completed; the Celeb2 button also uses it.
	/// </summary>
	public static readonly string viewName_ScreenCelebrationModel = "Screen_CelebrationFinishedModel";
	private static readonly string viewName_ScreenCelebrationBag = "Screen_CelebrationFinishedBag";

	/// <summary>
	/// Compared with the result of FindIndex in AllTapPartsPlaced to mean that no tap part matched.
	/// </summary>
	private const int invalidIndex = -1;

	// Buttons
	private GuiButton m_ButtonBoxView;
	private GuiButton m_ButtonAssemble;
	private GuiButton m_ButtonAssemblePage;
	private GuiButton m_ButtonPutBack;
	private GuiButton m_ButtonResetZoom;

	// Hint
	private GuiGroup m_Hint;
	private GuiText m_HintText;
	private GuiTransformInterpolator m_HintAnimation;
	private GuiButton m_ButtonHintClose;

	// Progress bar
	private GuiProgressBar m_ProgressBar;

	// MyModels
	private GuiButton m_ButtonMyModels;

	// Inventory
	private GuiInventory m_Inventory;
	private GuiButton m_ButtonCloseInventory;
	/// <summary>
	/// Returns the first GuiInventory found among the children in OnInitialize, or null if there is
	/// none.
	/// </summary>
	public GuiInventory Inventory
	{
		get
		{
			return m_Inventory;
		}
		private set
		{
		}
	}

	/// <summary>
	/// Always reads the current model from Game.Instance, so after a model change every method sees
	/// the new model without caching it.
	/// </summary>
	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	// Tap point buttons
	private GuiGroup m_TapPointButtonParent;
	private GuiButton m_TapPointButton;
	/// <summary>
	/// Links one on-screen tap point button to a tap part index in model.TapParts and a tap point
	/// name; UpdateVisibleTapPoints finds a record by that index and name pair.
	/// </summary>
	class TapPointRecord
	{
		public TapPointRecord(GuiButton button, int tapPartIndex, string tapPointName)
		{
			m_Button = button;
			m_TapPartIndex = tapPartIndex;
			m_TapPointName = tapPointName;
		}
		public GuiButton m_Button;
		public int m_TapPartIndex;
		public string m_TapPointName;
	}
	/// <summary>
	/// ReleaseTapPoints returns early while this is null, and after destroying the buttons it sets
	/// the list back to null.
	/// </summary>
	FastList<TapPointRecord> m_TapPointButtonInstances;

	public static bool HintShown
	{
		get
		{
			return m_HintActive;
		}
	}
	/// <summary>
	/// Static, so the value is shared by all instances and outlives one screen; OnInitialize resets
	/// it to false.
	/// </summary>
	private static bool m_HintActive = false;

	// Animating item
	[HideInInspector]
	public GuiImage m_AnimatedItemImage;
	
	[HideInInspector]
	public GuiGroup m_ManualCheck;
	private GuiManualCheckAnim m_AnimScript;

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_HintActive = false;

		m_ButtonBoxView = GetChild<GuiButton>("button_BoxView");
		m_ButtonAssemble = GetChild<GuiButton>("button_Assemble");
		m_ButtonAssemblePage = GetChild<GuiButton>("button_AssemblePage");
		m_ButtonPutBack = GetChild<GuiButton>("button_PutBack");
		m_ButtonResetZoom = GetChild<GuiButton>("button_ResetZoom");
		m_ButtonMyModels = GetChild<GuiButton>("button_MyModels");
		m_Hint = GetChild<GuiGroup>("text_Hint");
		m_HintText = m_Hint.GetChild<GuiText>("Label");
		m_ButtonHintClose = m_Hint.GetChild<GuiButton>("button_Close");
		m_ProgressBar = GetChild<GuiProgressBar>("progressBar");

		// The hint starts hidden; OnShowHint shows it when a model raises ShowHint with a part.
		m_Hint.IsVisible = false;

		m_ButtonCloseInventory = GetChild<GuiButton>("scroller_Inventory/CloseButton");
		m_HintAnimation = m_Hint.GetComponent<GuiTransformInterpolator>();

		// Animated item image
		m_AnimatedItemImage = GetChild<GuiImage>("AnimatedItemImage");
		m_AnimatedItemImage.IsVisible = false;
		
		m_ManualCheck = GetChild<GuiGroup>( "image_ManualCheck" );
		m_AnimScript = m_ManualCheck.GetComponent<GuiManualCheckAnim>();

		// Register button handlers
		
		m_ButtonHintClose.Released = delegate(GuiButton button)
		{
			OnShowHint(false, null);
		};

		m_ButtonBoxView.Released = delegate( GuiButton button )
		{
			m_AnimScript.ResetLastPage();
			Game.Instance.OpenBoxView();
		};

		m_ButtonAssemble.Released = delegate( GuiButton button )
		{
			// Assembling does nothing with no model or a completed one; the Unity object bool test
			// also treats a destroyed model as missing.
			if(!model || model.completed)
				return;
			
			bool canContinue = true;
			// While the tutorial is unfinished and not already advancing, the press steps it
			// forward one Advance at a time up to AssembleWithCursor, then once more if it is
			// still below Wait_AssembleWithCursor; while it is advancing the press is ignored.
			if ( tutorial.finished == false )
			{
				if ( tutorial.advancing == false )
				{
					while(tutorial.progress < Tutorial.E_Progress.AssembleWithCursor)
						tutorial.Advance(true, true, false);
					
					if(tutorial.progress < Tutorial.E_Progress.Wait_AssembleWithCursor)
						tutorial.Advance(true, true, true);
				}
				else
					canContinue = false;
			}
			
			if(canContinue)
			{
				model.AssembleAll(false);
				m_Inventory.DestroyButtons(false);
			}
		};

		m_ButtonAssemblePage.Released = delegate( GuiButton button )
		{
			if(!model || model.completed)
				return;
			
			bool canContinue = true;
			// Unlike the Assemble button, this one checks the tutorial for null and advances it at
			// most once, with no loop up to AssembleWithCursor.
			if( tutorial != null && tutorial.finished == false )
			{
				if ( tutorial.advancing == false )
				{
					if(tutorial.progress < Tutorial.E_Progress.Wait_AssembleWithCursor)
						tutorial.Advance(true, true, true);
				}
				else
					canContinue = false;
			}
			
			if(canContinue)
				model.AssembleAll(true);
		};
		Game game = Game.Instance;

		// The true argument includes inactive children, so a hidden inventory is still found; only
		// the first one is used.
		GuiInventory[] guiInventories = GetComponentsInChildren<GuiInventory>(true);
		m_Inventory = guiInventories.Length > 0 ? guiInventories[0] : null;
		if( m_Inventory != null)
			m_Inventory.OnInitialize();

		// Generate tap point buttons
		m_TapPointButton = GetChild<GuiButton>("button_TapPoint");
		// The template button's parent group holds all tap point buttons; _UpdateTapPoints shows
		// or hides this group as a whole.
		m_TapPointButtonParent = m_TapPointButton.GuiTransform.Parent.GetComponent<GuiGroup>();
		m_TapPointButton.IsVisible = false;

		// Register game events handlers
		game.ShowWorkbench += OnShowWorkbench;
		// Each of these subscriptions is removed in OnDeinitialize, so that a torn-down menu gets
		// no further calls from these events.
		game.ModelPreChange += OnModelPreChange;
		game.ModelPostChange += OnModelPostChange;
		game.ModelShowBox += OnModelShowBox;
		Player.Instance.DragEnds += OnDragEnds;

		if( m_ButtonMyModels != null )
		{
			// MyModels is shown only when more than one model is available; a null or one-item
			// list hides it.
			List<ProductBase> availableModels = TelrotroUtils.GetAvailableModels( game.transform.root );
			m_ButtonMyModels.IsVisible = ( availableModels != null && availableModels.Count > 1 );
		}
		
		m_ButtonCeleb1 = GetChild<GuiButton>("button_Celeb1");
		m_ButtonCeleb1.Released += Celeb;
		m_ButtonCeleb2 = GetChild<GuiButton>("button_Celeb2");
		m_ButtonCeleb2.Released += Celeb;

		// The assemble buttons start hidden; OnActivated shows them unless GuiMenu.debugHidden is
		// set.
		m_ButtonAssemble.IsVisible 	= false;
		m_ButtonAssemblePage.IsVisible = false;
		if( m_ButtonMyModels != null )
			m_ButtonMyModels.IsVisible 	= false;
	}

	protected override void OnDeinitialize()
	{
		if( m_Inventory != null)
			m_Inventory.OnDeinitialize();

		if( null != Player.Instance && null != Player.Instance.DragEnds)
			Player.Instance.DragEnds -= OnDragEnds;

		// Game.Instance is checked for null first, since teardown can run after the game object is
		// gone.
		if( Game.Instance != null )
		{
			Game.Instance.ModelPostChange	-=	OnModelPostChange;
			Game.Instance.ModelPreChange	-=	OnModelPreChange;
			Game.Instance.ShowWorkbench 	-= 	OnShowWorkbench;
			Game.Instance.ModelShowBox 		-= 	OnModelShowBox;
		}

		// Destroys the tap point buttons and stops any celebration or tap point coroutine still
		// waiting, so none of them runs against a deinitialized menu.
		ReleaseTapPoints();

		StopAllCoroutines();
		
		m_ButtonCeleb1.Released -= Celeb;
		m_ButtonCeleb2.Released -= Celeb;
		
		base.OnDeinitialize();
	}

	protected override void OnActivated()
	{
		base.OnActivated();

		m_ButtonAssemble.IsVisible = !GuiMenu.debugHidden;
		m_ButtonAssemblePage.IsVisible = !GuiMenu.debugHidden;
		if( m_ButtonMyModels != null )
			m_ButtonMyModels.IsVisible = !GuiMenu.debugHidden;
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		GameCamera.Instance.CameraTransformUpdate +=	OnCameraUpdate;
		GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
		if(m_Inventory != null)
			m_Inventory.RepaintButtons();
		
		// The nested conditional is true only when there is a model that is not completed, has a
		// box and a current bag, and that bag is not assembled; any missing link gives false.
		bool showHint = model ? !model.completed && model.hasBox && model.Box.currentBag ? !model.Box.currentBag.assembled : false : false;
		// The hint is also limited to the manual's first spread, where LeftPageIndex is below 1.
		showHint &= Game.Instance.AssemblyManual.LeftPageIndex < 1;
		if( showHint )
			StaticHint.Instance.ShowHint( (int) StaticHint.E_Hints.CeleAssembleViaCreatingArea, false, StaticHint.E_HintPriority.Low );
	}

	protected override void OnHidden()
	{
		base.OnHidden();

		if(GameCamera.Instance != null)
		{
			GameCamera.Instance.CameraTransformUpdate -=	OnCameraUpdate;
			GameCamera.Instance.OnCameraUpdateFinished -=	OnCameraUpdateFinished;
		}

		if(GameGui.Instance != null)
			GameGui.Instance.ChooseModel.Show(false);

        // A celebration that has not yet pushed its view is dropped here, while
        // model.celebrationShouldBeOpened stays true.
        StopAllCoroutines();
	}

	protected override bool OnEscape()
	{
		// Whether Escape may close this screen comes from CanBeClosedBasedUponTutorial, checked
		// against the PaintShop tutorial step.
		return CanBeClosedBasedUponTutorial( Tutorial.E_Progress.PaintShop );
	}

	private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
	{
		// Achievements are checked before the early returns, so they run whenever the model is
		// completed, even while loading or with null groups.
		if(model.completed)
			ProcessBuildingAchievements();
		
		if(Game.LoadInProgress || workGroup == null || addedGroup == null)
			return;
		
		// When the added group is itself a work group, only the Undefined and AssembleAll reasons
		// go on to a celebration; any other reason returns here.
		if ( addedGroup.isWorkGroup && reason != E_ChangeWG_Reason.Undefined && reason != E_ChangeWG_Reason.AssembleAll )
        {
			return;
        }

		// Model completion wins over bag completion; the bag celebration also needs an added group
		// that is not a work group.
		if(model.completed)
		{
			ShowCelebration(viewName_ScreenCelebrationModel, 0.4f);
			// The bag name is empty when the model has no box.
			Analytics.ReportBuildCompleted(model.ProductInfo.ProductId, model.hasBox ? model.Box.currentBag.name : string.Empty, model.TimeSinceBuildStarted);

			if(TelrotroUtils.IsTutorialModel(model.ProductInfo) == false)
				PersistentInfo.Instance.shouldAskForReview = true;
		}
		else if(model.hasBox && model.Box.currentBag.assembled && addedGroup.isWorkGroup == false)
		{
			ShowCelebration(viewName_ScreenCelebrationBag, 0.4f);
			Analytics.ReportBagCompleted(model.ProductInfo.ProductId, model.Box.currentBag.name, model.TimeSinceBuildStarted);
		}
	}

	private void ShowCelebration(string viewName, float delay)
	{
		// The flag is set at once, before the delayed push, and OnUpdate reads it in its showCeleb
		// condition.
		model.celebrationShouldBeOpened = true;
		StartCoroutine( _ShowCelebration(viewName, delay));
	}

	void OnShowWorkbench(bool show)
	{
		if(show)
		{
			m_Inventory.Show(show);

   			Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
		}
	}

	IEnumerator _ShowCelebration(string viewName, float delay)
	{
		// Polls once per frame until AllTapPartsPlaced is true, then waits the delay (0.4 s from
		// both callers) and pushes the view; if that never happens, the coroutine runs until
		// OnHidden or OnDeinitialize stops it.
		while(AllTapPartsPlaced() == false)
			yield return null;
		
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		
		Frontend.PushView(viewName);
	}

	private bool AllTapPartsPlaced()
	{
		// True when no tap part both has available tap points and passes CheckRequiredParts; an
		// empty TapParts list gives true at once.
		return model.TapParts.FindIndex( tapPart => 
		                                tapPart.availableTapPoints.Count > 0 && 
		                                tapPart.CheckRequiredParts()) == invalidIndex;
	}
	
	private void OnModelPreChange(Model oldModel, Model newModel)
	{
		// The hint is hidden before the switch, so the old model's part text does not stay on
		// screen.
		OnShowHint(false, null);

		// Handlers move from the old model to the new one, so only the current model's ShowHint
		// and WorkGroupChanged events reach this menu.
		if(oldModel)
		{
			oldModel.ShowHint -= OnShowHint;
			oldModel.WorkGroupChanged -= OnWorkGroupChanged;
		}

		if(newModel)
		{
			newModel.ShowHint += OnShowHint;
			newModel.WorkGroupChanged += OnWorkGroupChanged;
		}
        
        ReleaseTapPoints();
	}

	private void OnModelShowBox(Model newModel)
	{
		ReleaseTapPoints();
	}

	void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
	{
		if(model.completed && successfullyPlaced)
			ProcessBuildingAchievements();
	}

	void ProcessBuildingAchievements()
	{
		// achievements
		E_AchievementID id;
		// The per-model achievement is reported at 100 only when the model maps to an achievement
		// id and that achievement is still locked.
		if (GameAchievementsModels.GetAchievementIdFromModel(model, out id) && !GameAchievements.Instance.IsAchievementUnlocked(id))
		{
			GameAchievements.Instance.ReportAchievement(id, 100.0f, Frontend);
		}
		
		// this will check the model our achievement is responsible for - only if this has not been done yet
		if (!model.WasBuiltEver)
		{
			// Each first build of a model in the DaVinci category adds 20 to CompleteFiveDaVinci,
			// so five such builds reach 100 (5 × 20).
			if (string.Compare("DaVinci",model.AssetBundleInfo.Category) == 0) 
			{
				float progress = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.CompleteFiveDaVinci);
				progress += 20.0f;
				if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.CompleteFiveDaVinci))
				{
					GameAchievements.Instance.ReportAchievement(E_AchievementID.CompleteFiveDaVinci, progress, Frontend);
				}
			}
			// Set for every category, so a model counts toward the DaVinci total only on its first
			// completed build.
			model.WasBuiltEver = true;
		}
	}

	void ReleaseTapPoints()
	{
		if(m_TapPointButtonInstances == null)
			return;
	
		for(int y = 0; y < m_TapPointButtonInstances.Count; ++y)
		{
			m_TapPointButtonInstances[y].m_Button.GuiTransform.Parent = null;
			m_TapPointButtonInstances[y].m_Button.IsVisible = true;
			m_TapPointButtonInstances[y].m_Button.DestroyImmediate();
		}

		// The list is cleared and dropped, so ReleaseTapPoints can be called again with no effect.
		m_TapPointButtonInstances.Clear();
		m_TapPointButtonInstances = null;
	}

	void OnModelPostChange(Model newModel)
	{
	}

	// Returns true if placement successful
	bool PlaceTapPoint(Model model, TapPointRecord tpr)
	{
		// Places the available tap point whose TapPointA name matches the record; on success the
		// button is hidden and that part's visible tap points are refreshed.
		TapPart tapPart = model.TapParts[tpr.m_TapPartIndex];
		bool tapSuccess = tapPart.Place(tapPart.availableTapPoints.Find(tp => tp.TapPointA.name == tpr.m_TapPointName), true);

		if(tapSuccess)
		{
			tpr.m_Button.IsVisible = false;
			UpdateVisibleTapPoints(tpr.m_TapPartIndex);
		}

		return tapSuccess;
	}

	void OnCameraUpdate(Camera camera)
	{
	}

	void OnCameraUpdateFinished(Camera camera)
	{
	}	
	
	/// <summary>
	/// Returns null when the tap part's own UpdateVisibleTapPoints fails; otherwise it returns the
	/// records for visible, non-transparent tap points that have a record, which may be an empty
	/// list.
	/// </summary>
	List<TapPointRecord> UpdateVisibleTapPoints(int tapPartIndex)
	{
		TapPart tapPart = model.TapParts[tapPartIndex];

		bool success = tapPart.UpdateVisibleTapPoints();

		if( success == false )
			return null;

		List<TapPointRecord> visibleTpr = new List<TapPointRecord>();

		for(int tapPointIndex = 0; tapPointIndex < tapPart.visibleTapPointCount; ++tapPointIndex)
		{
			if( tapPart.IsTransparent(tapPointIndex) )
				continue;
			
			string tapPointName = tapPart.GetVisibleTapPointName(tapPointIndex);
			TapPointRecord tpr = m_TapPointButtonInstances.Find(rec => rec.m_TapPartIndex == tapPartIndex && rec.m_TapPointName == tapPointName);

			if( tpr == null )
				continue;
			visibleTpr.Add( tpr );
		}

		return visibleTpr;
	}

	// Updates tap point buttons
	void UpdateTapPoints()
	{
		StartCoroutine( _UpdateTapPoints() );
	}

	// Updates tap point buttons
	IEnumerator _UpdateTapPoints()
	{
		// Collects the visible records across all tap parts; the parent group is shown first and
		// hidden again, ending the coroutine, when there are none.
		List<TapPointRecord> visibleTpr = new List<TapPointRecord>();
		m_TapPointButtonParent.IsVisible = true;
		for( int tapPartIndex = 0; tapPartIndex < model.TapParts.Count; ++tapPartIndex )
		{
			List<TapPointRecord> tmp_visibleTpr = UpdateVisibleTapPoints( tapPartIndex );
			if( tmp_visibleTpr != null && tmp_visibleTpr.Count > 0 )
				visibleTpr.AddRange(tmp_visibleTpr);
		} 
		if( visibleTpr.Count == 0)
		{ 
			m_TapPointButtonParent.IsVisible = false;
			yield break;
		}
		// One bound per record, in the same order, so additionalBounds[i] matches visibleTpr[i];
		// each size comes from its tap part's mesh bounds.
		List<ModelPartSelector.AdditionalBound> additionalBounds = new List<ModelPartSelector.AdditionalBound>( visibleTpr.Count );
		for( int i = 0; i < visibleTpr.Count; ++i )
		{
			ModelPartSelector.AdditionalBound ab = new ModelPartSelector.AdditionalBound();
			ab.m_Transform = model.TapParts[visibleTpr[i].m_TapPartIndex].TapPoints.Find( tp => tp.name == visibleTpr[i].m_TapPointName );
			ab.m_Size = model.TapParts[visibleTpr[i].m_TapPartIndex].Mesh.bounds.size;
			additionalBounds.Add( ab );
		}
		// After the visibility check finishes, each bound with at least one visible pixel has its
		// button shown and centered on the tap point's canvas position; buttons for bounds with no
		// visible pixels are left as they were.
		yield return Game.Instance.ModelPartSelector.CheckAdditionalPartsVisibility( additionalBounds );
		for( int i = 0; i < additionalBounds.Count; ++i )
		{
			if( additionalBounds[i].m_VisiblePixels >= 1 )
			{
				TapPointRecord tpr = visibleTpr[i];
		
				GuiButton button = tpr.m_Button;
				Vector3 worldPos = model.TapParts[tpr.m_TapPartIndex].GetVisibleTapPoint(tpr.m_TapPointName).position; 
				Vector2 canvasPos = button.GuiTransform.Canvas.WorldToCanvasPoint(worldPos);
				button.IsVisible = true;
				button.GuiTransform.MoveCenterTo(canvasPos.x, canvasPos.y);
			}
		}
	}
	
	/// <summary>
	/// A show request with a part sets the flag and text and plays the animation forward; otherwise
	/// a visible hint with an animation plays in reverse, and OnHideHint clears the flag when that
	/// finishes; in the remaining cases the visibility and flag are set to show directly.
	/// </summary>
	private void OnShowHint( bool show, Part part )
	{
		if(show && part != null)
		{
			m_HintActive = show;

			m_Hint.IsVisible = show;
			m_HintText.TextID = part.Hint.TextID;

			if(null != m_HintAnimation)
				m_HintAnimation.Play(false, false);
		}
		else if(null != m_HintAnimation && m_Hint.IsVisible == true)
		{
			m_HintAnimation.Play(true, false);
			m_HintAnimation.InterpolatorReverseDone += OnHideHint;
		}
		else
		{
			m_Hint.IsVisible = show;
			m_HintActive = show;
		}
	}

	private void OnHideHint(GuiTransformInterpolator interpolator)
	{
		// The handler removes itself, so each reverse play leads to exactly one hide.
		m_HintAnimation.InterpolatorReverseDone -= OnHideHint;

		m_Hint.IsVisible = false;
		m_HintActive = false;
	}
	
	/// <summary>
	/// A button whose name contains Celeb2 opens the model celebration and any other opens the bag
	/// celebration; unlike ShowCelebration, this does not set celebrationShouldBeOpened.
	/// </summary>
	void Celeb(GuiButton button)
	{
		string viewName = viewName_ScreenCelebrationBag;
		
		if(button.Name.Contains("Celeb2"))
		{
			viewName = viewName_ScreenCelebrationModel;
		}
		
		StartCoroutine(_ShowCelebration(viewName, 0.4f));
	}

	private GuiButton m_ButtonCeleb1;
	private GuiButton m_ButtonCeleb2;

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if(Game.LoadInProgress)
			return;

		// Scales GetProgress by 0.01, so 45 becomes 0.45; the bar is set only when the value
		// differs beyond Mathf.Approximately.
		float progress 	= model ? model.GetProgress() * 0.01f : 0;
		if( !Mathf.Approximately(m_ProgressBar.Value, progress) )
			m_ProgressBar.SetValue( progress );

		bool  completed = model ? model.completed : false;
		// True for a completed model without a box, or for a boxed model whose current bag is
		// assembled.
		bool  boxIsHidden = model ? !model.hasBox && completed || model.hasBox && model.Box.currentBag != null && model.Box.currentBag.assembled : false;
		bool  empty		= model ? (model.WorkGroup == null || model.WorkGroup.empty) : true;
		// Put back needs a non-empty work group, a model that is neither completed nor has its box
		// hidden, and Workbench mode.
		bool  canBePutBack 	= !empty && !completed && !boxIsHidden && Game.Instance.mode == Game.E_Mode.Workbench;
		bool  manualShown = Game.Instance.AssemblyManual && Game.Instance.AssemblyManual.isShown;
		bool  chooseModelShown = GameGui.Instance.ChooseModel.isShown;
		bool  canBeReset = Player.Instance.BlackBoard.Desire.CanBeReset;
		bool  showCeleb = model != null && model.completed == false && model.hasBox && model.Box.allBagsAssembled == false && model.Box.currentBag != null && model.Box.currentBag.assembled && model.celebrationShouldBeOpened == false;


		m_ButtonPutBack.IsEnabled = canBePutBack;
		m_ButtonResetZoom.IsEnabled = !empty && canBeReset;
		m_ButtonAssemble.IsEnabled = model && !boxIsHidden;
		m_ButtonAssemblePage.IsEnabled = model && !boxIsHidden;
		
		m_ButtonAssemble.IsVisible = !chooseModelShown && GuiMenu.debugHidden == false;
		m_ButtonAssemblePage.IsVisible = !chooseModelShown && GuiMenu.debugHidden == false;
		m_ButtonPutBack.IsVisible = !chooseModelShown;
		m_ButtonResetZoom.IsVisible = !chooseModelShown;
		m_ButtonBoxView.IsVisible = showCeleb;

		// From here on chooseModelShown also means "tutorial has not reached OpenManual", which
		// keeps the assembly manual hidden until the tutorial asks the player to open it.
		if(tutorial.inProgress && tutorial.progress < Tutorial.E_Progress.OpenManual)
			chooseModelShown = true;

		// Closing the inventory is allowed once the tutorial is finished or past
		// Wait_AssembleWithCursor.
		m_ButtonCloseInventory.IsEnabled = tutorial.finished || tutorial.progress > Tutorial.E_Progress.Wait_AssembleWithCursor;
		
		if(chooseModelShown && manualShown)
			Game.Instance.AssemblyManual.Show(false, false);
		else if(!chooseModelShown && !manualShown && Game.Instance.AssemblyManual)
			Game.Instance.AssemblyManual.Show(true, true);


		// BoxView shows when there is no model, when the model has no box, or when the current bag
		// is assembled.
		m_ButtonBoxView.IsVisible = model == null || !model.hasBox || model.Box.currentBag != null && model.Box.currentBag.assembled;

		// Hide all model closer
		m_ButtonAssemble.IsVisible 	= false;
		m_ButtonAssemblePage.IsVisible = false;
		if( m_ButtonMyModels != null )
			m_ButtonMyModels.IsVisible 	= false;


	}
}
