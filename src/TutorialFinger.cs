using UnityEngine;

/// <summary>
/// An animated finger of the tutorial, a component of its GUI group: it fades in at its start
/// position, taps there (a short shrink and grow) until it is told to go, then fades out.
/// </summary>
public class TutorialFinger : MonoBehaviour
{
	public enum E_TutorialState
	{
		// Hidden, not animating.
		Finish,
		FadeIn,
		Tap,
		FadeOut
	}

	public float m_FadeDuration = 0.3f;

	/// <summary>
	/// Seconds of one tap.
	/// </summary>
	public float m_TapDuration = 0.8f;

	public E_TutorialState state { get; private set; }

	private GuiBehaviour m_Behaviour;
	private Vector2 m_StartPos;
	private bool m_HasStartPos = false;
	private float m_TapTime;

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

	/// <summary>
	/// Where the finger taps, in canvas points.
	/// </summary>
	public void SetStartPos(Vector2 canvasPos)
	{
		m_StartPos = canvasPos;
		m_HasStartPos = true;
	}

	public void Show(bool show, bool immediately)
	{
		if (show)
		{
			if (m_HasStartPos)
			{
				behaviour.GuiTransform.MoveCenterTo(m_StartPos.x, m_StartPos.y);
			}

			behaviour.IsVisible = true;
			m_TapTime = 0.0f;

			if (immediately)
			{
				behaviour.FadeAlpha = 1.0f;
				state = E_TutorialState.Tap;
			}
			else
			{
				behaviour.FadeAlpha = 0.0f;
				state = E_TutorialState.FadeIn;
			}
		}
		else
		{
			if (immediately || state == E_TutorialState.Finish)
			{
				Hide();
			}
			else
			{
				state = E_TutorialState.FadeOut;
			}
		}
	}

	void Update()
	{
		float fadeStep = Time.deltaTime / Mathf.Max(m_FadeDuration, 0.01f);

		switch (state)
		{
			case E_TutorialState.FadeIn:
				behaviour.FadeAlpha = Mathf.Min(1.0f, behaviour.FadeAlpha + fadeStep);
				if (behaviour.FadeAlpha >= 1.0f)
				{
					state = E_TutorialState.Tap;
				}
				break;

			case E_TutorialState.Tap:
				// The finger presses down to 80% of its size and comes back up once a tap.
				m_TapTime += Time.deltaTime;
				float t = (m_TapTime % m_TapDuration) / m_TapDuration;
				float scale = 1.0f - 0.2f * Mathf.Sin(Mathf.PI * t);
				behaviour.GuiTransform.LocalScale = new Vector2(scale, scale);
				break;

			case E_TutorialState.FadeOut:
				behaviour.FadeAlpha = Mathf.Max(0.0f, behaviour.FadeAlpha - fadeStep);
				if (behaviour.FadeAlpha <= 0.0f)
				{
					Hide();
				}
				break;
		}
	}

	void Hide()
	{
		behaviour.FadeAlpha = 0.0f;
		behaviour.GuiTransform.LocalScale = Vector2.one;
		behaviour.IsVisible = false;
		state = E_TutorialState.Finish;
	}
}
