// Stand-in for the DeltaDNA Unity SDK (DeltaDNA.SDK, v3.1.3: analytics events collected and sent to DeltaDNA's
// servers): written from the game's callers. StartSDK starts a session for the user (the keys and URLs go unused, as
// nothing is sent); RecordEvent records the event in Events (after StartSDK only, as the SDK drops events before it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA {
	public class SDK : Singleton<SDK> {
		public const string AUTO_GENERATED_USER_ID = null;

		public class RecordedEvent {
			public string Name;
			public Dictionary<string, object> Params;
		}

		static string s_GeneratedUserID;

		public readonly List<RecordedEvent> Events = new List<RecordedEvent>();
		public readonly Settings Settings = new Settings();

		public bool IsInitialised { get; private set; }
		public string ClientVersion { get; set; }
		public string UserID { get; private set; }
		public string SessionID { get; private set; }
		public string Platform { get { return "PC_CLIENT"; } }

		// A null user id is generated once and kept for the process.
		public void StartSDK(string envKey, string collectURL, string engageURL, string userID) {
			if (userID == null) {
				if (s_GeneratedUserID == null) s_GeneratedUserID = Guid.NewGuid().ToString();
				userID = s_GeneratedUserID;
			}
			UserID = userID;
			SessionID = Guid.NewGuid().ToString();
			IsInitialised = true;
		}

		public void RecordEvent(string eventName, EventBuilder eventParams) {
			if (!IsInitialised) {
				if (Settings.DebugMode) Debug.LogWarning("DeltaDNA: the SDK is not started, event " + eventName + " dropped");
				return;
			}
			Events.Add(new RecordedEvent { Name = eventName, Params = eventParams != null ? eventParams.ToDictionary() : new Dictionary<string, object>() });
		}
	}
}
