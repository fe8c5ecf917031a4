using UnityEngine;

/// <summary>
/// A progress bar with a value from 0 to 1.
/// </summary>
public class GuiProgressBar : GuiBehaviour
{
	[SerializeField]
	private float m_Value;

	public float Value
	{
		get { return m_Value; }
		set { m_Value = Mathf.Clamp01(value); }
	}

	public void SetValue(float value)
	{
		Value = value;
	}
}
