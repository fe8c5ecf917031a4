/*
 * Runs the box screen for the current model. Each OnUpdate derives from model, box and tutorial
 * state whether the hub button, start-assembly button and disassemble button appear, fading the
 * two action buttons in and out through their interpolators. It also shows a tapping-finger hint
 * on the closed box. Taps on the cover area go to the box hit test unless the touch moved, and the
 * start button begins bag assembly. Disassembly asks through a yes/no popup, then runs a coroutine
 * that fades out, closes the cover if it is open, and resets the model.
 */
using UnityEngine;
using System;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;

public class GuiMenuBox : GuiMenu
{
	private const string BUTTON_HUB = "button_Hub";
	private const string BUTTON_START_ASS = "button_StartAssembly";
	private const string BUTTON_DISASSEMBLE = "button_Disassemble";
	private const string BUTTON_COVER_HIT = "button_CoverHitTest";
	private const string GROUP_ANIM_TAP = "animFinger_Tap";
    private const string TOP_BACKGROUND = "TopBackground";

	private GuiButton m_ButtonStart;
	private GuiButton m_ButtonDisassemble;
	private GuiButton m_ButtonHub;
	private GuiButton m_ButtonCoverHitTest;
	
	private GuiTransformInterpolator m_ButtonStart_Interp;
	private GuiTransformInterpolator m_ButtonDisassemble_Interp;
	
	private TutorialFinger m_AnimFinger_Tap;
	
	/// <summary>
	/// The two animation flags are set when a button's fade-out starts and cleared by its
	/// reverse-done callback.
	/// </summary>
	private bool m_StartEnabled = false;
	private bool m_AnimInProgress_Start = false;
	private bool m_AnimInProgress_Disassemble = false;
	
	private Vector3 m_PrevHitTestPos;

	private GuiBehaviour m_Behaviour = null;
	private GuiBehaviour Behaviour {
		get {
			if(object.Equals(m_Behaviour, null))
			{
				m_Behaviour = this.gameObject.GetComponent<GuiBehaviour>();
			}
			
			return m_Behaviour;
		}
	}
	
	private Model model
	{
		get { return Game.Instance.Model; }
	}
	
	private GuiCanvas Canvas
	{
		get { return Behaviour.GuiTransform.Canvas; }
	}
	
	/// <summary>
	/// Set by the start button, flipped by each accepted cover tap, and reset when the menu becomes
	/// visible; while true, the tap hint is not restarted.
	/// </summary>
	private bool m_ReadyToStart = false;
    private GuiImage m_ImageTopBackground;

    protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_ButtonHub = GetChild<GuiButton>(BUTTON_HUB);
		m_ButtonStart = GetChild<GuiButton>(BUTTON_START_ASS);
		m_ButtonStart.IsVisible = false;
		m_ButtonStart.Released = delegate(GuiButton button)
		{
			m_ReadyToStart = true;
			
			// A completed model, or one with all bags assembled, restarts from
			// completedBagChapterIndex instead of the current bag.
			if(model.completed || model.Box.allBagsAssembled)
			{	
				model.Box.SetCurrentBag(model.Box.completedBagChapterIndex);
			}
			
			Game.Instance.StartBagAssembly(model.Box.currentBag);
		};
		
		m_ButtonStart_Interp = m_ButtonStart.GetComponent<GuiTransformInterpolator>();
		m_ButtonStart_Interp.InterpolatorReverseDone += OnInterpRevDone_Start;
		
		m_ButtonDisassemble = GetChild<GuiButton>(BUTTON_DISASSEMBLE);
		m_ButtonDisassemble.IsVisible = false;
		m_ButtonDisassemble.Released = delegate(GuiButton button)
		{
			ShouldReallyDisassemble();
		};
		
		m_ButtonDisassemble_Interp = m_ButtonDisassemble.GetComponent<GuiTransformInterpolator>();
		m_ButtonDisassemble_Interp.InterpolatorReverseDone += OnInterpRevDone_Disassemble;
		
		m_ButtonCoverHitTest = GetChild<GuiButton>(BUTTON_COVER_HIT);
		m_ButtonCoverHitTest.InputOpacity = E_InputOpacity.Transparent;
		m_ButtonCoverHitTest.Pressed = delegate(GuiButton button)
		{
			// The press position is stored so that the release handler can tell a tap from a drag.
			m_PrevHitTestPos = Input.mousePosition;
		};
		
		m_ButtonCoverHitTest.Released = delegate(GuiButton button)
		{
			if(!model.hasBox)
				return;
			
			if(HasTouchMoved())
				return;
			
			m_ReadyToStart = !m_ReadyToStart;
			
			Vector3 mousePosPixel = Input.mousePosition;
			model.Box.TouchHitTest(mousePosPixel);
		};
		
		GuiGroup animGroup = GetChild<GuiGroup>(GROUP_ANIM_TAP);
		m_AnimFinger_Tap = animGroup.GetComponent<TutorialFinger>();

