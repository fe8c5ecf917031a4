/*
 * Runs the tutorial overlay menu by watching camera motion, manual pages, shop and studio
 * visibility and model edits, and calling tutorial.Advance once the current step's condition is
 * met. Each frame OnUpdate runs UpdateStates for conditions that must be polled, UpdateHint to
 * pick a hint text id when the step changes, and UpdateAutoHint to close timed hints; event
 * handlers cover conditions that arrive as notifications. Handlers are attached in OnVisible only
 * while the tutorial is in progress, and detached in OnHidden and OnDeinitialize. m_WaitForAdvance
 * holds polling and hint changes from the moment UpdateStates requests an advance until
 * OnAdvanceTutorial clears it.
 */
using UnityEngine;

public sealed class GuiMenuTutorial : GuiMenu
{
    /// <summary>
    /// Child names looked up once in OnInitialize.
    /// </summary>
    const string BUTTON_SKIP_TUTORIAL = "button_SkipTutorial";
    const string TUTORIAL_HINT_NAME = "tutorial_Hint";

    /// <summary>
    /// Combined in OnUpdate with debugHidden and tutorial.finished to decide whether the skip
    /// button shows; OnInitialize sets it to false.
    /// </summary>
    [SerializeField]
    #region Inspector
    bool SkipTutorialEnabled = true;

    [SerializeField]
    float BeforeCloseDuration = 8.0f;
    #endregion
    /// <summary>
    /// Camera rotation captured on each work group change during DragPart; the Orbit step measures
    /// its angle from here.
    /// </summary>
    Quaternion m_OrbitOrigin = Quaternion.identity;
    /// <summary>
    /// Camera pan captured when the Zoom step completes; the Pan step measures its distance from
    /// here.
    /// </summary>
    Vector3    m_PanOrigin   = Vector3.zero;
    /// <summary>
    /// Model-to-camera distance captured when the Orbit step completes; the Zoom step compares
    /// against it.
    /// </summary>
    float      m_ZoomDistOrig;
    /// <summary>
    /// Set and cleared by the show events; UpdateStates reads the paint and sticker flags,
    /// UpdateHint and OnShowGameMode read the game mode flag.
    /// </summary>
    bool       m_PaintShopOpen;
    bool       m_StickerShopOpen;
    bool       m_GameModeOpen;
    /// <summary>
    /// Set once page index 2 is finished on the right side during TurnThePage; UpdateStates also
    /// needs LeftPageIndex past 2.
    /// </summary>
    bool       m_TurnThePageDone;
    bool       m_WaitForAdvance;

    /// <summary>
    /// Last visibility passed to the hint, so ShowHint can skip calls that would not change it.
    /// </summary>
    bool       m_HintShown;

    GuiButton m_ButtonSkipTutorial;
    TutorialFingerManager m_TutorialFingerManager;
    TutorialHint m_TutorialHint;
    /// <summary>
    /// Step whose hint was last shown; UpdateHint re-evaluates only when the current step differs
    /// or auto-hide is active.
    /// </summary>
    Tutorial.E_Progress m_PrevProgress;

    /// <summary>
    /// True while a timed hint is up; it also makes UpdateHint re-run its switch every frame.
    /// </summary>
    bool m_AutoHide;
    /// <summary>
    /// Time.time from the last frame without auto-hide, so it marks when the countdown started.
    /// </summary>
    float m_OnEndTimer;

    /// <summary>
    /// Null whenever no Game instance exists, which is why handler wiring checks it.
    /// </summary>
    Model model
    {
        get
        {
            return Game.Instance != null ? Game.Instance.Model : null;
        }
    }

    /// <summary>
    /// Wires the hint's done and shown events straight to the tutorial so it learns about hint
    /// display, and routes the skip button to OnSkipTutorial.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_TutorialHint = GetChild<GuiGroup>(TUTORIAL_HINT_NAME, false).GetComponent<TutorialHint>();
        m_TutorialFingerManager = this.gameObject.GetComponent<TutorialFingerManager>();
        tutorial.ShowTutorial += OnShowTutorial;

        m_TutorialHint.TutorialHintDone += tutorial.OnTutorialHintDone;
        m_TutorialHint.TutorialHintIsShown += tutorial.OnTutorialHintShown;

