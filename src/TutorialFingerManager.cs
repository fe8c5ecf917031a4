using UnityEngine;

/// <summary>
/// The tutorial menu's fingers: each TutorialFinger below it that is named after a tutorial step
/// shows while that step's hint is up.
/// </summary>
public class TutorialFingerManager : MonoBehaviour
{
	private TutorialFinger[] m_Fingers;

	private TutorialFinger[] fingers
	{
		get
		{
			if (m_Fingers == null)
			{
				m_Fingers = GetComponentsInChildren<TutorialFinger>(true);
			}
			return m_Fingers;
		}
	}

	public void StartAnimation()
	{
		Tutorial.E_Progress progress = Tutorial.Instance.progress;

		for (int i = 0; i < fingers.Length; ++i)
		{
			Tutorial.E_Progress step;
			if (System.Enum.TryParse(fingers[i].name, out step) && step == progress)
			{
				fingers[i].Show(true, false);
			}
			else if (fingers[i].state != TutorialFinger.E_TutorialState.Finish)
			{
				fingers[i].Show(false, false);
			}
		}
	}

	public void StopAnimations(bool immediately)
	{
		for (int i = 0; i < fingers.Length; ++i)
		{
			fingers[i].Show(false, immediately);
		}
	}
}
