/*
 * Shows one static hint text in response to show and hide events raised by the persistent
 * StaticHint singleton. The handlers are attached in OnInitialize and detached in OnDeinitialize.
 * Show requests are dropped while a workbench or tutorial hint is on screen. A TextID of zero
 * marks "no hint", which lets OnVisible keep the group hidden.
 */
using UnityEngine;

public class GuiViewHint : GuiView
{
	GuiBehaviour	m_Group = null;
	GuiText			m_Text = null;
	GuiBehaviourAnimation m_GuiBehavAnim;

	
	public GuiViewHint() : base()
	{
		this.InputOpacity			= E_InputOpacity.Opaque;
	}


	protected override void		OnInitialize()
	{
		base.OnInitialize();

		SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowStaticHint += OnShowStaticHint;
		SingletonMonoBehaviourPersistent<StaticHint>.Instance.HideStaticHint += OnHideStaticHint;

		m_Group		= this.GetChild("/StaticHint", true);
		m_Text		= m_Group.GetChild<GuiText>(true);
		m_GuiBehavAnim = m_Group.GetComponent<GuiBehaviourAnimation>();
	}

	protected override void		OnVisible()
	{
		base.OnVisible();

		// Zero means no hint was shown since the last hide, so the group and its animation stay
		// off when the view reappears.
		if (m_Text.TextID == 0)
		{
			m_Group.IsVisible = false;
			m_GuiBehavAnim.Stop();
		}
	}

	protected override void		OnHidden()
	{
		StaticHint staticHint = SingletonMonoBehaviourPersistent<StaticHint>.Instance;

		// Reset is skipped when the singleton instance compares as null.
		if (!staticHint.FastIsNull())
			SingletonMonoBehaviourPersistent<StaticHint>.Instance.Reset();

		base.OnHidden();
	}

	protected override void		OnDeinitialize()
	{
		m_Group = null;
		m_Text = null;
		m_GuiBehavAnim = null;

		if (!SingletonMonoBehaviourPersistent<StaticHint>.Instance.FastIsNull())
		{
			SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowStaticHint -= OnShowStaticHint;
			SingletonMonoBehaviourPersistent<StaticHint>.Instance.HideStaticHint -= OnHideStaticHint;
		}

		base.OnDeinitialize();
	}

	private void	OnShowStaticHint(int textID, bool force)
	{
		if (GuiMenuWorkbench.HintShown)
			return;

		// The tutorial checks apply only when a Tutorial instance exists. The force flag bypasses
		// only the unfinished-tutorial check, never the hintShown check.
		if (SingletonMonoBehaviourPersistent<Tutorial>.Instance != null)
		{
			if (SingletonMonoBehaviourPersistent<Tutorial>.Instance.hintShown)
				return;
			if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished && !force)
				return;
		}

		m_Text.TextID		= textID;
		m_Group.IsVisible	= true;
		m_GuiBehavAnim.Play();
	}

	private void	OnHideStaticHint()
	{
		// Clearing TextID to zero is what OnVisible tests, so a later re-show stays hidden.
		m_Text.TextID		= 0;
		m_Group.IsVisible	= false;
		m_GuiBehavAnim.Stop();
	}
}
