// The start: does the engine player's part for the game (see README "The start").
using System;
using System.Threading;
using UnityEngine;

namespace TelrotroStart {
	public static class Program {
		public static int Main(string[] args) {
			Console.WriteLine("Telrotro start: type commands (quit to end).");
			using (CommandReader input = new CommandReader(Console.In)) {
				while (!EngineLoop.QuitRequested) {
					string line = input.Poll();
					if (line == null) { EngineLoop.Step(); Thread.Sleep(15); continue; }
					if (!Run(line.Trim())) break;
				}
			}
			if (!EngineLoop.QuitRequested) EngineLoop.Quit();
			return 0;
		}

		// Runs one typed command; false ends the start.
		static bool Run(string line) {
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			switch (words[0]) {
				case "quit":
				case "eof":
					return false;
				case "wait":
					EngineLoop.StepFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
					return true;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					return true;
			}
		}
	}

	// Reads standard input on a thread so that the player loop goes on between lines.
	sealed class CommandReader : IDisposable {
		readonly System.Collections.Concurrent.BlockingCollection<string> m_Lines = new System.Collections.Concurrent.BlockingCollection<string>();
		public CommandReader(System.IO.TextReader reader) {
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
