using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named slide of its node's layout over m_Duration seconds of Time. Initialize (the first call) takes the node's
/// present LocalPosition and LocalScale as the start pose; the end pose is the start moved by
/// m_Offset and scaled by m_Scale (or the rectangle given to SetTargetPos). Play(false, ...) moves
/// to the end pose and raises InterpolatorDone, Play(true, ...) moves back to the start pose and
/// raises InterpolatorReverseDone. With m_Fade the node's FadeAlpha goes along: to 1 toward the end
/// pose, to 0 toward the start pose. With queue a Play asked for while another runs waits for it.
/// </summary>
public class GuiTransformInterpolator : MonoBehaviour
{
	public delegate void InterpolatorHandler(GuiTransformInterpolator interpolator);

	public event InterpolatorHandler InterpolatorDone;
	public event InterpolatorHandler InterpolatorReverseDone;

	[SerializeField]
	private string m_Name = string.Empty;
	[SerializeField]
	private Vector2 m_Offset = Vector2.zero;
	[SerializeField]
	private Vector2 m_Scale = Vector2.one;
	[SerializeField]
	private float m_Duration = 0.25f;
	[SerializeField]
	private bool m_Fade = false;

	private bool m_Initialized;
	private Rect m_SourcePos;
	private Vector2 m_SourceScale;
	private Rect m_TargetPos;
	private Vector2 m_TargetScale;

	private bool m_Playing;
	private bool m_Reverse;
	private float m_Time;
	private Rect m_FromPos;
	private Vector2 m_FromScale;
	private float m_FromAlpha;
	private Queue<bool> m_Queue = new Queue<bool>();

	public bool initialized
	{
		get { return m_Initialized; }
	}

	public bool IsPlaying
	{
		get { return m_Playing; }
	}

	public GuiBehaviour Behaviour
	{
		get { return GetComponent<GuiBehaviour>(); }
	}

	public static GuiTransformInterpolator FindByName(GuiBehaviour owner, string name)
	{
		if (owner == null)
			return null;
		foreach (GuiTransformInterpolator interpolator in owner.GetComponents<GuiTransformInterpolator>())
		{
			if (interpolator.m_Name == name)
				return interpolator;
		}
		return null;
	}

	public void Initialize()
	{
		// Once: a menu that initializes on each showing (the photo studio) keeps the poses of its layout.
		if (m_Initialized)
			return;
		GuiTransform t = Behaviour.GuiTransform;
		m_SourcePos = t.LocalPosition;
		m_SourceScale = t.LocalScale;
		m_TargetPos = new Rect(m_SourcePos.x + m_Offset.x, m_SourcePos.y + m_Offset.y, m_SourcePos.width, m_SourcePos.height);
		m_TargetScale = new Vector2(m_SourceScale.x * m_Scale.x, m_SourceScale.y * m_Scale.y);
		m_Initialized = true;
	}

	/// <summary>
	/// The end pose's rectangle (local position).
	/// </summary>
	public void SetTargetPos(Rect target)
	{
		if (!m_Initialized)
			Initialize();
		m_TargetPos = target;
	}

	public void Play(bool t, bool queue)
	{
		if (!m_Initialized)
			Initialize();
		if (m_Playing && queue)
		{
			m_Queue.Enqueue(t);
			return;
		}
		m_Queue.Clear();
		Begin(t);
	}

	public void Stop()
	{
		m_Playing = false;
		m_Queue.Clear();
	}

	private void Begin(bool reverse)
	{
		GuiTransform t = Behaviour.GuiTransform;
		m_Reverse = reverse;
		m_FromPos = t.LocalPosition;
		m_FromScale = t.LocalScale;
		m_FromAlpha = Behaviour.FadeAlpha;
		m_Time = 0;
		m_Playing = true;
		Step(0);
	}

	private void Step(float deltaTime)
	{
		m_Time += deltaTime;
		float k = m_Duration > 0 ? Mathf.Clamp01(m_Time / m_Duration) : 1;
		Rect to = m_Reverse ? m_SourcePos : m_TargetPos;
		Vector2 toScale = m_Reverse ? m_SourceScale : m_TargetScale;

		GuiTransform t = Behaviour.GuiTransform;
		t.LocalPosition = new Rect(
			Mathf.Lerp(m_FromPos.x, to.x, k), Mathf.Lerp(m_FromPos.y, to.y, k),
			Mathf.Lerp(m_FromPos.width, to.width, k), Mathf.Lerp(m_FromPos.height, to.height, k));
		t.LocalScale = m_FromScale + (toScale - m_FromScale) * k;
		if (m_Fade)
			Behaviour.FadeAlpha = Mathf.Lerp(m_FromAlpha, m_Reverse ? 0 : 1, k);

		if (k < 1)
			return;

		m_Playing = false;
		bool reverse = m_Reverse;
		if (m_Queue.Count > 0)
			Begin(m_Queue.Dequeue());

		if (reverse)
		{
			if (InterpolatorReverseDone != null)
				InterpolatorReverseDone(this);
		}
		else if (InterpolatorDone != null)
		{
			InterpolatorDone(this);
		}
	}

	private void Update()
	{
		if (m_Playing)
			Step(Time.deltaTime);
	}
}
