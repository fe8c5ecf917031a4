// The engine stand-in's own player loop (the engine is not here): the start and the tests step it.
// Each Step is one frame: pending Starts, FixedUpdate, Update, invokes, coroutines, LateUpdate, end-of-frame coroutines,
// then the destroys and the level load that were asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		internal class InvokeEntry { public string method; public float time; public float repeat; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Behaviour> s_Enabled = new List<Behaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static string s_PendingLevel;
		static AsyncOperation s_PendingOp;

		/// <summary>Errors and exceptions logged by the game during the frames (Unity logs them and goes on).</summary>
		public static readonly List<string> Errors = new List<string>();
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() {
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}
		internal static void Enable(Behaviour b) { if (!s_Enabled.Contains(b)) s_Enabled.Add(b); }

		/// <summary>Registers the builder that creates a scene's root objects for Application.LoadLevel(name).</summary>
		public static void RegisterScene(string name, Action builder) {
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = builder;
		}
		public static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

		/// <summary>Destroys every object and forgets the scenes, the time and the pending work (for tests).</summary>
		public static void Reset() {
			// Twice: an OnDestroy may create an object (a singleton's Instance), which goes too.
			for (int pass = 0; pass < 2; pass++) {
				foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
				foreach (ScriptableObject so in ScriptableObject.s_Live.ToArray()) DestroyNow(so);
			}
			s_Objects.Clear(); s_Enabled.Clear(); s_Coroutines.Clear(); s_Destroy.Clear();
			s_Scenes.Clear(); s_SceneOrder.Clear(); s_PendingLevel = null; s_PendingOp = null;
			Errors.Clear(); FrameCount = 0; QuitRequested = false;
			Time.Reset(); Input.Reset(); Application.s_LogCallback = null;
			Application.loadedLevelName = ""; Application.loadedLevel = -1;
		}

		/// <summary>Loads a registered scene at once (the start's first scene).</summary>
		public static void LoadScene(string name) { DoLoadLevel(name); }

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Step(float deltaTime = 1f / 30f) {
			Time.BeginFrame(deltaTime);
			FrameCount++;
			RunStarts();
			// FixedUpdate is sent exactly once per Step here, with the same deltaTime as Update.
			// Unity instead runs it zero or more times per frame on its own fixed timestep.
			foreach (Behaviour b in Active()) if (b is MonoBehaviour) Send(b, "FixedUpdate", null);
			foreach (Behaviour b in Active()) if (b is MonoBehaviour) Send(b, "Update", null);
			RunInvokes();
			RunCoroutines(false);
			foreach (Behaviour b in Active()) if (b is MonoBehaviour) Send(b, "LateUpdate", null);
			RunCoroutines(true);
			Input.EndFrame();
			RunDestroys();
			if (s_PendingLevel != null) {
				string level = s_PendingLevel; AsyncOperation op = s_PendingOp;
				s_PendingLevel = null; s_PendingOp = null;
				DoLoadLevel(level);
				// The load always finishes at the end of the frame that asked for it, and progress
				// jumps straight to 1. The op's allowSceneActivation and priority play no part
				// here.
				if (op != null) { op.progress = 1f; op.isDone = true; }
			}
		}
		public static void StepFrames(int frames, float deltaTime = 1f / 30f) { for (int i = 0; i < frames; i++) Step(deltaTime); }
		/// <summary>Steps frames until the condition holds or the real time runs out (network replies come in real time).</summary>
		public static bool RunUntil(Func<bool> condition, float realSeconds = 10f, float deltaTime = 1f / 30f) {
			DateTime end = DateTime.UtcNow.AddSeconds(realSeconds);
			while (!condition()) {
				if (DateTime.UtcNow > end) return false;
				Step(deltaTime);
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Sends OnApplicationFocus / OnApplicationPause to every live behaviour.</summary>
		public static void SendFocus(bool focus) {
			foreach (Behaviour b in Active()) { Send(b, "OnApplicationFocus", new object[] { focus }); Send(b, "OnApplicationPause", new object[] { !focus }); }
		}
		/// <summary>Quits: OnApplicationQuit to every live behaviour, then every object is destroyed (OnDestroy runs) and the prefs are saved.</summary>
		public static void Quit() {
			foreach (Behaviour b in Active()) Send(b, "OnApplicationQuit", null);
			foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		static List<Behaviour> Active() {
			s_Enabled.RemoveAll(b => b.m_Destroyed || !b.m_EnabledCalled);
			return s_Enabled.FindAll(b => b.m_Enabled && b.m_GameObject.activeInHierarchy);
		}
		static void RunStarts() {
			for (int guard = 0; guard < 10; guard++) {
				bool any = false;
				foreach (Behaviour b in Active()) {
					if (b is MonoBehaviour mb && !mb.m_Started) { mb.m_Started = true; any = true; Send(mb, "Start", null); }
				}
				if (!any) break;
			}
		}
		static void RunInvokes() {
			foreach (Behaviour b in Active()) {
				if (!(b is MonoBehaviour mb) || mb.m_Invokes.Count == 0) continue;
				foreach (InvokeEntry e in mb.m_Invokes.ToArray()) {
					if (e.time > Time.time || !mb.m_Invokes.Contains(e)) continue;
					if (e.repeat > 0f) e.time += e.repeat; else mb.m_Invokes.Remove(e);
					Send(mb, e.method, null);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine(owner, routine, methodName);
			// Unity logs an error when a coroutine is started on an inactive object. This stub
			// gives no message and returns a Coroutine that is already done.
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy) { c.m_Done = true; return c; }
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			c.Advance();
			return c;
		}
		static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine c in s_Coroutines.ToArray()) {
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
				if (c.Ready(endOfFrame)) c.Advance();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void ScheduleDestroy(Object obj, float delay) {
			foreach (KeyValuePair<Object, float> kv in s_Destroy) if (ReferenceEquals(kv.Key, obj)) return;
			s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		static void RunDestroys() {
			foreach (KeyValuePair<Object, float> kv in s_Destroy.ToArray()) {
				if (kv.Value > Time.time) continue;
				s_Destroy.Remove(kv);
				DestroyNow(kv.Key);
			}
		}
		internal static void DestroyNow(Object obj) {
			if (obj.m_Destroyed) return;
			if (obj is GameObject go) DestroyTree(go, true);
			else if (obj is Transform t) DestroyTree(t.gameObject, true);
			else if (obj is Component c) DestroyComponent(c);
			else {
				if (obj is ScriptableObject so) { Send(so, "OnDisable", null); Send(so, "OnDestroy", null); ScriptableObject.s_Live.Remove(so); }
				obj.m_Destroyed = true;
				obj.OnEngineDestroy();
			}
		}
		static void DestroyComponent(Component c) {
			if (c is Behaviour b) {
				if (b.m_EnabledCalled) b.CallOnDisable();
				if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
				if (b.m_Awoken) Send(b, "OnDestroy", null);
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
			c.OnEngineDestroy();
		}
		static void DestroyTree(GameObject go, bool detach) {
			if (go.m_Destroyed) return;
			// The parent's components before its children's: a parent's OnDestroy still finds its children.
			foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			foreach (Transform ch in go.transform.Children()) DestroyTree(ch.gameObject, false);
			go.m_Destroyed = true;
			go.transform.m_Destroyed = true;
			if (detach) go.transform.SetParentRaw(null);
			s_Objects.Remove(go);
			go.OnEngineDestroy();
		}

		internal static void RequestLevel(string name, AsyncOperation op) {
			if (!s_Scenes.ContainsKey(name)) throw new ArgumentException("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			s_PendingLevel = name; s_PendingOp = op;
		}
		static void DoLoadLevel(string name) {
			if (!s_Scenes.TryGetValue(name, out Action builder)) throw new ArgumentException("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			foreach (GameObject go in SceneObjects()) {
				if (go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = s_SceneOrder.IndexOf(name);
			Time.LevelLoaded();
			builder();
			foreach (Behaviour b in Active()) if (b is MonoBehaviour) Send(b, "OnLevelWasLoaded", new object[] { Application.loadedLevel });
		}

		// Calls a message method by name (any visibility, inherited too) when the object has it; logs what it throws.
		internal static object Send(Object target, string method, object[] args) {
			MethodInfo mi = Find(target.GetType(), method, args == null ? 0 : args.Length);
			if (mi == null) return null;
			try {
				object[] a = mi.GetParameters().Length == 0 ? null : args;
				object r = mi.Invoke(target, a);
				if (r is IEnumerator e && target is MonoBehaviour mb) return StartCoroutine(mb, e, method);
				return r;
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}
		internal static object Call(Object target, string method, object[] args) {
			MethodInfo mi = Find(target.GetType(), method, args.Length);
			if (mi == null) { Debug.LogError("Method " + method + " not found on " + target.GetType().Name); return null; }
			try { return mi.Invoke(target, mi.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
		}
		static MethodInfo Find(Type type, string name, int argCount) {
			if (s_Methods.TryGetValue((type, name + "/" + argCount), out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && found == null; t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == argCount || n == 0) { found = mi; if (n == argCount) break; }
				}
			}
			s_Methods[(type, name + "/" + argCount)] = found;
			return found;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		/// <summary>A type by its name (full or short) in any loaded assembly.</summary>
		public static Type FindType(string name) {
			if (s_Types.TryGetValue(name, out Type cached)) return cached;
			Type found = null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
				found = asm.GetType(name, false);
				if (found != null) break;
			}
			if (found == null) {
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types) if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t)) { found = t; break; }
					if (found != null) break;
				}
			}
			s_Types[name] = found;
			return found;
		}
	}

	public class YieldInstruction {
		internal virtual bool KeepWaiting { get { return false; } }
	}
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// This stub has no fixed-step phase. As a plain YieldInstruction, the routine resumes in the
	/// next Step's coroutine pass after Update, while Unity resumes it after FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		/// <summary>
		/// This value is stored but never read. The load completes even when it is false, unlike
		/// Unity, which holds the operation short of done until it is set back to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		internal override bool KeepWaiting { get { return !isDone; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal bool m_Done;
		object m_Wait;
		float m_WaitUntil;
		int m_Frame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { m_Owner = owner; m_Routine = routine; m_MethodName = methodName; }
		internal override bool KeepWaiting { get { return !m_Done; } }

		internal bool Ready(bool endOfFrame) {
			if (m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || m_Frame == EngineLoop.FrameCount) return false;
			if (m_Wait is WaitForSeconds) return Time.time >= m_WaitUntil;
			if (m_Wait is YieldInstruction y) return !y.KeepWaiting;
			return true;
		}
		internal void Advance() {
			m_Frame = EngineLoop.FrameCount;
			bool more;
			try { more = m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { Stop(); return; }
			object cur = m_Routine.Current;
			if (cur is IEnumerator nested) cur = EngineLoop.StartCoroutine(m_Owner, nested, null);
			m_Wait = cur;
			if (cur is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
		}
		internal void Stop() {
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}
	}
}
