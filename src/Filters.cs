/*
 * Keeps running averages of the most recent N float or Vector3 samples in ring buffers. It also
 * gives a smoothstep falloff around a center point, which can weight values by their distance from
 * that point.
 */
using UnityEngine;

public class AveragedFloat {
	private float m_Sum;
	private float m_Value;

	private readonly float[] m_Samples;
	private int m_Count;
	private int m_Index;

	public AveragedFloat (int samples) {
		m_Index = 0;
		m_Count = 0;
		// Sizes below 1 are raised to 1, so the wrap in AddSample and the division by m_Count
		// always have at least one slot.
		m_Samples = new float[samples < 1 ? 1 : samples];
	}

	public float Value {
		get { return m_Value; }
	}

	/// <summary>
	/// Clears only the slots that were filled, because the untouched slots are still 0.
	/// </summary>
	public void Reset () {
		if (m_Count > 0) {
			m_Sum = 0.0f;
			m_Value = 0.0f;
			for (int n = 0; n < m_Count; n++) {
				m_Samples[n] = 0.0f;
			}
			m_Count = 0;
			m_Index = 0;
		}
	}

	/// <summary>
	/// Subtracts the sample about to be overwritten and adds the new one, so the cost stays
	/// constant whatever the window size. Unfilled slots hold 0, so subtracting them changes
	/// nothing until the buffer first wraps.
	/// </summary>
	public void AddSample (float sample) {
		m_Sum -= m_Samples[m_Index];
		m_Sum += sample;

		m_Samples[m_Index] = sample;
		m_Index++;

		// m_Count grows with m_Index until the first wrap, then stays at the buffer length. With 3
		// slots, after samples 2 and 4 the value is 6 / 2 = 3.
		if (m_Count < m_Index) {
			m_Count = m_Index;
		}

		if (m_Index == m_Samples.Length) {
			m_Index = 0;
		}

		m_Value = m_Sum / m_Count;
	}
}

/// <summary>
/// Same ring-buffer average as AveragedFloat, applied per component.
/// </summary>
public class AveragedVector3 {
	private Vector3 m_Sum;
	private Vector3 m_Value;

	private readonly Vector3[] m_Samples;
	private int m_Count;
	private int m_Index;

	public AveragedVector3 (int samples) {
		m_Index = 0;
		m_Count = 0;
		m_Samples = new Vector3[samples < 1 ? 1 : samples];
	}

	public Vector3 Value {
		get { return m_Value; }
	}

	public void Reset () {
		if (m_Count > 0) {
			Vector3 zero = Vector3.zero;
			m_Sum = zero;
			m_Value = zero;
			for (int n = 0; n < m_Count; n++) {
				m_Samples[n] = zero;
			}
			m_Count = 0;
			m_Index = 0;
		}
	}

	public void AddSample (Vector3 sample) {
		m_Sum -= m_Samples[m_Index];
		m_Sum += sample;

		m_Samples[m_Index] = sample;
		m_Index++;

		if (m_Count < m_Index) {
			m_Count = m_Index;
		}

		if (m_Index == m_Samples.Length) {
			m_Index = 0;
		}

		m_Value = m_Sum / m_Count;
	}
}

public class BellFunction {
	private float m_Center;
	private float m_InnerRadius;
	private float m_Diff;

	public BellFunction (float center, float innerRadius, float outerRadius) {
		m_Center = center;
		m_InnerRadius = innerRadius;
		m_Diff = outerRadius - innerRadius;
	}

	/// <summary>
	/// Returns 1 within innerRadius of the center, 0 beyond outerRadius, and a smoothstep curve
	/// between them. With center 0, inner 1, outer 3 and x = 2: v = 1, then 1 - 1/2 = 0.5, giving
	/// 0.25 * 2 = 0.5.
	/// </summary>
	public float Value (float x) {
		float v = Mathf.Abs(x - m_Center) - m_InnerRadius;
		if (v <= 0.0f) {
			return 1.0f;
		}
		if (v >= m_Diff) {
			return 0.0f;
		}
		v = 1.0f - (v / m_Diff);
		return (v * v) * (3.0f - 2.0f * v);
	}
}
