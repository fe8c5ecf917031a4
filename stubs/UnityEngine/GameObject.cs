// Stand-in for UnityEngine.GameObject (the engine is not here): written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_InScene;
		internal bool m_DontDestroyOnLoad;
		Transform m_Transform;

		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted, unlike Unity, which throws when a tag is set that is not defined
		/// in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene) {
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_InScene = inScene;
			if (inScene) EngineLoop.Register(this);
		}

		// An object of an asset (a prefab read from Resources or a bundle): belongs to no scene, runs no messages.
		internal static GameObject CreateAsset(string name) { return new GameObject(name, false); }
		internal bool IsAsset { get { return !m_InScene; } }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy {
			get {
				if (!m_ActiveSelf || m_Destroyed) return false;
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (!m_InScene) return;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) Activate(); else Deactivate();
		}
		public void SetActiveRecursively(bool state) {
			SetActive(state);
			for (int i = 0; i < m_Transform.childCount; i++) m_Transform.GetChild(i).gameObject.SetActiveRecursively(state);
		}

		// Runs Awake/OnEnable on the components of the tree that became active.
		internal void Activate() {
			foreach (Component c in m_Components.ToArray()) c.OnBecameActive();
			foreach (Transform ch in m_Transform.Children()) if (ch.gameObject.m_ActiveSelf) ch.gameObject.Activate();
		}
		internal void Deactivate() {
			foreach (Component c in m_Components.ToArray()) c.OnBecameInactive();
			foreach (Transform ch in m_Transform.Children()) if (ch.gameObject.m_ActiveSelf) ch.gameObject.Deactivate();
		}
		// Puts a tree built off-scene (a clone) into the scene, then wakes it.
		internal void EnterScene() {
			MarkInScene(this);
			if (activeInHierarchy) Activate();
		}
		static void MarkInScene(GameObject go) {
			if (!go.m_InScene) { go.m_InScene = true; EngineLoop.Register(go); }
			foreach (Transform ch in go.m_Transform.Children()) MarkInScene(ch.gameObject);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			Component c = AddComponentRaw(componentType);
			if (m_InScene && activeInHierarchy) c.OnBecameActive();
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(EngineLoop.FindType(className)); }
		internal Component AddComponentRaw(Type type) {
			if (type == typeof(Transform)) return m_Transform;
			foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true)) {
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
					if (req != null && GetComponent(req) == null) AddComponent(req);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return m_Transform.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_Transform.GetComponent(type); }
		public Component GetComponent(string type) { return m_Transform.GetComponent(type); }
		public T[] GetComponents<T>() { return m_Transform.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_Transform.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_Transform.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_Transform.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_Transform.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_Transform.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_Transform.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_Transform.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_Transform.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_Transform.GetComponentsInParent<T>(includeInactive); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool CompareTag(string tag) { return this.tag == tag; }

		/// <summary>
		/// The options argument is ignored, so a missing receiver is skipped silently. With
		/// RequireReceiver, Unity logs an error instead.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (Component c in m_Components.ToArray()) if (c is Behaviour b) EngineLoop.Send(b, methodName, value == null ? null : new[] { value });
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			SendMessage(methodName, value, options);
			foreach (Transform ch in m_Transform.Children()) ch.gameObject.BroadcastMessage(methodName, value, options);
		}

		// Finds an active scene object by name, or by path "a/b/c" (a leading '/' anchors at a root).
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineLoop.SceneObjects()) {
				if (go.transform.parent != null || go.name != parts[0]) continue;
				if (parts.Length == 1) { if (go.activeInHierarchy) return go; continue; }
				Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (name.StartsWith("/") || parts.Length > 1) return null;
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, and an empty array from
		/// FindGameObjectsWithTag, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> res = new List<GameObject>();
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) res.Add(go);
			return res.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
