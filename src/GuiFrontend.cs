using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns a stack of views. Its views are the GuiView nodes below it, looked up by GameObject name or
/// by type; a view not on the stack is hidden (its GameObject inactive). The frontend starts on its
/// first Start (or first use): it hides and initializes every view (children before parents), calls
/// OnInitialize, then OnShow; OnHide follows when it is disabled, OnDeinitialize when destroyed.
/// Pushing a view puts it on top (a view already on the stack stays where it is) and shows it in the
/// frontend's LateUpdate, after the caller has handed it its data; a view whose
/// StackModifier is HideUnderlayingViews hides the views under it that OnAllowHideView lets go.
/// Popping takes a view off wherever it is, unless OnAllowPopView refuses and force is not given.
///
/// Input: every frame it routes the InputManager's events. A touch goes to the views from the top of
/// the stack down, skipping hidden or disabled views; in a view it goes to the topmost visible,
/// enabled control under the point (later and deeper nodes are on top). An opaque view stops a touch
/// that starts inside its rectangle (the whole canvas when it has no size) and hits no control. The
/// control keeps the touch until it ends (see GuiEvent for bubbling and TakeOver). The Escape key
/// goes to the top view's OnEscape.
/// </summary>
public abstract class GuiFrontend : MonoBehaviour
{
	private List<GuiView> m_Views = new List<GuiView>();
	private List<GuiView> m_Stack = new List<GuiView>();
	private GuiView m_ActiveView;
	private GuiControl m_Capture;
	private bool m_Initialized;
	private bool m_Shown;
	private bool m_StackChanged;

	public GuiCanvas Canvas
	{
		get
		{
			GuiCanvas canvas = GetComponent<GuiCanvas>();
			return canvas != null ? canvas : gameObject.AddComponent<GuiCanvas>();
		}
	}

