// Stand-in for Prime31's GPGManager (Play Game Services plugin): the object the native side answers through, with the
// plugin's static events; written from the game's callers. An answer is raised on the next frame (Update of a hidden
// object kept across scenes), so handlers added right after the call that asked still receive it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GPGManager : MonoBehaviour {
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;

	static GPGManager s_Instance;
	readonly List<KeyValuePair<Action<string>, string>> m_Pending = new List<KeyValuePair<Action<string>, string>>();

	internal static void RaiseAuthenticationFailed(string error) {
		Action<string> handler = authenticationFailedEvent;
		if (handler != null) handler(error);
	}

	internal static void RaiseLater(Action<string> raise, string argument) {
		if (s_Instance == null) {
			GameObject go = new GameObject("GPGManager");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<GPGManager>();
		}
		s_Instance.m_Pending.Add(new KeyValuePair<Action<string>, string>(raise, argument));
	}

	void Update() {
		// Answers asked for while these are raised wait for the next frame.
		List<KeyValuePair<Action<string>, string>> pending = new List<KeyValuePair<Action<string>, string>>(m_Pending);
		m_Pending.Clear();
		foreach (KeyValuePair<Action<string>, string> answer in pending) answer.Key(answer.Value);
	}
}
