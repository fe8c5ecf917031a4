/*
 * Solves linear and quadratic equations, treating a leading coefficient within 1e-6 of zero as
 * absent.
 */
using UnityEngine;

public class Roots {
	private const float ZERO_EPS = 1e-06f;

	public static float Linear (float a, float b) {
		if (Mathf.Abs(a) > ZERO_EPS) {
			return -b / a;
		} else {
			return 0.0f;
		}
	}

	/// <summary>
	/// Writes the real roots into x, smaller first when a &gt; 0, and returns how many were
	/// written; a double root or the linear case returns 1.
	/// </summary>
	public static int Quadratic (float a, float b, float c, float[] x) {
		if (Mathf.Abs(a) > ZERO_EPS) {
			float ia = 0.5f / a;
			float discr = b * b - 4.0f * a * c;
			if (discr > 0.0f) {
                float sqrt_discr = Mathf.Sqrt(discr);
				x[0] = (-b - sqrt_discr) * ia;
				x[1] = (-b + sqrt_discr) * ia;
                return 2;
            } else {
                if (discr < 0.0f) {
                    return 0;
                } else {
				    x[0] = -b * ia;
                }
            }
        } else {
            x[0] = Linear(b, c);
        }
        return 1;
	}
}