        m_ImageTopBackground = GetChild<GuiImage>(TOP_BACKGROUND);
    }

    private bool HasTouchMoved()
	{
		// Movement beyond 20 units, scaled by GameGui.ToDpi, counts as a drag, so the threshold
		// follows screen density.
		if(Vector3.Distance(m_PrevHitTestPos, Input.mousePosition) > GameGui.ToDpi(20))
		{
			return true;
		}
		
		return false;
	}
	
	protected override void OnDeinitialize()
    {
		base.OnDeinitialize();
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		m_ReadyToStart = false;
    }
	
	protected override void OnHidden()
    {
		base.OnHidden();
	}

    protected override void OnUpdate()
    {
        base.OnUpdate();

        bool tutorialInProgress = tutorial.inProgress;

        m_ButtonHub.IsVisible = !tutorialInProgress;
        m_ImageTopBackground.IsVisible = !tutorialInProgress;

        // Start is enabled when the model is completed, all bags are assembled, or a current bag
        // is out, and never while the box animates; during the tutorial it is enabled only from
        // OpenModelSelection_Menu on.
        m_StartEnabled = (model.completed || model.Box.allBagsAssembled
			 ||(model.Box.currentBag != null  && model.Box.isBagOut )) && !model.Box.isAnimating;

        m_StartEnabled &= !tutorialInProgress || tutorial.progress >= Tutorial.E_Progress.OpenModelSelection_Menu;

		bool show_Start = m_StartEnabled;
		// A mismatch means a transition is needed. When hiding, IsVisible stays true until the
		// reverse-done callback, so the flag stops the fade-out from restarting every frame. When
		// showing, the button becomes visible at once and plays forward from alpha 0.
		if(m_ButtonStart.IsVisible != show_Start)
		{
			if(!show_Start)
			{
				if(!m_AnimInProgress_Start)
				{
					m_ButtonStart_Interp.Behaviour.FadeAlpha = 1;
					m_ButtonStart_Interp.Play(t:true, queue:false);
					
					m_AnimInProgress_Start = true;
				}
			}
			else
			{
				m_ButtonStart_Interp.Behaviour.FadeAlpha = 0;
				m_ButtonStart_Interp.Play(t:false, queue:false);
				
				m_ButtonStart.IsVisible = true;
			}
		}
		
		// Disassemble shows only when the model has progress and no tutorial runs; it stays hidden
		// while a bag is out of a multi-bag box or a slide-out animation plays.
		bool is_MultiBag = !model.Box.isSingleBag && model.Box.isBagOut;
		bool is_SlideOut = model.Box.isAnimating && model.Box.isAnimSlideOut;
		bool show_Disassemble = !is_MultiBag 
			&& !is_SlideOut
				&& model.GetProgress() > 0 && !tutorialInProgress;
		
		if(m_ButtonDisassemble.IsVisible != show_Disassemble)
		{
			if(!show_Disassemble)
			{
				if(!m_AnimInProgress_Disassemble)
				{
					m_ButtonDisassemble_Interp.Behaviour.FadeAlpha = 1;
					m_ButtonDisassemble_Interp.Play(t:true, queue:false);
					
					m_AnimInProgress_Disassemble = true;
				}
			}
			else
			{
				m_ButtonDisassemble_Interp.Behaviour.FadeAlpha = 0;
				m_ButtonDisassemble_Interp.Play(t:false, queue:false);
				m_ButtonDisassemble.IsVisible = true;
			}
		}
		
		if(!tutorialInProgress)
		{
			// The hint stops immediately while the box animates or its cover is open. It restarts
			// only after the previous hint finished, with the box closed and still and no pending
			// start tap.
			if(model.Box.isAnimating || model.Box.isCoverOpened)
			{
				if(m_AnimFinger_Tap.state != TutorialFinger.E_TutorialState.Finish)
					StopBoxTapAnimation(true);
			}
			else if(!model.Box.isCoverOpened && !model.Box.isAnimating && !m_ReadyToStart)
			{
				if(m_AnimFinger_Tap.state == TutorialFinger.E_TutorialState.Finish)
				{
					StartBoxTapAnimation();
				}
			}
		}
	}

	private void OnInterpRevDone_Start(GuiTransformInterpolator interpolator)
	{
		m_ButtonStart.IsVisible = false;
		m_AnimInProgress_Start = false;
	}
	
	private void OnInterpRevDone_Disassemble(GuiTransformInterpolator interpolator)
	{
		m_ButtonDisassemble.IsVisible = false;
		m_AnimInProgress_Disassemble = false;
	}

	private void ShouldReallyDisassemble()
	{
		GuiViewPopupYesNoPaint popup = (GuiViewPopupYesNoPaint)Frontend.PushView("Popup_DisassemblyYesNo");
		
		if(popup.FastIsNull()) return;

		popup.Caption.TextID = 1013;
		popup.Text.TextID = 1014;
		
		popup.HasClosed += delegate(bool result)
		{
			if(result)
			{
				Coroutines.Start(_DisassembleModel());
			}
		};
	}

	private IEnumerator _DisassembleModel()
	{
		// With the cover open, the fade runs alongside the cover closing and the coroutine waits
		// on the cover; otherwise it waits on a 0.25 s fade.
		if(model.Box.isCoverOpened)
		{
			GuiFader.FadeIn(0.4f);
			yield return model.Box.OpenCloseCover(false, true);
		}
		else
		{
			yield return GuiFader.FadeIn(0.25f);
		}

		// The model is reset behind the faded screen before fading back in.
		yield return Game.Instance.ResetModel();
		
		GuiFader.FadeOut(0.25f);
	}
	
	private void StartBoxTapAnimation()
	{
		// The finger is placed at 60% of canvas width and 72% of height; for example, a 1000 by
		// 800 canvas gives (600, 576).
		m_AnimFinger_Tap.SetStartPos(new Vector2(Canvas.Size.x * 0.6f, Canvas.Size.y * 0.72f));
		m_AnimFinger_Tap.Show(true, false);
	}
	
	private void StopBoxTapAnimation(bool immediately)
	{
		m_AnimFinger_Tap.Show(false, immediately);
	}
}
