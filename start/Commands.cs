// The start's typed commands: the player's hand on the screen (through the engine's input) and the screen itself (show).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace TelrotroStart {
	public static class Commands {
		/// <summary>Real milliseconds between frames, so that replies from the network come in while frames pass.</summary>
		public static int FrameSleep = 15;

		/// <summary>One frame of the player loop.</summary>
		public static void Frame() {
			EngineLoop.Step();
			if (FrameSleep > 0) Thread.Sleep(FrameSleep);
		}

		public static void Frames(int n) {
			for (int i = 0; i < n && !EngineLoop.QuitRequested; i++) Frame();
		}

		public const string Usage = "tap PATH, drag PATH DX DY [right], scroll N, key escape, wait N, show, quit";

		/// <summary>Runs one typed command; false ends the start.</summary>
		public static bool Run(string line, TextWriter output) {
			int comment = line.IndexOf('#');
			if (comment >= 0) line = line.Substring(0, comment);
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			try {
				switch (words[0]) {
					case "quit":
					case "eof":
						return false;
					case "wait":
						Frames(words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
						break;
					case "tap":
						Need(words, 2, "tap PATH");
						output.WriteLine(Tap(Join(words, 1, words.Length)));
						break;
					case "drag":
						Need(words, 4, "drag PATH DX DY [right]");
						int button = words[words.Length - 1] == "right" ? 1 : 0;
						int last = words.Length - 1 - button;
						output.WriteLine(Drag(Join(words, 1, last - 1), Float(words[last - 1]), Float(words[last]), button));
						break;
					case "scroll":
						Need(words, 2, "scroll N");
						output.WriteLine(Scroll(Float(words[1])));
						break;
					case "key":
						Need(words, 2, "key escape");
						output.WriteLine(Key(words[1]));
						break;
					case "show":
						output.Write(Show());
						break;
					default:
						output.WriteLine("unknown command: " + words[0] + " (" + Usage + ")");
						break;
				}
			} catch (ArgumentException e) {
				output.WriteLine(e.Message);
			} catch (FormatException e) {
				output.WriteLine(e.Message);
			}
			return true;
		}

		static void Need(string[] words, int count, string usage) {
			if (words.Length < count) throw new ArgumentException("usage: " + usage);
		}

		// A path may hold spaces (the copies of a template are named "NAME (Instance)").
		static string Join(string[] words, int from, int to) {
			return string.Join(" ", words, from, to - from);
		}

		static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// THE HAND

		/// <summary>
		/// Presses in one frame and releases in the next at the centre of the widget's screen rectangle (or at the
		/// point, see At).
		/// </summary>
		public static string Tap(string path) {
			Component target = At(path, out Vector2 centre);
			Refuse(centre);
			string shown = target == null || target.gameObject.activeInHierarchy ? "" : " (not shown)";
			Press(centre);
			Frame();
			Release(centre);
			Frame();
			return "tap " + path + " at " + Point(centre) + shown;
		}

		/// <summary>
		/// Presses at the centre of the widget (or at the point), moves by (dx, dy) screen pixels (y down) over a few
		/// frames, releases; with the right mouse button (button 1) where asked.
		/// </summary>
		public static string Drag(string path, float dx, float dy, int button = 0) {
			At(path, out Vector2 start);
			Refuse(start);
			Refuse(start + new Vector2(dx, dy));
			// A finger's pace: about 20 pixels a frame.
			int steps = Mathf.Max(6, Mathf.CeilToInt(new Vector2(dx, dy).magnitude / 20f));
			Press(start, button);
			Frame();
			for (int i = 1; i <= steps; i++) {
				Move(start + new Vector2(dx, dy) * ((float)i / steps));
				Frame();
			}
			// The finger rests a moment before it lifts.
			Frames(3);
			Vector2 end = start + new Vector2(dx, dy);
			Release(end, button);
			Frame();
			return "drag " + path + " from " + Point(start) + " to " + Point(end) + (button == 1 ? " (right button)" : "");
		}

		/// <summary>Turns the mouse wheel by N notches (a tenth each on the wheel's axis) in one frame, up for N above 0.</summary>
		public static string Scroll(float notches) {
			Input.SetAxis("Mouse ScrollWheel", notches * 0.1f);
			Frame();
			Input.SetAxis("Mouse ScrollWheel", 0f);
			Frame();
			return "scroll " + notches.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The screen point of PATH: the centre of a widget's rectangle below the GUI frontend, or a point "X,Y" of the
		/// screen (y down) for what is drawn but is no widget (the manual book, the model).
		/// </summary>
		static Component At(string path, out Vector2 point) {
			string[] xy = path.Split(',');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) {
				point = new Vector2(x, y);
				return null;
			}
			GuiBehaviour widget = Find(path);
			point = widget.GuiTransform.ScreenPosition.center;
			return widget;
		}

		static bool OnScreen(Vector2 p) {
			return p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height;
		}

		/// <summary>A point a finger can't press (off the screen) is refused.</summary>
		static void Refuse(Vector2 p) {
			if (!OnScreen(p))
				throw new ArgumentException("refused: " + Point(p) + " is off the " + Screen.width + " x " + Screen.height + " screen");
		}

		/// <summary>Presses a key in one frame and releases it in the next (Escape acts on the release).</summary>
		public static string Key(string name) {
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			Input.SetKey(key, true);
			Frame();
			Input.SetKey(key, false);
			Frame();
			return "key " + key;
		}

		// Screen points here have y down, as the layouts give them; the engine's input has y up.
		static void Move(Vector2 p) { Input.SetMousePosition(new Vector3(p.x, Screen.height - p.y, 0f)); }
		// The pointer comes to the point first, in a frame of its own, so that the press itself moves nothing.
		static void Press(Vector2 p, int button = 0) { Move(p); Frame(); Input.SetMouseButton(button, true); }
		static void Release(Vector2 p, int button = 0) { Move(p); Input.SetMouseButton(button, false); }

		static string Point(Vector2 p) {
			return "(" + p.x.ToString("0", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0", CultureInfo.InvariantCulture) + ")";
		}

		// THE SCREEN

		/// <summary>The GUI frontend of the scene: the first shown one.</summary>
		public static GuiFrontend Frontend {
			get {
				foreach (GuiFrontend f in UnityEngine.Object.FindObjectsOfType<GuiFrontend>())
					if (f.isActiveAndEnabled) return f;
				return null;
			}
		}

		/// <summary>A node below the frontend by its '/'-separated path.</summary>
		public static GuiBehaviour Find(string path) {
			GuiFrontend frontend = Frontend;
			if (frontend == null) throw new ArgumentException("no GUI frontend in the scene");
			Transform t = frontend.transform.Find(path.Trim('/'));
			GuiBehaviour node = t != null ? t.GetComponent<GuiBehaviour>() : null;
			if (node == null) throw new ArgumentException("no widget " + path + " below " + frontend.name);
			return node;
		}

		/// <summary>The frontend's view stack, then each shown widget of the top view with its path and text.</summary>
		public static string Show() {
			StringBuilder sb = new StringBuilder();
			GuiFrontend frontend = Frontend;
			sb.AppendLine("scene: " + Application.loadedLevelName + (frontend == null ? ", no GUI frontend" : ", frontend " + frontend.name));
			sb.AppendLine("sound: " + Sounds());
			if (frontend == null) return sb.ToString();
			List<GuiView> stack = Stack(frontend);
			List<string> names = stack.ConvertAll(v => v.name + (v.IsVisible ? "" : " (hidden)"));
			sb.AppendLine("views: " + (names.Count == 0 ? "(none)" : string.Join(" > ", names)));
			GuiView top = frontend.TopView;
			if (top == null) return sb.ToString();
			foreach (GuiBehaviour node in top.GetComponentsInChildren<GuiBehaviour>(false)) {
				// Controls, texts and what the GUI animates (a hint bubble is an image that slides and fades).
				if (node == top || !(node is GuiControl || node is GuiText || node.GetComponent<GuiTransformInterpolator>() != null)) continue;
				sb.Append("  ").Append(PathOf(node, frontend.transform)).Append("  ").Append(node.GetType().Name);
				string text = node is GuiText ? ((GuiText)node).Text : null;
				if (!string.IsNullOrEmpty(text)) sb.Append("  \"").Append(text.Replace("\n", "\\n")).Append('"');
				if (node is GuiToggle) sb.Append(((GuiToggle)node).Value ? "  on" : "  off");
				if (node is GuiSlider) sb.Append("  ").Append(((GuiSlider)node).Value.ToString("0.##", CultureInfo.InvariantCulture));
				if (!node.IsEnabled) sb.Append("  (disabled)");
				if (node.FadeAlpha < 1f) sb.Append("  alpha ").Append(node.FadeAlpha.ToString("0.##", CultureInfo.InvariantCulture));
				if (!OnScreen(node.GuiTransform.ScreenPosition.center)) sb.Append("  (off screen)");
				sb.AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>The stand-in for the speakers: each playing audio source, its clip (a one-shot's is not kept) and volume.</summary>
		static string Sounds() {
			List<string> sounds = new List<string>();
			foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (a.isPlaying) sounds.Add(a.name + (a.clip != null ? " " + a.clip.name : "") + " volume " + a.volume.ToString("0.##", CultureInfo.InvariantCulture));
			return sounds.Count == 0 ? "(none)" : string.Join(", ", sounds);
		}

		/// <summary>The frontend's stack, bottom first.</summary>
		public static List<GuiView> Stack(GuiFrontend frontend) {
			FieldInfo field = typeof(GuiFrontend).GetField("m_Stack", BindingFlags.Instance | BindingFlags.NonPublic);
			return new List<GuiView>((List<GuiView>)field.GetValue(frontend));
		}

		static string PathOf(Component node, Transform root) {
			string path = node.name;
			for (Transform t = node.transform.parent; t != null && t != root; t = t.parent) path = t.name + "/" + path;
			return path;
		}
	}
}
