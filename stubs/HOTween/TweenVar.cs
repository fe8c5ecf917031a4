// Stand-in for HOTween v1's TweenVar (Holoville.HOTween): a float eased from a start to an end value over a duration,
// driven by hand; written from the game's callers. Its one caller (GuiMenuGameMode) hands Update each frame's time
// and loops until elapsed reaches the duration, so Update adds the time given and returns the value there.
namespace Holoville.HOTween {
	public class TweenVar {
		readonly float m_Start;
		readonly float m_End;
		readonly EaseType m_EaseType;

		public float duration;

		public float elapsed { get; private set; }
		public float value { get; private set; }

		public TweenVar(float startValue, float endValue, float duration, EaseType easeType) {
			m_Start = startValue;
			m_End = endValue;
			m_EaseType = easeType;
			this.duration = duration;
			value = startValue;
		}

		public float Update(float deltaTime) {
			float elapsed = this.elapsed + deltaTime;
			this.elapsed = elapsed < 0f ? 0f : (elapsed > duration ? duration : elapsed);
			value = Ease.Apply(m_EaseType, this.elapsed, m_Start, m_End - m_Start, duration);
			return value;
		}
	}
}
