// Stand-in for UnityEngine.GUI, GUISkin, GUIStyle, GUIStyleState and GUIContent (the immediate-mode GUI; the engine is not here): written from the game's callers; data only, nothing is drawn.
namespace UnityEngine {
	public class GUIStyleState {
		public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
	}

	public class GUIStyle {
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			if (other == null) return;
			fontSize = other.fontSize;
			normal.textColor = other.normal.textColor;
			hover.textColor = other.hover.textColor;
			active.textColor = other.active.textColor;
		}

		public int fontSize { get; set; }
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyleState hover { get; } = new GUIStyleState();
		public GUIStyleState active { get; } = new GUIStyleState();
	}

	public class GUIContent { }

	public sealed class GUISkin : Object {
		public GUIStyle button { get; } = new GUIStyle();
	}

	public class GUI {
		static GUISkin s_Skin;
		public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin()); } }

		// No OnGUI pass runs here: a button is never clicked.
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}
}
