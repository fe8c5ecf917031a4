// Stand-in for HOTween v1's CallbackType (Holoville.HOTween): when a tween's callback runs; written from the game's
// callers.
namespace Holoville.HOTween {
	public enum CallbackType {
		OnComplete
	}
}
