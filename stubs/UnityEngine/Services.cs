// Stand-in for the engine's services: Time, Application, Screen, SystemInfo, QualitySettings, Input, Debug,
// ScriptableObject, TextAsset and the script attributes (the engine is not here): written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		/// <summary>
		/// Advances only by each frame's dt given to BeginFrame, so it is constant within a frame,
		/// unlike Unity, where it reads the real clock on every call.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		static float s_LevelLoadTime;

		internal static void BeginFrame(float dt) {
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
			frameCount++;
		}
		internal static void LevelLoaded() { s_LevelLoadTime = time; }
		internal static void Reset() { time = 0; deltaTime = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; s_LevelLoadTime = 0; }
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = 18 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13 }
	[Flags] public enum UserAuthorization { WebCam = 1, Microphone = 2 }

	public static class Application {
		const string DATA_SETTING = "TELROTRO_DATA";
		static string s_DataPath;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always LinuxPlayer in this stub, unlike Unity, which reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool runInBackground { get; set; }
		public static string unityVersion { get { return "4.6"; } }

		/// <summary>The data folder: the setting TELROTRO_DATA, else ~/.telrotro.</summary>
		public static string persistentDataPath {
			get {
				if (s_DataPath == null) {
					string p = Environment.GetEnvironmentVariable(DATA_SETTING);
					if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".telrotro");
					Directory.CreateDirectory(p);
					s_DataPath = p;
				}
				return s_DataPath;
			}
		}
		public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>Forgets the data folder so that the next use reads the setting again (for tests).</summary>
		public static void ResetDataPath() { s_DataPath = null; PlayerPrefs.Reload(); }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_LogCallback;
		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string name) { AsyncOperation op = new AsyncOperation(); EngineLoop.RequestLevel(name, op); return op; }
		public static void Quit() { EngineLoop.Quit(); }
		/// <summary>
		/// Only logs the URL in this stub, unlike Unity, which opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		static UserAuthorization s_Authorized;
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { isDone = true, progress = 1f }; }
		public static bool HasUserAuthorization(UserAuthorization mode) { return (s_Authorized & mode) == mode; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen {
		/// <summary>
		/// Settable here, unlike Unity, where Screen.width and height are read-only. ScreenTarget
		/// and ReadPixels take their size from these values.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 800;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static bool fullScreen { get; set; } = true;
	}

	public static class SystemInfo {
		static string s_DeviceId;
		/// <summary>A stable id of this machine: kept in a file of the data folder.</summary>
		public static string deviceUniqueIdentifier {
			get {
				if (s_DeviceId == null) {
					string file = Path.Combine(Application.persistentDataPath, "device-id");
					if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
					else { s_DeviceId = Guid.NewGuid().ToString("N"); File.WriteAllText(file, s_DeviceId); }
				}
				return s_DeviceId;
			}
		}
		public static string deviceModel { get { return "Desktop"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// The graphics fields below are fixed values in this stub, unlike Unity, which reports the
		/// real device.
		/// </summary>
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int graphicsPixelFillrate { get { return 0; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsImageEffects { get { return false; } }
		public static int supportedRenderTargetCount { get { return 1; } }
	}

	public static class QualitySettings {
		static int s_Level = 2;
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input state: set by the start and the tests through the stand-in's own Set* calls, read by the game.</summary>
	public static class Input {
		static readonly bool[] s_Button = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_LastMouse;
		static Input() { EndFrame(); }

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return s_Button[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
		public static bool anyKey { get { return s_Keys.Count > 0 || s_Button[0] || s_Button[1] || s_Button[2]; } }
		/// <summary>No touch screen here: the mouse is the pointer.</summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }
		public static bool multiTouchEnabled { get; set; }
		/// <summary>The axes the game reads ("MouseX", "MouseY" and Unity's "Mouse X"/"Mouse Y" follow the mouse motion of the frame).</summary>
		public static float GetAxis(string axisName) {
			if (s_Axes.TryGetValue(axisName, out float v)) return v;
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		public static void SetMousePosition(Vector3 position) {
			mousePosition = position;
			Vector3 d = position - s_LastMouse;
			s_Axes["Mouse X"] = s_Axes["MouseX"] = d.x * 0.1f;
			s_Axes["Mouse Y"] = s_Axes["MouseY"] = d.y * 0.1f;
		}
		public static void SetMouseButton(int button, bool pressed) {
			if (pressed && !s_Button[button]) s_Down[button] = true;
			if (!pressed && s_Button[button]) s_Up[button] = true;
			s_Button[button] = pressed;
		}
		public static void SetKey(KeyCode key, bool pressed) {
			if (pressed && s_Keys.Add(key)) s_KeysDown.Add(key);
			if (!pressed && s_Keys.Remove(key)) s_KeysUp.Add(key);
		}
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		internal static void EndFrame() {
			for (int i = 0; i < 3; i++) { s_Down[i] = false; s_Up[i] = false; }
			s_KeysDown.Clear(); s_KeysUp.Clear();
			s_LastMouse = mousePosition;
			s_Axes["Mouse X"] = s_Axes["MouseX"] = 0f;
			s_Axes["Mouse Y"] = s_Axes["MouseY"] = 0f;
			s_Axes["Mouse ScrollWheel"] = 0f;
		}
		internal static void Reset() {
			for (int i = 0; i < 3; i++) { s_Button[i] = s_Down[i] = s_Up[i] = false; }
			s_Keys.Clear(); s_KeysDown.Clear(); s_KeysUp.Clear(); s_Axes.Clear();
			mousePosition = Vector3.zero; s_LastMouse = Vector3.zero;
			EndFrame();
		}
	}

	public class UnityException : Exception {
		public UnityException(string message) : base(message) { }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.WriteLine(message); Application.s_LogCallback?.Invoke(message + "", "", LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); Application.s_LogCallback?.Invoke(message + "", "", LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); EngineLoop.Errors.Add(message + ""); Application.s_LogCallback?.Invoke(message + "", "", LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); EngineLoop.Errors.Add(exception.ToString()); Application.s_LogCallback?.Invoke(exception.Message, exception.StackTrace, LogType.Exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}

	public class ScriptableObject : Object {
		internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			s_Live.Add(so);
			EngineLoop.Send(so, "Awake", null);
			EngineLoop.Send(so, "OnEnable", null);
			return so;
		}
	}

	public class TextAsset : Object {
		internal byte[] m_Bytes;
		public TextAsset() { m_Bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute {
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute {
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
