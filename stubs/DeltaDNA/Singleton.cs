// Stand-in for the DeltaDNA Unity SDK's Singleton<T> (v3.1.3): the one component of type T, on a hidden object kept
// across scenes and made on first use; written from the game's callers.
using UnityEngine;

namespace DeltaDNA {
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		static T s_Instance;

		public static T Instance {
			get {
				if (s_Instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<T>();
				}
				return s_Instance;
			}
		}
	}
}
