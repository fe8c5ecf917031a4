// Stand-in for HOTween v1 (Holoville.HOTween, a tweening engine): written from the game's callers. HOTween.To tweens a
// float property or field of any object by its name, starting at once; a Sequence plays tweens one after another and
// calls its OnComplete callback at the end. Both are computed for real over Time.deltaTime by a hidden object kept
// across scenes (Update), as HOTween's own manager does. Tweens of HOTween.To ease as HOTween's default (EaseOutQuad).
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween {
	public class HOTween : MonoBehaviour {
		static HOTween s_Instance;
		static readonly List<ABSTweenComponent> s_Running = new List<ABSTweenComponent>();

		public static Tweener To(object target, float duration, string propertyName, object endValue) {
			Tweener tweener = new Tweener(target, duration, propertyName, endValue, EaseType.EaseOutQuad);
			Run(tweener);
			return tweener;
		}

		internal static void Run(ABSTweenComponent component) {
			if (s_Instance == null) {
				// The engine was reset: the tweens of the old manager went with it.
				s_Running.Clear();
				GameObject go = new GameObject("HOTween");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<HOTween>();
			}
			if (!s_Running.Contains(component)) s_Running.Add(component);
		}

		internal static void Stop(ABSTweenComponent component) { s_Running.Remove(component); }

		void Update() {
			foreach (ABSTweenComponent component in new List<ABSTweenComponent>(s_Running)) {
				if (s_Running.Contains(component)) component.Advance(Time.deltaTime);
			}
		}
	}
}
