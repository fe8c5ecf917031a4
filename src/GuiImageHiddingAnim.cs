using System;
using UnityEngine;

/// <summary>
/// Flies an image across the canvas and hides it, stepped by Update(dt): it fades in over fadeIn
/// seconds, moves and scales during main seconds, then fades out over fadeOut seconds. Points are
/// canvas points, relative to the parent transform's position when one is given. AnimStart is
/// raised with 0 when it starts, AnimStop with the time it ran when it ends or is stopped.
/// </summary>
public class GuiImageHiddingAnim
{
	public event Action<float> AnimStart;
	public event Action<float> AnimStop;

	private GuiDisplayObject m_Image;
	private GuiTransform m_Parent;
	private float m_ScaleFactor;
	private float m_FadeInTime;
	private float m_MainTime;
	private float m_FadeOutTime;

	private bool m_Running;
	private float m_Time;
	private Vector2 m_From;
	private Vector2 m_To;
	private Vector2 m_FromScale;
	private Vector2 m_ToScale;
	private float m_Rotation;

	public GuiImageHiddingAnim(GuiDisplayObject image, float scaleFactor, float fadeInTime, float mainTime, float fadeOutTime)
		: this(image, scaleFactor, fadeInTime, mainTime, fadeOutTime, null)
	{
	}

	public GuiImageHiddingAnim(GuiDisplayObject image, float scaleFactor, float fadeInTime, float mainTime, float fadeOutTime, GuiTransform parent)
	{
		m_Image = image;
		m_ScaleFactor = scaleFactor;
		m_FadeInTime = fadeInTime;
		m_MainTime = mainTime;
		m_FadeOutTime = fadeOutTime;
		m_Parent = parent;
	}

	public bool IsRunning
	{
		get { return m_Running; }
	}

	public float TotalDuration
	{
		get { return m_FadeInTime + m_MainTime + m_FadeOutTime; }
	}

	/// <summary>
	/// The scale the image starts at in StartFrom.
	/// </summary>
	public float InitialScale
	{
		get { return m_ScaleFactor; }
	}

	/// <summary>
	/// Flies the image from one point to another, shrinking it from initialScale by the scale factor.
	/// </summary>
	public void StartFrom(Vector2 from, Vector2 to, float initialScale)
	{
		float endScale = m_ScaleFactor > 0 ? initialScale / m_ScaleFactor : initialScale;
		Begin(from, to, Vector2.one * initialScale, Vector2.one * endScale, 0);
	}

	/// <summary>
	/// Flies the image from where it is to targetPos, scaling it from originalScale to targetScale and
	/// turning it by rotation degrees.
	/// </summary>
	public void Start(Vector2 targetPos, Vector2 targetScale, float rotation, Vector2 originalScale)
	{
		Begin(m_Image.GuiTransform.Position.center - Origin, targetPos, originalScale, targetScale, rotation);
	}

	public void Stop()
	{
		if (!m_Running)
			return;
		m_Running = false;
		if (AnimStop != null)
			AnimStop(m_Time);
	}

	public void Update(float dt)
	{
		if (!m_Running)
			return;
		m_Time += dt;
		Apply();
		if (m_Time >= TotalDuration)
			Stop();
	}

	private Vector2 Origin
	{
		get
		{
			if (m_Parent == null)
				return Vector2.zero;
			Rect position = m_Parent.Position;
			return new Vector2(position.x, position.y);
		}
	}

	private void Begin(Vector2 from, Vector2 to, Vector2 fromScale, Vector2 toScale, float rotation)
	{
		m_From = from;
		m_To = to;
		m_FromScale = fromScale;
		m_ToScale = toScale;
		m_Rotation = rotation;
		m_Time = 0;
		m_Running = true;
		if (AnimStart != null)
			AnimStart(0);
		Apply();
	}

	private void Apply()
	{
		float k = m_MainTime > 0 ? Mathf.Clamp01((m_Time - m_FadeInTime) / m_MainTime) : (m_Time >= m_FadeInTime ? 1 : 0);
		float alpha = 1;
		if (m_FadeInTime > 0 && m_Time < m_FadeInTime)
			alpha = m_Time / m_FadeInTime;
		else if (m_Time >= m_FadeInTime + m_MainTime)
			alpha = m_FadeOutTime > 0 ? Mathf.Clamp01(1 - (m_Time - m_FadeInTime - m_MainTime) / m_FadeOutTime) : 0;

		GuiTransform t = m_Image.GuiTransform;
		t.LocalScale = m_FromScale + (m_ToScale - m_FromScale) * k;
		t.LocalRotation = m_Rotation * k;
		Vector2 center = Origin + m_From + (m_To - m_From) * k;
		t.MoveCenterTo(center.x, center.y);
		m_Image.FadeAlpha = alpha;
	}
}
