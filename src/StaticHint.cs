using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one-line hint shown over the game (by GuiViewHint, through ShowStaticHint/HideStaticHint).
/// A hint stays for m_Duration seconds. A hint asked for while another is shown replaces it when
/// its priority is at least as high, else it waits its turn; the same hint is not queued twice.
/// Reset hides the hint and drops the waiting ones.
/// </summary>
public class StaticHint : SingletonMonoBehaviourPersistent<StaticHint>
{
	public enum E_HintPriority
	{
		Low,
		Medium
	}

	/// <summary>
	/// Hints shown by code, by their text id.
	/// </summary>
	public enum E_Hints
	{
		CeleAssembleViaCreatingArea = 5008
	}

	public delegate void ShowStaticHintHandler(int textID, bool force);
	public delegate void HideStaticHintHandler();

	public event ShowStaticHintHandler ShowStaticHint;
	public event HideStaticHintHandler HideStaticHint;

	private struct Hint
	{
		public int TextID;
		public bool Force;
		public E_HintPriority Priority;
	}

	[SerializeField]
	private float m_Duration = 5.0f;

	private Hint m_Current;
	private bool m_Showing;
	private float m_Time;
	private List<Hint> m_Waiting = new List<Hint>();

	public void ShowHint(int textId, bool force, E_HintPriority priority)
	{
		if (m_Showing && m_Current.TextID == textId)
			return;

		Hint hint = new Hint { TextID = textId, Force = force, Priority = priority };
		if (m_Showing && priority < m_Current.Priority)
		{
			if (!m_Waiting.Exists(h => h.TextID == textId))
				m_Waiting.Add(hint);
			return;
		}
		Show(hint);
	}

	public void Reset()
	{
		m_Waiting.Clear();
		if (m_Showing)
			Hide();
	}

	private void Show(Hint hint)
	{
		m_Current = hint;
		m_Showing = true;
		m_Time = 0;
		if (ShowStaticHint != null)
			ShowStaticHint(hint.TextID, hint.Force);
	}

	private void Hide()
	{
		m_Showing = false;
		if (HideStaticHint != null)
			HideStaticHint();
	}

	private void Update()
	{
		if (!m_Showing)
			return;
		m_Time += Time.deltaTime;
		if (m_Time < m_Duration)
			return;

		Hide();
		if (m_Waiting.Count > 0)
		{
			Hint next = m_Waiting[0];
			m_Waiting.RemoveAt(0);
			Show(next);
		}
	}
}
