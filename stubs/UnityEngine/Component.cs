// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not here): written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public new string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// Awake (once) and OnEnable when its object becomes active in a scene.
		internal virtual void OnBecameActive() { }
		internal virtual void OnBecameInactive() { }

		public T GetComponent<T>() {
			foreach (Component c in m_GameObject.m_Components) if (!c.m_Destroyed && c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (Component c in m_GameObject.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) { return GetComponent(EngineLoop.FindType(type)); }
		public T[] GetComponents<T>() {
			List<T> res = new List<T>();
			foreach (Component c in m_GameObject.m_Components) if (!c.m_Destroyed && c is T t) res.Add(t);
			return res.ToArray();
		}
		public Component[] GetComponents(Type type) {
			List<Component> res = new List<Component>();
			foreach (Component c in m_GameObject.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) res.Add(c);
			return res.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public Component GetComponentInChildren(Type type) {
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> res = new List<T>();
			Collect(m_GameObject, includeInactive, c => { if (c is T t) res.Add(t); });
			return res.ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			List<Component> res = new List<Component>();
			Collect(m_GameObject, includeInactive, c => { if (type.IsInstanceOfType(c)) res.Add(c); });
			return res.ToArray();
		}
		static void Collect(GameObject go, bool includeInactive, Action<Component> add) {
			if (!includeInactive && !go.activeInHierarchy && !go.IsAsset) return;
			if (!includeInactive && go.IsAsset && !go.m_ActiveSelf) return;
			foreach (Component c in go.m_Components) if (!c.m_Destroyed) add(c);
			foreach (Transform ch in go.transform.Children()) Collect(ch.gameObject, includeInactive, add);
		}
		/// <summary>
		/// Every object up the parent chain is searched, whether active or not, unlike Unity, whose
		/// GetComponentInParent returns only components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		/// <summary>
		/// includeInactive is ignored and components on inactive parents are always included,
		/// unlike Unity, which leaves out components on inactive GameObjects unless includeInactive
		/// is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false) {
			List<T> res = new List<T>();
			for (Transform t = transform; t != null; t = t.parent) res.AddRange(t.GetComponents<T>());
			return res.ToArray();
		}
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;
		internal bool m_EnabledCalled;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!m_Awoken || !m_GameObject.m_InScene || !m_GameObject.activeInHierarchy) return;
				if (value) CallOnEnable(); else CallOnDisable();
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }

		internal override void OnBecameActive() {
			if (m_Destroyed) return;
			if (!m_Awoken) {
				m_Awoken = true;
				EngineLoop.Send(this, "Awake", null);
				if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
			}
			if (m_Enabled) CallOnEnable();
		}
		internal override void OnBecameInactive() {
			if (m_Enabled && m_Awoken) CallOnDisable();
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
		}
		void CallOnEnable() {
			if (m_EnabledCalled) return;
			m_EnabledCalled = true;
			EngineLoop.Enable(this);
			EngineLoop.Send(this, "OnEnable", null);
		}
		internal void CallOnDisable() {
			if (!m_EnabledCalled) return;
			m_EnabledCalled = false;
			EngineLoop.Send(this, "OnDisable", null);
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_Started;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal readonly List<EngineLoop.InvokeEntry> m_Invokes = new List<EngineLoop.InvokeEntry>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new ArgumentNullException("routine");
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			object r = EngineLoop.Call(this, methodName, value == null ? new object[0] : new[] { value });
			return r is IEnumerator e ? EngineLoop.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
		}
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { m_Invokes.Add(new EngineLoop.InvokeEntry { method = methodName, time = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { m_Invokes.Add(new EngineLoop.InvokeEntry { method = methodName, time = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { m_Invokes.Clear(); }
		public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(e => e.method == methodName); }
		public bool IsInvoking() { return m_Invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return m_Invokes.Exists(e => e.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
