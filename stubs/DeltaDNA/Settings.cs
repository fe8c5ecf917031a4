// Stand-in for the DeltaDNA Unity SDK's Settings (v3.1.3): the switches set before StartSDK; written from the game's
// callers. They are kept; the stand-in sends nothing either way.
namespace DeltaDNA {
	public class Settings {
		public bool DebugMode { get; set; }
		public bool OnFirstRunSendNewPlayerEvent { get; set; }
	}
}
