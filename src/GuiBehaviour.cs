using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base node of the GUI tree: one GameObject with a GuiTransform (its layout rectangle) and a
/// GuiBehaviour. Nothing is drawn; the node keeps its state and runs the lifecycle hooks.
/// Nodes inside a frontend are initialized by the frontend (children first); a node outside any
/// frontend initializes itself on Start. IsVisible is the GameObject's own active state, so OnVisible
/// and OnHidden follow the node becoming active or inactive in the hierarchy.
/// </summary>
[RequireComponent(typeof(GuiTransform))]
public class GuiBehaviour : MonoBehaviour
{
	[SerializeField]
	private bool m_IsEnabled = true;
	[SerializeField]
	private float m_FadeAlpha = 1.0f;
	[SerializeField]
	private E_InputOpacity m_InputOpacity = E_InputOpacity.Opaque;

	private bool m_Initialized;
	private bool m_HasChanged;

	private static bool m_IsQuitting;

	public GuiTransform GuiTransform
	{
		get
		{
			GuiTransform t = GetComponent<GuiTransform>();
			return t != null ? t : gameObject.AddComponent<GuiTransform>();
		}
	}

	/// <summary>
	/// The nearest GuiBehaviour above this node, or null at the top of the tree.
	/// </summary>
	public GuiBehaviour Parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				GuiBehaviour behaviour = t.GetComponent<GuiBehaviour>();
				if (behaviour != null)
					return behaviour;
			}
			return null;
		}
	}

	public string Name
	{
		get { return gameObject.name; }
		set { gameObject.name = value; }
	}

	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
		set
		{
			if (gameObject.activeSelf != value)
				gameObject.SetActive(value);
		}
	}

	public bool IsEnabled
	{
		get { return m_IsEnabled; }
		set { m_IsEnabled = value; }
	}

	public virtual float FadeAlpha
	{
		get { return m_FadeAlpha; }
		set { m_FadeAlpha = Mathf.Clamp01(value); }
	}

	public E_InputOpacity InputOpacity
	{
		get { return m_InputOpacity; }
		set { m_InputOpacity = value; }
	}

	/// <summary>
	/// The view this node belongs to.
	/// </summary>
	public GuiView View
	{
		get { return GetComponentInParent<GuiView>(); }
	}

	public GuiCanvas Canvas
	{
		get { return GuiTransform.Canvas; }
	}

	public bool IsQuitting
	{
		get { return m_IsQuitting; }
	}

	/// <summary>
	/// True while an interpolator or a behaviour animation of this node is playing.
	/// </summary>
	public bool HasActiveAnimation
	{
		get
		{
			foreach (GuiTransformInterpolator interpolator in GetComponents<GuiTransformInterpolator>())
				if (interpolator.IsPlaying)
					return true;
			foreach (GuiBehaviourAnimation animation in GetComponents<GuiBehaviourAnimation>())
				if (!animation.IsComplete)
					return true;
			return false;
		}
	}

	internal bool IsInitialized
	{
		get { return m_Initialized; }
	}

	/// <summary>
	/// True when this node and every node above it is visible and enabled.
	/// </summary>
	internal bool IsActiveAndEnabledInTree
	{
		get
		{
			if (!gameObject.activeInHierarchy)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (GuiBehaviour behaviour in t.GetComponents<GuiBehaviour>())
					if (!behaviour.m_IsEnabled)
						return false;
			}
			return true;
		}
	}

	// CHILDREN

	/// <summary>
	/// A child by path. "a/b" starts at this node; a leading '/' means the same. A single name
	/// without '/' is looked for among the direct children first, then anywhere below.
	/// Returns null when there is no such child or it has no T; a mandatory child that is missing is
	/// logged as an error.
	/// </summary>
	public T GetChild<T>(string path, bool mandatory) where T : Component
	{
		T child = FindChild<T>(path);
		if (child == null && mandatory)
			Debug.LogError(string.Format("{0}: missing child '{1}' of type {2}", name, path, typeof(T).Name));
		return child;
	}

	public T GetChild<T>(string path) where T : Component
	{
		return GetChild<T>(path, false);
	}

	public GuiBehaviour GetChild(string path, bool mandatory)
	{
		return GetChild<GuiBehaviour>(path, mandatory);
	}

	/// <summary>
	/// The first node below this one that has a T.
	/// </summary>
	public T GetChild<T>(bool mandatory) where T : Component
	{
		T[] children = GetChildren<T>(true);
		T child = children.Length > 0 ? children[0] : null;
		if (child == null && mandatory)
			Debug.LogError(string.Format("{0}: missing child of type {1}", name, typeof(T).Name));
		return child;
	}

	public T GetChild<T>() where T : Component
	{
		return GetChild<T>(false);
	}

	/// <summary>
	/// Every T below this node (not on the node itself), hidden ones too when includeHidden.
	/// </summary>
	public T[] GetChildren<T>(bool includeHidden) where T : Component
	{
		List<T> result = new List<T>();
		foreach (T c in GetComponentsInChildren<T>(includeHidden))
		{
			if (c.gameObject != gameObject)
				result.Add(c);
		}
		return result.ToArray();
	}

	private T FindChild<T>(string path) where T : Component
	{
		if (string.IsNullOrEmpty(path))
			return null;

		bool exact = path.StartsWith("/") || path.Contains("/");
		path = path.Trim('/');
		if (path.Length == 0)
			return null;

		Transform found = transform.Find(path);
		if (found == null && !exact)
			found = FindDeep(transform, path);
		return found != null ? found.GetComponent<T>() : null;
	}

	private static Transform FindDeep(Transform parent, string childName)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == childName)
				return child;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform found = FindDeep(parent.GetChild(i), childName);
			if (found != null)
				return found;
		}
		return null;
	}

	// CLONING

	/// <summary>
	/// A copy of this node and its children, placed beside it under the same parent. The copy is
	/// initialized when this node already is.
	/// </summary>
	public GuiBehaviour Instantiate()
	{
		GameObject copy = (GameObject)Object.Instantiate(gameObject);
		copy.transform.SetParent(transform.parent, false);
		GuiBehaviour behaviour = (GuiBehaviour)copy.GetComponent(GetType());
		if (m_Initialized)
			behaviour.InitializeTree();
		return behaviour;
	}

	public void DestroyImmediate()
	{
		Object.DestroyImmediate(gameObject);
	}

	/// <summary>
	/// Marks the node's look as changed (nothing is redrawn here).
	/// </summary>
	public void SetHasChanged()
	{
		SetHasChanged(true, false);
	}

	public void SetHasChanged(bool changed, bool children)
	{
		m_HasChanged = changed;
		if (children)
		{
			foreach (GuiBehaviour child in GetChildren<GuiBehaviour>(true))
				child.m_HasChanged = changed;
		}
	}

	// LIFECYCLE

	internal void Initialize()
	{
		if (m_Initialized)
			return;
		m_Initialized = true;
		OnInitialize();
	}

	internal void Deinitialize()
	{
		if (!m_Initialized)
			return;
		m_Initialized = false;
		OnDeinitialize();
	}

	/// <summary>
	/// Initializes every node of this subtree, children before their parents.
	/// </summary>
	internal void InitializeTree()
	{
		GuiBehaviour[] all = GetComponentsInChildren<GuiBehaviour>(true);
		for (int i = all.Length - 1; i >= 0; i--)
			all[i].Initialize();
	}

	internal void DeinitializeTree()
	{
		foreach (GuiBehaviour behaviour in GetComponentsInChildren<GuiBehaviour>(true))
			behaviour.Deinitialize();
	}

	internal void HandleEvent()
	{
		OnHandleEvent();
	}

	protected virtual void OnInitialize() {}
	protected virtual void OnDeinitialize() {}
	protected virtual void OnFinalCleanup() {}
	protected virtual void OnVisible() {}
	protected virtual void OnHidden() {}
	protected virtual void OnUpdate() {}
	protected virtual void OnHandleEvent() {}

	// MONOBEHAVIOUR

	private void Start()
	{
		if (GetComponentInParent<GuiFrontend>() == null)
			Initialize();
	}

	private void OnEnable()
	{
		if (m_Initialized)
			OnVisible();
	}

	private void OnDisable()
	{
		if (m_Initialized)
			OnHidden();
	}

	private void Update()
	{
		if (m_Initialized)
			OnUpdate();
	}

	private void OnDestroy()
	{
		Deinitialize();
		OnFinalCleanup();
	}

	private void OnApplicationQuit()
	{
		m_IsQuitting = true;
	}
}
