// Stand-in for HOTween v1's IHOTweenComponent (Holoville.HOTween): a tween or sequence that a Sequence can append;
// written from the game's callers.
namespace Holoville.HOTween {
	public interface IHOTweenComponent {
	}
}
