// Part of the HOTween v1 stand-in (Holoville.HOTween): Robert Penner's easing equations for the EaseTypes, as HOTween
// uses them: the value at time t of a change c from b over duration d.
using System;

namespace Holoville.HOTween {
	static class Ease {
		internal static float Apply(EaseType easeType, float t, float b, float c, float d) {
			if (d <= 0f) return b + c;
			switch (easeType) {
				case EaseType.EaseOutSine:
					return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
				default:
					t /= d;
					return -c * t * (t - 2f) + b;
			}
		}
	}
}
