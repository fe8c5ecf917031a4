// Stand-in for UnityEngine.Object (the engine is not here): written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object {
		static int s_NextID = 1;
		readonly int m_InstanceID = s_NextID++;
		internal bool m_Destroyed;

		public string name { get; set; } = "";
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Called once when the object is really destroyed.
		protected internal virtual void OnEngineDestroy() { }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceID; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so any object is destroyed at once,
		/// unlike Unity, which refuses to destroy an asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			if (IsNull(obj)) return;
			EngineLoop.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target) {
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub flags the root of the target's hierarchy even when the target is a child,
			// unlike Unity, which works only on root GameObjects or components on them and warns
			// for any other.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		// Copies an object that is not a GameObject or Component (material, texture, scriptable object).
		protected internal virtual Object CloneObject() { Object o = (Object)MemberwiseClone(); o.m_Destroyed = false; typeof(Object).GetField("m_InstanceID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, s_NextID++); return o; }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) {
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			Cloner.CopyFields(map);
			clone.EnterScene();
			return original is Component ? map[original] : clone;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { Object[] all = FindObjectsOfType(typeof(T)); T[] res = new T[all.Length]; for (int i = 0; i < all.Length; i++) res[i] = (T)all[i]; return res; }
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> res = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) res.Add(go);
				foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) res.Add(c);
			}
			foreach (ScriptableObject so in ScriptableObject.s_Live) if (type.IsInstanceOfType(so)) res.Add(so);
			return res.ToArray();
		}
	}

	// Copies a GameObject tree: serialized fields of each component, references inside the tree remapped.
	static class Cloner {
		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject dst = new GameObject(src.name, false);
			map[src] = dst;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.hideFlags = src.hideFlags;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			if (parent != null) dt.SetParentRaw(parent);
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = dst.AddComponentRaw(c.GetType());
				map[c] = nc;
			}
			for (int i = 0; i < st.childCount; i++) CloneTree(st.GetChild(i).gameObject, dt, map);
			return dst;
		}

		internal static void CopyFields(Dictionary<Object, Object> map) {
			foreach (KeyValuePair<Object, Object> kv in map) {
				if (kv.Key is Component src && !(src is Transform)) {
					Component dst = (Component)kv.Value;
					if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
					for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							if (!IsSerialized(f)) continue;
							f.SetValue(dst, CopyValue(f.GetValue(src), map));
						}
					}
				}
			}
		}

		/// <summary>A new serialized object of a class; one with no parameterless constructor is made without one.</summary>
		internal static object NewSerialized(Type t) {
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		internal static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return t.IsSerializable;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && t.IsGenericType) {
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in list) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (t.IsValueType && t.Namespace == "UnityEngine") return v;
			object copy = t.IsValueType ? v : NewSerialized(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) {
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Inside a nested class, this stub copies every instance field not marked
					// NonSerialized, private and readonly ones included, unlike Unity, which
					// copies only the fields it serializes (public ones or those with
					// SerializeField).
					if (f.IsNotSerialized || f.IsStatic) continue;
					f.SetValue(copy, CopyValue(f.GetValue(v), map));
				}
			}
			return copy;
		}
	}
}
