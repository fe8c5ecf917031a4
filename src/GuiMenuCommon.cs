/*
 * Shared base for work menus that offer two controls for the current model: a button that
 * highlights the model's animated parts, and a toggle for the cross-section view. OnUpdate sets
 * both controls' visibility each frame from the model's work group, animation readiness and
 * cross-section availability. It also keeps the toggle's value in step with whether the
 * cross-section is shown.
 */
using UnityEngine;
using System.Collections;


public abstract class GuiMenuCommon : GuiMenu
{
	public const string BUTTON_ANIM_ACTIONS= "button_AnimActions";
	public const string TOGGLE_CROSS_SECTION = "toggle_CrossSection";
	
	protected const string ICON_NAME = "Icon";

	protected GuiToggle m_ToggleCrossSection;
	protected GuiButton m_ButtonAnimActions;

	/// <summary>
	/// True while HightLightRepeated runs, so another release does not start a second loop;
	/// OnHidden clears it after StopAllCoroutines, because a stopped coroutine never reaches its
	/// own reset.
	/// </summary>
	private bool m_HightLightingActive;
	
	private Model model
	{
		get { return Game.Instance.Model; }
	}

	protected override void OnInitialize()
    {
		base.OnInitialize();
		
		m_ButtonAnimActions = GetChild<GuiButton>(BUTTON_ANIM_ACTIONS);
		m_ToggleCrossSection = GetChild<GuiToggle>(TOGGLE_CROSS_SECTION);
		
		// highlight animated parts on model
		// trigger button repeated needed, because "released"-event is called only once and HightLight function is void
		m_ButtonAnimActions.Released =    delegate(GuiButton button) 
		{ 
			if (!m_HightLightingActive) StartCoroutine(HightLightRepeated());
		};
		m_ButtonAnimActions.Repeated =    delegate(GuiButton button) { HighlightAnimatedPartsRepeated(); }; 
		m_HightLightingActive = false;
		
		m_ToggleCrossSection.ValueChanged = delegate(GuiToggle toggle)
		{
			// Toggle changes are ignored unless a model with an available cross-section manager
			// exists.
			if (model && model.CrossSectionMgr && model.CrossSectionMgr.isAvailable)
			{
				model.CrossSectionMgr.ShowCrossSection(toggle.Value);
			}
		};
	}
	
	protected override void OnVisible()
	{
        base.OnVisible();
		// Both controls start hidden until the next OnUpdate decides their visibility.
		m_ToggleCrossSection.IsVisible = false;
		m_ButtonAnimActions.IsVisible = false;
	}

	protected override void OnHidden()
	{
		// Stops the highlight coroutine and resets its flag.
		StopAllCoroutines();
		m_HightLightingActive = false;
		base.OnHidden();
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// No model, or a missing or empty work group, hides both controls.
		bool hideSelf = (model) ? (model.WorkGroup == null || model.WorkGroup.empty) : true;
		bool hasCrossSection = (model) ? (model.CrossSectionMgr && model.CrossSectionMgr.isAvailable) : false;
		bool isAnimated = (model) ? model.IsAnimationReady() : false;
		
		bool showAnimActions = (!hideSelf && isAnimated);
		bool showCrossSection = (!hideSelf && hasCrossSection);
		
		m_ButtonAnimActions.IsVisible = showAnimActions;

		m_ToggleCrossSection.IsVisible = showCrossSection;
		// The value is rewritten every frame from the manager, so the toggle mirrors the shown
		// state even when it changes elsewhere.
		m_ToggleCrossSection.Value = hasCrossSection && model.CrossSectionMgr.isShown;
	}
	
	// find animated parts in item model and blink the related turner
	private void HighlightAnimatedPartsRepeated()
	{
		for (int i = 0; i < model.AnimParams.Count; i++)
		{
			model.AnimParams[i].Highlight();
		}
	}
	
	private void HighlightAnimatedParts()
	{
		for (int i = 0; i < model.AnimParams.Count; i++)
		{
			model.AnimParams[i].Highlight();
		}
		
		if(model.AnimParams.Count > 0)
		{
            // The hint appears only when there is at least one animated part, once per tick.
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5006, true, StaticHint.E_HintPriority.Medium);
        }
	}
	
	private IEnumerator HightLightRepeated()
	{
		m_HightLightingActive = true;
		// Two ticks highlight at the start and 0.5 s later; the flag clears about 1 s after
		// starting.
		int numTicks = 2;
		while (numTicks > 0)
		{
			numTicks -= 1;
			HighlightAnimatedParts();
			yield return new WaitForSeconds(0.5f);
		}
		m_HightLightingActive = false;
	}
}