        m_ButtonSkipTutorial = GetChild<GuiButton>(BUTTON_SKIP_TUTORIAL, false);
        m_ButtonSkipTutorial.Released = button => OnSkipTutorial();
        SkipTutorialEnabled = false;
    }

    /// <summary>
    /// Detaching needs tutorial, so it is skipped when tutorial is null; coroutines are stopped
    /// first either way.
    /// </summary>
    protected override void OnDeinitialize()
    {
        StopAllCoroutines();

        if (tutorial != null)
        {
            tutorial.ShowTutorial -= OnShowTutorial;

            m_TutorialHint.TutorialHintDone -= tutorial.OnTutorialHintDone;
            m_TutorialHint.TutorialHintIsShown -= tutorial.OnTutorialHintShown;
        }

        base.OnDeinitialize();
    }

    /// <summary>
    /// Handlers are attached only if the tutorial is in progress at the moment the menu becomes
    /// visible.
    /// </summary>
    protected override void OnVisible()
    {
        base.OnVisible();
        if (tutorial.inProgress)
        {
            if (model != null)
            {
                model.WorkGroupChanged += OnWorkGroupChanged;
                model.PaintPart += OnPaintPart;
                model.ApplySticker += OnApplySticker;
                model.ModifySticker += OnModifySticker;
            }

            if (Game.Instance != null)
            {
                Game.Instance.PreLoadScene += OnPreLoadScene;
                Game.Instance.ShowPaintShop += OnShowPaintShop;
                Game.Instance.ShowStickerShop += OnShowStickerShop;
                Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
                Game.Instance.ShowGameMode += OnShowGameMode;
                // Static event, so it is detached unconditionally in OnHidden and by OnCanBePlaced
                // itself after it fires.
                GuiInventoryRenderer.CanBePlaced += OnCanBePlaced;

                if (Game.Instance.AssemblyManual != null)
                {
                    Game.Instance.AssemblyManual.PageWasFinished += OnPageWasFinished;
                }
            }
        }
    }

    /// <summary>
    /// Hides the hint immediately, tells the tutorial the hint is done, detaches every handler from
    /// OnVisible and resets the auto-hide timer so the next showing starts clean.
    /// </summary>
    protected override void OnHidden()
    {
        StopAllCoroutines();
        ShowHint(false, TutorialHint.E_ShowType.Immediately);
        // Detached outside the tutorial null check because the event is static.
        GuiInventoryRenderer.CanBePlaced -= OnCanBePlaced;

        if (tutorial != null)
        {
            //Failsafing, it could not be destroyed because of the last tutorial-step
            tutorial.OnTutorialHintDone();

            if (model != null)
            {
                model.WorkGroupChanged -= OnWorkGroupChanged;
                model.PaintPart -= OnPaintPart;
                model.ApplySticker -= OnApplySticker;
                model.ModifySticker -= OnModifySticker;
            }

            if (Game.Instance != null)
            {
                Game.Instance.PreLoadScene -= OnPreLoadScene;
                Game.Instance.ShowPaintShop -= OnShowPaintShop;
                Game.Instance.ShowStickerShop -= OnShowStickerShop;
                Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
                Game.Instance.ShowGameMode -= OnShowGameMode;

                if (Game.Instance.AssemblyManual != null)
                {
                    Game.Instance.AssemblyManual.PageWasFinished -= OnPageWasFinished;
                }
            }
        }

        // Clearing these means a later showing does not close a hint at once from a stale timer.
        m_AutoHide = false;
        m_OnEndTimer = 0.0f;
        base.OnHidden();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Computed before the in-progress check, so the button is updated even when no step is
        // running.
        m_ButtonSkipTutorial.IsVisible = !GuiMenu.debugHidden && SkipTutorialEnabled && !tutorial.finished;

        if (!tutorial.inProgress)
        {
            return;
        }

        UpdateStates();
        UpdateHint();
        UpdateAutoHint();
    }

    /// <summary>
    /// Clears m_WaitForAdvance so polling resumes and resets textId to 0 so no stale text remains.
    /// At End the hint and finger animations stop, the skip button is hidden and the menu closes; a
    /// completed step advancing immediately only hides the hint and stops animations.
    /// </summary>
    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        m_WaitForAdvance = false;
        m_TutorialHint.textId = 0;
        if (progress == Tutorial.E_Progress.End)
        {
            tutorial.Show(false, TutorialHint.E_ShowType.Immediately);
            m_TutorialFingerManager.StopAnimations(true);
            m_ButtonSkipTutorial.IsVisible = false;
            Close();
        }
        else if (advanceImmediately && stepCompleted)
        {
            tutorial.Show(false, TutorialHint.E_ShowType.Immediately);
            m_TutorialFingerManager.StopAnimations(true);
        }
    }

    /// <summary>
    /// Polls steps whose completion has no event; it runs only after the step's hint is shown and
    /// no advance is pending. Most cases also require !tutorial.advancing, but the shop and studio
    /// cases do not. Completing Orbit stores the zoom baseline and completing Zoom stores the pan
    /// baseline, so each step measures from where the previous one ended.
    /// </summary>
    void UpdateStates()
    {
        if (m_WaitForAdvance || !tutorial.hintShown)
        {
            return;
        }

        bool advance = false;

        switch (tutorial.progress)
        {
            case Tutorial.E_Progress.OpenManual:
                // Any page index above 0 counts as the manual having been turned.
                if (Game.Instance.AssemblyManual.LeftPageIndex > 0 && !tutorial.advancing)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.Orbit:
                if (Quaternion.Angle(m_OrbitOrigin, GameCamera.Instance.Transform.rotation) >= tutorial.orbitAngle && !tutorial.advancing)
                {
                    advance = true;
                    m_ZoomDistOrig = Vector3.Distance(model.transform.position, GameCamera.Instance.Transform.position);
                }

                break;

            case Tutorial.E_Progress.Zoom:
                // Distance change in either direction counts: with a baseline of 10 and zoomDist
                // 3, a distance of 7 or 13 completes the step.
                float dist = Vector3.Distance(model.transform.position, GameCamera.Instance.Transform.position);
                if (Mathf.Abs(dist - m_ZoomDistOrig) >= tutorial.zoomDist && !tutorial.advancing)
                {
                    advance = true;
                    m_PanOrigin = GameCamera.Instance.Pan;
                }

                break;

            case Tutorial.E_Progress.Pan:
                if (Vector3.Distance(m_PanOrigin, GameCamera.Instance.Pan) >= tutorial.panDist && !tutorial.advancing)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.ResetZoom:
                // Completes once the player's desire reports it can no longer be reset.
                if (!Player.Instance.BlackBoard.Desire.CanBeReset && !tutorial.advancing)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.TurnThePage:
                // Both the finished-page flag and a left page index past 2 are needed.
                if (m_TurnThePageDone && Game.Instance.AssemblyManual.LeftPageIndex > 2 && !tutorial.advancing)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.PaintShop:
                if (m_PaintShopOpen)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.StickerShop:
                if (m_StickerShopOpen)
                {
                    advance = true;
                }

                break;

            case Tutorial.E_Progress.PhotoStudio:
                if (PhotoStudio.Instance.isShown)
                {
                    advance = true;
                }

                break;
        }

        // The wait flag is set before Advance so later frames cannot request the same advance
        // again.
        if (advance)
        {
            m_WaitForAdvance = true;
            tutorial.Advance(true, false, true);
        }
    }

    /// <summary>
    /// Picks the hint text for the current step; textId 0 means no hint. m_PrevProgress is recorded
    /// only when a hint is shown, so a step that yields 0, such as OpenManual while the manual is
    /// closed, is retried each frame until its conditions give a nonzero id.
    /// </summary>
    void UpdateHint()
    {
        if (m_WaitForAdvance)
        {
            return;
        }

        if (m_PrevProgress == tutorial.progress && !m_AutoHide)
        {
            return;
        }

        switch (tutorial.progress)
        {
            case Tutorial.E_Progress.Start:
                m_TutorialHint.textId = 2500;
                break;

            case Tutorial.E_Progress.OpenBox:
                m_TutorialHint.textId = 2501;
                break;

            case Tutorial.E_Progress.StartAssembly:
                m_TutorialHint.textId = 2502;
                break;

            case Tutorial.E_Progress.OpenManual:
                // The OpenManual hint appears only after the manual is shown.
                m_TutorialHint.textId = Game.Instance.AssemblyManual.isShown ? 2508 : 0;
                break;

            case Tutorial.E_Progress.DragPart:
                m_TutorialHint.textId = 2503;
                break;

            case Tutorial.E_Progress.Orbit:
                m_TutorialHint.textId = 2504;
                break;

            case Tutorial.E_Progress.Zoom:
                m_TutorialHint.textId = 2505;
                break;

            case Tutorial.E_Progress.Pan:
                m_TutorialHint.textId = 2506;
                break;

            case Tutorial.E_Progress.ResetZoom:
                m_TutorialHint.textId = 2507;
                break;

            case Tutorial.E_Progress.ConnectFirstPart:
                m_TutorialHint.textId = 2511;
                break;

            case Tutorial.E_Progress.SlideInventory:
                m_TutorialHint.textId = 2533;
                break;

            case Tutorial.E_Progress.TurnThePage:
                m_TutorialHint.textId = 2534;
                break;

            case Tutorial.E_Progress.AssembleWholeModel:
                m_TutorialHint.textId = 2546;
                // Marks this hint as timed, so UpdateAutoHint closes it after BeforeCloseDuration.
                m_AutoHide = true;
                break;

            case Tutorial.E_Progress.PaintShop:
                // Shown only when the model is completed, no celebration is pending or open, and
                // game mode is open; otherwise it stays 0 and is retried.
                m_TutorialHint.textId = model.completed && !model.celebrationShouldBeOpened && !model.celebrationOpen && m_GameModeOpen ? 2518 : 0;
                break;

            case Tutorial.E_Progress.PaintFirstPart:
                m_TutorialHint.textId = 2519;
                break;

            case Tutorial.E_Progress.AfterPainted:
                m_TutorialHint.textId = 2547;
                m_AutoHide = true;
                break;

            case Tutorial.E_Progress.StickerShop:
                m_TutorialHint.textId = 2536;
                break;

            case Tutorial.E_Progress.DragSticker:
                m_TutorialHint.textId = 2537;
                break;

            case Tutorial.E_Progress.ApplySticker:
                m_TutorialHint.textId = 2538;
                break;

            case Tutorial.E_Progress.AfterStickered:
                m_TutorialHint.textId = 2548;
                m_AutoHide = true;
                break;

            case Tutorial.E_Progress.PhotoStudio:
                m_TutorialHint.textId = 2539;
                break;

            case Tutorial.E_Progress.InPhotoStudio:
                m_TutorialHint.textId = 2549;
                m_AutoHide = true;
                break;

            case Tutorial.E_Progress.MainMenu:
                // Shown only while game mode is open and the photo editor is not shown.
                m_TutorialHint.textId = !PhotoEditor.Instance.isShown && m_GameModeOpen ? 2529 : 0;
                break;

            case Tutorial.E_Progress.End:
                m_TutorialHint.textId = 2532;
                break;

            default:
                m_TutorialHint.textId = 0;
                break;
        }

        // Every nonzero text id shows the hint with a green fade; zero hides it.
        bool show = m_TutorialHint.textId > 0 ? true : false;
        ShowHint(show, TutorialHint.E_ShowType.GreenFade);

        //Finger animation
        if (show)
        {
            // Finger animation starts only with a shown hint, and the step is then marked handled.
            m_TutorialFingerManager.StartAnimation();
            m_PrevProgress = tutorial.progress;
        }
    }

    /// <summary>
    /// Example: auto-hide turns on at t = 20 s, so m_OnEndTimer stays near 20; with
    /// BeforeCloseDuration 8 the hint closes on the first frame after t = 28 s when no advance is
    /// running.
    /// </summary>
    void UpdateAutoHint()
    {
        if(m_AutoHide)
        {
            if(Time.time - m_OnEndTimer > BeforeCloseDuration && !tutorial.advancing)
            {
                CloseAutoHint();
            }
        }
        else
        {
            m_OnEndTimer = Time.time;
        }
    }

    /// <summary>
    /// Does nothing unless a timed hint is active; the shop and studio close handlers call it
    /// before advancing so the timed hint disappears at once.
    /// </summary>
    void CloseAutoHint()
    {
        if(m_AutoHide)
        {
            ShowHint(false, TutorialHint.E_ShowType.Immediately);
            m_AutoHide = false;
        }
    }

    /// <summary>
    /// During SlideInventory, the first placeable report from the renderer named "ItemRenderer2"
    /// detaches this handler before advancing, so it advances only once.
    /// </summary>
    void OnCanBePlaced(bool yesNo, GuiInventoryRenderer rnd)
    {
        if (yesNo)
        {
            if (rnd.Name == "ItemRenderer2" && tutorial.progress == Tutorial.E_Progress.SlideInventory)
            {
                GuiInventoryRenderer.CanBePlaced -= OnCanBePlaced;
                tutorial.Advance(true, false, true);
            }
        }
    }

    /// <summary>
    /// UpdateHint may call this every frame while auto-hide is active; the cached state means the
    /// hint component is called only on a real change.
    /// </summary>
    void ShowHint(bool show, TutorialHint.E_ShowType showType = TutorialHint.E_ShowType.GreenFade)
    {
        if (m_HintShown == show)
        {
            return;
        }

        m_HintShown = show;
        m_TutorialHint.Show(show, showType);
    }

    /// <summary>
    /// Invoked through tutorial.ShowTutorial; on hide, finger animations stop immediately only for
    /// the Immediately show type.
    /// </summary>
    void OnShowTutorial(bool show, TutorialHint.E_ShowType showType)
    {
        ShowHint(show, showType);
        if (show)
        {
            //do nothing, because it will start playing after the delaytime is over or the script triggers it
        }
        else
        {
            m_TutorialFingerManager.StopAnimations(showType == TutorialHint.E_ShowType.Immediately ? true : false);
        }
    }

    /// <summary>
    /// DragPart advances only on a drag-caused change, but the orbit origin is refreshed on any
    /// change in that step. ConnectFirstPart advances on any change, and AssembleWholeModel
    /// advances once the model reports completed.
    /// </summary>
    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        switch (tutorial.progress)
        {
            case Tutorial.E_Progress.DragPart:
                if (reason == E_ChangeWG_Reason.Drag)
                {
                    tutorial.Advance(true, false, true);
                }

                m_OrbitOrigin = GameCamera.Instance.Transform.rotation;
                break;

            case Tutorial.E_Progress.ConnectFirstPart:
                tutorial.Advance(true, false, true);
                break;

            case Tutorial.E_Progress.AssembleWholeModel:
                if (model.completed)
                {
                    tutorial.Advance(true, true, true);
                }
                break;
        }
    }

    /// <summary>
    /// Each model handler advances only its own step and ignores events while an advance is
    /// running.
    /// </summary>
    void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (tutorial.advancing)
        {
            return;
        }

        if (tutorial.progress == Tutorial.E_Progress.PaintFirstPart)
        {
            tutorial.Advance(true, false, true);
        }
    }

    void OnApplySticker(Model.StickerRecord sticker)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (tutorial.advancing)
        {
            return;
        }

        if (tutorial.progress == Tutorial.E_Progress.ApplySticker)
        {
            tutorial.Advance(true, false, true);
        }
    }

    void OnModifySticker(Model.StickerRecord sticker)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (tutorial.advancing)
        {
            return;
        }

        if (tutorial.progress == Tutorial.E_Progress.DragSticker)
        {
            tutorial.Advance(true, false, true);
        }
    }

    /// <summary>
    /// Ignored during an advance; the button is hidden before the tutorial is told to skip.
    /// </summary>
    void OnSkipTutorial()
    {
        if (tutorial.advancing)
        {
            return;
        }

        m_ButtonSkipTutorial.IsVisible = false;
        tutorial.SkipTutorial();
    }

    /// <summary>
    /// Opening sets the flag UpdateStates reads for the PaintShop step; closing during AfterPainted
    /// closes the timed hint and advances.
    /// </summary>
    void OnShowPaintShop(bool st)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (st)
        {
            m_PaintShopOpen = true;
        }
        else
        {
            m_PaintShopOpen = false;

            if (tutorial.progress == Tutorial.E_Progress.AfterPainted)
            {
                CloseAutoHint();
                tutorial.Advance(true, true, true);
            }
        }
    }

    /// <summary>
    /// Only closing the studio during InPhotoStudio matters here; opening is polled in
    /// UpdateStates.
    /// </summary>
    void OnShowPhotoStudio(bool st)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (!st && tutorial.progress == Tutorial.E_Progress.InPhotoStudio)
        {
            CloseAutoHint();
            tutorial.Advance(true, true, true);
        }
    }

    /// <summary>
    /// Same pattern as the paint shop, with AfterStickered as the step finished by closing.
    /// </summary>
    void OnShowStickerShop(bool st)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (st)
        {
            m_StickerShopOpen = true;
        }
        else
        {
            m_StickerShopOpen = false;

            if (tutorial.progress == Tutorial.E_Progress.AfterStickered)
            {
                CloseAutoHint();
                tutorial.Advance(true, true, true);
            }
        }
    }

    /// <summary>
    /// During MainMenu the hint follows game mode visibility directly with a normal fade, besides
    /// the flag UpdateHint reads.
    /// </summary>
    void OnShowGameMode(bool st)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        m_GameModeOpen = st;
        if (tutorial.progress == Tutorial.E_Progress.MainMenu)
        {
            ShowHint(m_GameModeOpen, TutorialHint.E_ShowType.NormalFade);
        }
    }

    /// <summary>
    /// Only right-side page index 2 during TurnThePage sets the flag.
    /// </summary>
    void OnPageWasFinished(bool leftPage, int finishedIndex)
    {
        if (!tutorial.inProgress)
        {
            return;
        }

        if (finishedIndex == 2 && !leftPage && tutorial.progress == Tutorial.E_Progress.TurnThePage)
        {
            m_TurnThePageDone = true;
        }
    }

    /// <summary>
    /// Checks only the scene name and current step, not tutorial.inProgress.
    /// </summary>
    void OnPreLoadScene(string name)
    {
        if (name == "hub" && tutorial.progress == Tutorial.E_Progress.MainMenu)
        {
            tutorial.Advance(true, false, true);
        }
    }
}
