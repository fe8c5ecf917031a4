using System;
using System.IO;
using UnityEngine;

namespace Telrotro.Tests {
	// Each test starts on an empty engine with a fresh data folder.
	public abstract class EngineTest : IDisposable {
		protected readonly string DataFolder;

		protected EngineTest() {
			// What is left of the test before saves itself (the tutorial's progress...) into its own folder first.
			EngineLoop.Reset();
			DataFolder = Path.Combine(Path.GetTempPath(), "telrotro-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("TELROTRO_DATA", DataFolder);
			Application.ResetDataPath();
		}

		public virtual void Dispose() {
			EngineLoop.Reset();
			try { Directory.Delete(DataFolder, true); } catch (IOException) { }
		}
	}
}
