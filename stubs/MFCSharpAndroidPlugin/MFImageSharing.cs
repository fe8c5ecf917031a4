// Stand-in for the studio's native Android sharing plugin (MFCSharpAndroidPlugin.MFImageSharing: share intents, the
// device's pictures folder and its media scanner): written from the game's caller (GuiViewPopupShare). No app to share
// to is installed and the share intents go nowhere; the pictures folder is the folder "Pictures" under the data
// folder, where a gallery save writes its file.
using System.IO;
using UnityEngine;

namespace MFCSharpAndroidPlugin {
	public static class MFImageSharing {
		public static void Init() { }

		public static void Close() { }

		// The path of a file in a folder of the pictures folder; the folder is made if missing.
		public static string GetExternalStoragePicturesFilepath(string folder, string file) {
			string directory = Path.Combine(Application.persistentDataPath, "Pictures", folder);
			Directory.CreateDirectory(directory);
			return Path.Combine(directory, file);
		}

		public static void InvokeMediaScanner(string path) { }

		public static void NativeIntentWithoutUsedApps(string path, string text, string subject, string chooser) { }

		public static void NativeIntentSpecificApp(string app, string path, string text, string subject, string chooser) { }

		public static bool IsShareTargetAvailable(string app, string mime) { return false; }
	}
}
