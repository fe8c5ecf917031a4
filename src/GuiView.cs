using UnityEngine;

/// <summary>
/// A screen or popup: a child node of a frontend, shown while it is on the frontend's stack.
/// Hooks, in the order the frontend calls them: OnInitialize once (when the frontend starts);
/// on a push OnOpen, then OnVisible as the view is shown, then OnActivated as it becomes the top
/// view; OnDeactivated when another view is pushed over it; OnHidden and OnVisible when a view that
/// hides the views under it (StackModifier) is pushed over it or popped; on a pop OnDeactivated,
/// OnHidden, then OnClosed. OnUpdate runs every frame while the view is shown. OnEscape gets the
/// Escape key (KeyDown, then KeyUp) while the view is the top view: true swallows it; a KeyUp it
/// does not swallow closes the view.
/// </summary>
public abstract class GuiView : GuiBehaviour
{
	[SerializeField]
	private E_GuiStackModifier m_StackModifier = E_GuiStackModifier.None;

	private GuiFrontend m_Frontend;
	private bool m_IsOpen;

	public GuiView()
	{
	}

	public GuiFrontend Frontend
	{
		get { return m_Frontend != null ? m_Frontend : GetComponentInParent<GuiFrontend>(); }
	}

	/// <summary>
	/// The top node of the view's tree.
	/// </summary>
	public GuiBehaviour Root
	{
		get { return this; }
	}

	public E_GuiStackModifier StackModifier
	{
		get { return m_StackModifier; }
		set { m_StackModifier = value; }
	}

	/// <summary>
	/// True while the view is on its frontend's stack.
	/// </summary>
	public bool IsOpen
	{
		get { return m_IsOpen; }
	}

	public void Close()
	{
		Close(false);
	}

	/// <summary>
	/// Pops the view from its frontend; with force even when the frontend does not allow it.
	/// </summary>
	public void Close(bool force)
	{
		GuiFrontend frontend = Frontend;
		if (frontend != null)
			frontend.PopView(this, force);
	}

	internal void SetFrontend(GuiFrontend frontend)
	{
		m_Frontend = frontend;
	}

	internal void Open()
	{
		m_IsOpen = true;
		OnOpen();
	}

	internal void Closed()
	{
		m_IsOpen = false;
		OnClosed();
		OnAfterClosed();
	}

	internal void Activate()
	{
		OnActivated();
	}

	internal void Deactivate()
	{
		OnDeactivated();
	}

	internal bool Escape()
	{
		return OnEscape();
	}

	/// <summary>
	/// Runs after OnClosed, whatever the overrides of OnClosed do.
	/// </summary>
	internal virtual void OnAfterClosed()
	{
	}

	protected virtual void OnOpen() {}
	protected virtual void OnClosed() {}
	protected virtual void OnActivated() {}
	protected virtual void OnDeactivated() {}
	protected virtual bool OnEscape() { return false; }
}
