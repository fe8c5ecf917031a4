// Stand-in for HOTween v1's EaseType (Holoville.HOTween): the easing curves; written from the game's callers
// (EaseOutQuad is HOTween's default for HOTween.To).
namespace Holoville.HOTween {
	public enum EaseType {
		EaseOutQuad,
		EaseOutSine
	}
}
