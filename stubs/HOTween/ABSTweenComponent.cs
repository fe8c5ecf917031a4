// Stand-in for HOTween v1's ABSTweenComponent (Holoville.HOTween): what a Tweener and a Sequence share; written from
// the game's callers. Goto puts the component in its state at a time from its start; Advance plays it on by a frame
// and stops it at its end.
namespace Holoville.HOTween {
	public abstract class ABSTweenComponent : IHOTweenComponent {
		float m_Elapsed;

		internal abstract float Duration { get; }

		internal abstract void Goto(float time);

		internal virtual void OnComplete() { }

		internal void Advance(float deltaTime) {
			m_Elapsed += deltaTime;
			Goto(m_Elapsed);
			if (m_Elapsed >= Duration) {
				HOTween.Stop(this);
				OnComplete();
			}
		}
	}
}
