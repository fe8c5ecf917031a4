using System;
using UnityEngine;

/// <summary>
/// The tutorial's speech bubble, a component of the bubble's GUI group: it shows the text of its
/// text id, appears and goes with the given effect, and tells when it is up (TutorialHintIsShown)
/// and when it is gone (TutorialHintDone; the tutorial waits for it before it advances).
/// </summary>
public class TutorialHint : MonoBehaviour
{
	public enum E_ShowType
	{
		// At once.
		Immediately,
		// Fades in with a green flash.
		GreenFade,
		// Fades in or out.
		NormalFade,
		// At once, when the tutorial skips its wait.
		Instantly,
		// Bursts when a step is completed.
		BubbleDestroy,
		// Pokes out when a step is left uncompleted.
		BubblePoke
	}

	public event Action TutorialHintDone;
	public event Action TutorialHintIsShown;

	/// <summary>
	/// Seconds a fade takes.
	/// </summary>
	public float m_FadeDuration = 0.3f;

	public Color m_GreenFadeColor = new Color(0.5f, 1.0f, 0.5f, 1.0f);

	private GuiBehaviour m_Behaviour;
	private GuiText m_Text;
	private int m_TextId;

	private bool m_Showing;
	private bool m_Fading;
	private float m_FadeTarget;
	private float m_FadeSpeed;
	private Color m_TextColor;

	public int textId
	{
		get { return m_TextId; }
		set
		{
			m_TextId = value;
			if (text != null && m_TextId > 0)
			{
				text.TextID = m_TextId;
			}
		}
	}

	private GuiBehaviour behaviour
	{
		get
		{
			if (m_Behaviour == null)
			{
				m_Behaviour = GetComponent<GuiBehaviour>();
			}
			return m_Behaviour;
		}
	}

	private GuiText text
	{
		get
		{
			if (m_Text == null)
			{
				m_Text = GetComponentInChildren<GuiText>(true);
				if (m_Text != null)
				{
					m_TextColor = m_Text.Color;
				}
			}
			return m_Text;
		}
	}

	public void Show(bool show, E_ShowType showType)
	{
		m_Showing = show;

		bool instant = showType == E_ShowType.Immediately || showType == E_ShowType.Instantly;

		if (show)
		{
			behaviour.IsVisible = true;

			if (text != null)
			{
				text.Color = showType == E_ShowType.GreenFade ? m_GreenFadeColor : m_TextColor;
			}

			if (instant)
			{
				behaviour.FadeAlpha = 1.0f;
				Finish();
			}
			else
			{
				behaviour.FadeAlpha = 0.0f;
				StartFade(1.0f, showType == E_ShowType.GreenFade ? 0.5f : 1.0f);
			}
		}
		else
		{
			if (instant || !behaviour.IsVisible)
			{
				behaviour.FadeAlpha = 0.0f;
				Finish();
			}
			else
			{
				// A completed step bursts quickly; one left unfinished pokes out slower.
				StartFade(0.0f, showType == E_ShowType.BubbleDestroy ? 2.0f : (showType == E_ShowType.BubblePoke ? 0.5f : 1.0f));
			}
		}
	}

	void Update()
	{
		if (!m_Fading)
			return;

		float step = m_FadeSpeed * Time.deltaTime;
		float alpha = m_FadeTarget > behaviour.FadeAlpha ? Mathf.Min(m_FadeTarget, behaviour.FadeAlpha + step) : Mathf.Max(m_FadeTarget, behaviour.FadeAlpha - step);
		behaviour.FadeAlpha = alpha;

		if (Mathf.Approximately(alpha, m_FadeTarget))
		{
			Finish();
		}
	}

	void StartFade(float target, float speedFactor)
	{
		m_FadeTarget = target;
		m_FadeSpeed = speedFactor / Mathf.Max(m_FadeDuration, 0.01f);
		m_Fading = true;
	}

	void Finish()
	{
		m_Fading = false;

		if (m_Showing)
		{
			if (text != null)
			{
				text.Color = m_TextColor;
			}

			if (TutorialHintIsShown != null)
			{
				TutorialHintIsShown();
			}
		}
		else
		{
			behaviour.IsVisible = false;

			if (TutorialHintDone != null)
			{
				TutorialHintDone();
			}
		}
	}
}
