// The start: does the engine player's part for the game (see README "The start"). It sets the settings, starts the
// cloud server stand-in on the loopback, registers the scene builders, loads the hub, then steps the player loop and
// runs the typed commands read from standard input.
using System;
using System.IO;
using System.Threading;
using CloudServer;
using UnityEngine;

namespace TelrotroStart {
	public static class Program {
		public static int Main(string[] args) {
			CloudServerStandIn server = StartServices(Console.Out);
			try {
				Scenes.Register();
				EngineLoop.LoadScene("hub");
				// The player's first frame, then the application has the focus (as a device gives it at launch).
				Commands.Frame();
				EngineLoop.SendFocus(true);
				Console.WriteLine("Telrotro start: type commands (" + Commands.Usage + ").");
				using (CommandReader input = new CommandReader(Console.In)) {
					while (!EngineLoop.QuitRequested) {
						string line = input.Poll();
						if (line == null) { Commands.Frame(); continue; }
						if (!Commands.Run(line, Console.Out)) break;
					}
				}
				if (!EngineLoop.QuitRequested) EngineLoop.Quit();
			} finally {
				server.Stop();
			}
			return 0;
		}

		/// <summary>
		/// The settings: the data folder (TELROTRO_DATA, else ~/.telrotro) and TELROTRO_HOSTS mapping the cloud and
		/// DLC hosts to the cloud server stand-in, started here on a free loopback port.
		/// </summary>
		public static CloudServerStandIn StartServices(TextWriter log) {
			string data = Environment.GetEnvironmentVariable("TELROTRO_DATA");
			if (string.IsNullOrEmpty(data)) {
				data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".telrotro");
				Environment.SetEnvironmentVariable("TELROTRO_DATA", data);
			}
			Application.ResetDataPath();

			CloudServerStandIn server = new CloudServerStandIn();
			int port = server.Start();
			string hosts = "cloud.example=127.0.0.1:" + port + ",dlc-cdn.example=127.0.0.1:" + port;
			Environment.SetEnvironmentVariable("TELROTRO_HOSTS", hosts);
			log.WriteLine("data folder: " + data);
			log.WriteLine("cloud server stand-in: 127.0.0.1:" + port + " (TELROTRO_HOSTS=" + hosts + ")");
			return server;
		}
	}

	// Reads standard input on a thread so that the player loop goes on between lines.
	sealed class CommandReader : IDisposable {
		readonly System.Collections.Concurrent.BlockingCollection<string> m_Lines = new System.Collections.Concurrent.BlockingCollection<string>();
		public CommandReader(TextReader reader) {
			Thread t = new Thread(() => {
				string l;
				while ((l = reader.ReadLine()) != null) m_Lines.Add(l);
				m_Lines.Add("eof");
			}) { IsBackground = true };
			t.Start();
		}
		public string Poll() { return m_Lines.TryTake(out string l) ? l : null; }
		public void Dispose() { }
	}
}