	public GuiView TopView
	{
		get { return m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1] : null; }
	}

	/// <summary>
	/// Whether a control holds the touch in progress (the scene behind the GUI leaves it alone).
	/// </summary>
	public bool HasCapture
	{
		get { return m_Capture != null; }
	}

	/// <summary>
	/// Whether a touch that begins at the screen point goes to a control.
	/// </summary>
	public bool HitsControl(Vector2 screenPoint)
	{
		return HitTest(Canvas.ScreenToCanvasPoint(screenPoint)) != null;
	}

	// PUSH

	public T PushView<T>() where T : GuiView
	{
		return (T)PushView(GetView<T>());
	}

	public GuiView PushView(string name)
	{
		return PushView(FindView(name));
	}

	public GuiView PushView(GuiView view)
	{
		Initialize();
		if (view == null)
			return null;
		if (m_Stack.Contains(view))
			return view;

		if (m_ActiveView != null)
		{
			GuiView active = m_ActiveView;
			m_ActiveView = null;
			active.Deactivate();
		}

		m_Stack.Add(view);
		view.Open();
		OnViewPushed(view);
		m_StackChanged = true;
		return view;
	}

	// POP

	public void PopView<T>() where T : GuiView
	{
		PopView(FindStacked<T>(), false);
	}

	public void PopView(string name)
	{
		PopView(FindStacked(name), false);
	}

	public void PopView(GuiView view)
	{
		PopView(view, false);
	}

	internal void PopView(GuiView view, bool force)
	{
		if (view == null || !m_Stack.Contains(view))
			return;
		if (!force && !OnAllowPopView(view))
			return;

		m_Stack.Remove(view);
		if (m_ActiveView == view)
		{
			m_ActiveView = null;
			view.Deactivate();
		}
		if (m_Capture != null && m_Capture.transform.IsChildOf(view.transform))
			m_Capture = null;
		view.IsVisible = false;
		view.Closed();
		OnViewPopped(view);
		UpdateStack();
	}

	public void PopAllViews(bool force = false)
	{
		for (int i = m_Stack.Count - 1; i >= 0; i--)
		{
			if (i < m_Stack.Count)
				PopView(m_Stack[i], force);
		}
	}

	/// <summary>
	/// Pops the views above the first view of type T on the stack.
	/// </summary>
	public void PopViewsUntil<T>() where T : GuiView
	{
		PopViewsUntil(FindStacked<T>(), false);
	}

	public void PopViewsUntil(string name)
	{
		PopViewsUntil(name, false);
	}

	/// <summary>
	/// Pops the views above the named view (the view stays); with force even views the frontend
	/// keeps. When the named view is not on the stack nothing is popped.
	/// </summary>
	public void PopViewsUntil(string name, bool force)
	{
		PopViewsUntil(FindStacked(name), force);
	}

	private void PopViewsUntil(GuiView view, bool force)
	{
		int index = m_Stack.IndexOf(view);
		if (index < 0)
			return;
		for (int i = m_Stack.Count - 1; i > index; i--)
		{
			if (i < m_Stack.Count)
				PopView(m_Stack[i], force);
		}
	}

	// QUERIES

	/// <summary>
	/// The view of type T: the topmost on the stack, else any of the frontend's views (or none with
	/// stackedOnly). A view of exactly type T wins over one derived from it.
	/// </summary>
	public T GetView<T>(bool stackedOnly) where T : GuiView
	{
		Initialize();
		RegisterViews();
		T view = FindStacked<T>();
		if (view != null || stackedOnly)
			return view;
		return FindView<T>(m_Views);
	}

	public T GetView<T>() where T : GuiView
	{
		return GetView<T>(false);
	}

	/// <summary>
	/// Whether a view of type T is on the stack; without includeHidden only a shown one counts.
	/// </summary>
	public bool Contains<T>(bool includeHidden) where T : GuiView
	{
		T view = FindStacked<T>();
		return view != null && (includeHidden || view.IsVisible);
	}

	public bool Contains<T>() where T : GuiView
	{
		return Contains<T>(true);
	}

	public bool Contains(string name)
	{
		return FindStacked(name) != null;
	}

	private T FindStacked<T>() where T : GuiView
	{
		List<GuiView> stack = new List<GuiView>(m_Stack);
		stack.Reverse();
		return FindView<T>(stack);
	}

	private GuiView FindStacked(string name)
	{
		for (int i = m_Stack.Count - 1; i >= 0; i--)
		{
			if (m_Stack[i].name == name)
				return m_Stack[i];
		}
		return null;
	}

	private static T FindView<T>(List<GuiView> views) where T : GuiView
	{
		foreach (GuiView view in views)
		{
			if (view != null && view.GetType() == typeof(T))
				return (T)view;
		}
		foreach (GuiView view in views)
		{
			if (view is T)
				return (T)view;
		}
		return null;
	}

	private GuiView FindView(string name)
	{
		Initialize();
		RegisterViews();
		foreach (GuiView view in m_Views)
		{
			if (view != null && view.name == name)
				return view;
		}
		Debug.LogError(string.Format("{0}: no view named '{1}'", this.name, name));
		return null;
	}

	// SOUND

	public void SetVolume(float volume)
	{
		Audio.volume = volume;
	}

	public void PlayOneShot(AudioClip clip)
	{
		if (clip != null)
			Audio.PlayOneShot(clip);
	}

	private AudioSource Audio
	{
		get
		{
			AudioSource audio = GetComponent<AudioSource>();
			return audio != null ? audio : gameObject.AddComponent<AudioSource>();
		}
	}

	// HOOKS

	protected virtual void OnInitialize() {}
	protected virtual void OnDeinitialize() {}
	protected virtual void OnShow() {}
	protected virtual void OnHide() {}
	protected virtual void OnViewPushed(GuiView view) {}
	protected virtual void OnViewPopped(GuiView view) {}
	protected virtual bool OnAllowPopView(GuiView view) { return true; }
	protected virtual bool OnAllowHideView(GuiView view) { return true; }

	// STATE

	private void Initialize()
	{
		if (m_Initialized)
			return;
		m_Initialized = true;
		if (GetComponent<GuiCanvas>() == null)
			gameObject.AddComponent<GuiCanvas>();
		RegisterViews();
		OnInitialize();
		if (isActiveAndEnabled)
			Show();
	}

	/// <summary>
	/// Takes in the views below the frontend that it does not know yet: hides and initializes them.
	/// </summary>
	private void RegisterViews()
	{
		List<GuiView> added = new List<GuiView>();
		foreach (GuiView view in GetComponentsInChildren<GuiView>(true))
		{
			if (m_Views.Contains(view))
				continue;
			m_Views.Add(view);
			added.Add(view);
			view.SetFrontend(this);
			view.IsVisible = false;
		}
		foreach (GuiView view in added)
			view.InitializeTree();
	}

	private void Show()
	{
		if (m_Shown)
			return;
		m_Shown = true;
		OnShow();
	}

	private void Hide()
	{
		if (!m_Shown)
			return;
		m_Shown = false;
		OnHide();
	}

	/// <summary>
	/// Shows the views that are not hidden by a view above them, hides the others, and activates the
	/// top view.
	/// </summary>
	private void UpdateStack()
	{
		m_StackChanged = false;
		List<GuiView> stack = new List<GuiView>(m_Stack);
		bool[] visible = new bool[stack.Count];
		bool hiding = false;
		for (int i = stack.Count - 1; i >= 0; i--)
		{
			visible[i] = !hiding || !OnAllowHideView(stack[i]);
			if (stack[i].StackModifier == E_GuiStackModifier.HideUnderlayingViews)
				hiding = true;
		}
		for (int i = stack.Count - 1; i >= 0; i--)
		{
			if (!visible[i] && m_Stack.Contains(stack[i]))
				stack[i].IsVisible = false;
		}
		for (int i = 0; i < stack.Count; i++)
		{
			if (visible[i] && m_Stack.Contains(stack[i]))
				stack[i].IsVisible = true;
		}

		GuiView top = TopView;
		if (top != m_ActiveView)
		{
			GuiView previous = m_ActiveView;
			m_ActiveView = top;
			if (previous != null && m_Stack.Contains(previous))
				previous.Deactivate();
			if (top != null)
				top.Activate();
		}
	}

	// INPUT

	private void RouteInput()
	{
		InputManager.Update();
		List<InputManager.Entry> events = new List<InputManager.Entry>(InputManager.Events);
		foreach (InputManager.Entry entry in events)
		{
			if (entry.Type == GuiEvent.Type.KeyDown || entry.Type == GuiEvent.Type.KeyUp)
				RouteEscape(entry.Type);
			else
				RouteTouch(entry.Type, entry.Touch);
		}
	}

	private void RouteEscape(GuiEvent.Type type)
	{
		GuiView top = TopView;
		if (top == null)
			return;
		GuiEvent.Current = new GuiEvent(type, Vector2.zero, null);
		bool handled = top.Escape();
		if (!handled && type == GuiEvent.Type.KeyUp && top == TopView)
			top.Close();
	}

	private void RouteTouch(GuiEvent.Type type, TouchEvent touch)
	{
		Vector2 point = Canvas.ScreenToCanvasPoint(touch.Position);
		if (type == GuiEvent.Type.TouchBegin)
		{
			m_Capture = HitTest(point);
		}
		// A control hidden while it holds the touch hands the rest of it to the nearest shown
		// control above it (a list row emptied during a drag out of the list).
		while (m_Capture != null && !m_Capture.IsVisible)
			m_Capture = ParentControl(m_Capture);
		if (m_Capture == null)
			return;

		Dispatch(new GuiEvent(type, point, touch), m_Capture);
		if (type == GuiEvent.Type.TouchEnd || type == GuiEvent.Type.TouchCanceled)
			m_Capture = null;
	}

	/// <summary>
	/// Sends the event to the target, then up through the controls above it.
	/// </summary>
	private void Dispatch(GuiEvent e, GuiControl target)
	{
		GuiEvent.Current = e;
		e.OriginalTarget = target;
		e.EventPhase = GuiEvent.Phase.Down;
		for (GuiControl control = target; control != null; control = ParentControl(control))
		{
			e.CurrentTarget = control;
			control.HandleEvent();
			if (e.TakenOver)
			{
				e.TakenOver = false;
				TakeOver(e);
			}
			if (control == null || !e.Bubbles || (e.Used && control.InputOpacity == E_InputOpacity.Opaque))
				break;
			e.EventPhase = GuiEvent.Phase.Up;
		}
	}

	/// <summary>
	/// The rest of the touch goes to e.CurrentTarget; the controls it was taken from are cancelled.
	/// </summary>
	private void TakeOver(GuiEvent e)
	{
		GuiControl previous = m_Capture;
		m_Capture = e.CurrentTarget;
		if (previous == null || previous == m_Capture)
			return;

		GuiEvent cancel = new GuiEvent(GuiEvent.Type.TouchCanceled, e.Point, e.InputEvent);
		for (GuiControl control = previous; control != null && control != m_Capture; control = ParentControl(control))
		{
			GuiEvent.Current = cancel;
			cancel.CurrentTarget = control;
			control.HandleEvent();
		}
		GuiEvent.Current = e;
	}

	private GuiControl HitTest(Vector2 point)
	{
		for (int i = m_Stack.Count - 1; i >= 0; i--)
		{
			GuiView view = m_Stack[i];
			if (view == null || !view.gameObject.activeInHierarchy || !view.IsEnabled)
				continue;

			GuiControl[] controls = view.GetComponentsInChildren<GuiControl>(false);
			for (int j = controls.Length - 1; j >= 0; j--)
			{
				GuiControl control = controls[j];
				Vector2 p = point;
				if (control.IsActiveAndEnabledInTree && control.CanHandleEvent(ref p) && InsideLists(control, point))
					return control;
			}

			if (view.InputOpacity == E_InputOpacity.Opaque)
			{
				Rect area = view.GuiTransform.Position;
				if (area.width <= 0 || area.height <= 0 || area.Contains(point))
					return null;
			}
		}
		return null;
	}

	/// <summary>
	/// Whether the point lies within each list whose row holds the control: a row scrolled out of its list is not
	/// hit; the list's own buttons beside it are.
	/// </summary>
	private static bool InsideLists(GuiControl control, Vector2 point)
	{
		for (Transform row = control.transform; row.parent != null; row = row.parent)
		{
			GuiCoreList list = row.parent.GetComponent<GuiCoreList>();
			if (list != null && list.IsRow(row) && !list.GuiTransform.Position.Contains(point))
				return false;
		}
		return true;
	}

	private static GuiControl ParentControl(GuiControl control)
	{
		for (Transform t = control.transform.parent; t != null; t = t.parent)
		{
			GuiControl parent = t.GetComponent<GuiControl>();
			if (parent != null)
				return parent;
		}
		return null;
	}

	// MONOBEHAVIOUR

	private void Start()
	{
		Initialize();
	}

	private void OnEnable()
	{
		if (m_Initialized)
			Show();
	}

	private void OnDisable()
	{
		Hide();
	}

	private void Update()
	{
		Initialize();
		RouteInput();
	}

	private void LateUpdate()
	{
		// A view shown here may push another (its OnVisible): that one is shown in the same frame.
		while (m_StackChanged)
			UpdateStack();
	}

	private void OnDestroy()
	{
		Hide();
		if (!m_Initialized)
			return;
		foreach (GuiView view in m_Views)
		{
			if (view != null)
				view.DeinitializeTree();
		}
		OnDeinitialize();
	}
}
