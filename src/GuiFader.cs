using System.Collections;
using UnityEngine;

/// <summary>
/// The full-screen black fader (kept as an alpha, nothing is drawn). FadeIn covers the screen,
/// FadeOut uncovers it, each over the given seconds of Time; the returned coroutine ends when the
/// fade has run. A new fade replaces the one running. Fades survive scene loads.
/// </summary>
public static class GuiFader
{
	private static readonly object m_Owner = new object();
	private static float m_Alpha;

	/// <summary>
	/// How much the screen is covered, 0 to 1.
	/// </summary>
	internal static float Alpha
	{
		get { return m_Alpha; }
	}

	public static void FadeInNow()
	{
		Coroutines.Stop(m_Owner);
		m_Alpha = 1;
	}

	public static Coroutine FadeIn(float seconds)
	{
		return Fade(1, seconds);
	}

	public static Coroutine FadeOut(float seconds)
	{
		return Fade(0, seconds);
	}

	private static Coroutine Fade(float target, float seconds)
	{
		Coroutines.Stop(m_Owner);
		return Coroutines.Start(m_Owner, _Fade(target, seconds), true);
	}

	private static IEnumerator _Fade(float target, float seconds)
	{
		float from = m_Alpha;
		for (float time = 0; time < seconds; time += Time.deltaTime)
		{
			m_Alpha = Mathf.Lerp(from, target, time / seconds);
			yield return null;
		}
		m_Alpha = target;
	}
}
