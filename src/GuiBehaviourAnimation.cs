using UnityEngine;

/// <summary>
/// Shows its node for a while: Play fades the node's FadeAlpha in over m_FadeInTime, holds it for
/// m_ShowTime and fades it out over m_FadeOutTime (seconds of Time). IsComplete once it has run
/// through or was stopped.
/// </summary>
public class GuiBehaviourAnimation : MonoBehaviour
{
	[SerializeField]
	private float m_FadeInTime = 0.25f;
	[SerializeField]
	private float m_ShowTime = 2.0f;
	[SerializeField]
	private float m_FadeOutTime = 0.25f;

	private bool m_Playing;
	private float m_Time;

	public bool IsComplete
	{
		get { return !m_Playing; }
	}

	public void Play()
	{
		m_Playing = true;
		m_Time = 0;
		Apply();
	}

	public void Stop()
	{
		m_Playing = false;
	}

	private void Apply()
	{
		GuiBehaviour behaviour = GetComponent<GuiBehaviour>();
		float alpha = 1;
		if (m_Time < m_FadeInTime)
			alpha = m_Time / m_FadeInTime;
		else if (m_Time > m_FadeInTime + m_ShowTime)
			alpha = m_FadeOutTime > 0 ? 1 - (m_Time - m_FadeInTime - m_ShowTime) / m_FadeOutTime : 0;
		if (behaviour != null)
			behaviour.FadeAlpha = alpha;
	}

	private void Update()
	{
		if (!m_Playing)
			return;
		m_Time += Time.deltaTime;
		Apply();
		if (m_Time >= m_FadeInTime + m_ShowTime + m_FadeOutTime)
			m_Playing = false;
	}
}
