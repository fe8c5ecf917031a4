// Stand-in for HOTween v1's TweenDelegate (Holoville.HOTween.Core): the callback types; written from the game's
// callers.
namespace Holoville.HOTween.Core {
	public class TweenDelegate {
		public delegate void TweenCallback();
	}
}
