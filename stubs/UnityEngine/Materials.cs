// Stand-in for UnityEngine.Material and Shader (the engine is not here): written from the game's callers; properties are kept in dictionaries, no shader runs.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
		internal static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();
		internal static readonly Dictionary<string, Matrix4x4> s_GlobalMatrices = new Dictionary<string, Matrix4x4>();

		Shader(string name) { this.name = name; }

		// Any name is found: the same Shader object for the same name.
		public static Shader Find(string name) {
			if (name == null) return null;
			Shader s;
			// Unity returns null for a name that has no shader. Here an unknown name creates and
			// caches a new Shader, so a caller's null check after Find never fires for a non-null
			// name.
			if (!s_ByName.TryGetValue(name, out s) || s == null) {
				s = new Shader(name);
				s_ByName[name] = s;
			}
			return s;
		}

		public static void SetGlobalFloat(string propertyName, float value) { s_GlobalFloats[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { s_GlobalVectors[propertyName] = value; }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 value) { s_GlobalMatrices[propertyName] = value; }
	}

	public class Material : Object {
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
		HashSet<string> m_Keywords = new HashSet<string>();

		// A blank placeholder material (Resources, asset bundles).
		internal Material() : this((Shader)null) { }
		public Material(Shader shader) {
			m_Shader = shader ?? Shader.Find("Hidden/InternalErrorShader");
			name = "";
		}
		public Material(Material source) {
			if (source == null) throw new ArgumentNullException("source");
			name = source.name;
			CopyFrom(source);
		}

		void CopyFrom(Material source) {
			m_Shader = source.m_Shader;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Matrices = new Dictionary<string, Matrix4x4>(source.m_Matrices);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_TextureScales = new Dictionary<string, Vector2>(source.m_TextureScales);
			m_TextureOffsets = new Dictionary<string, Vector2>(source.m_TextureOffsets);
			m_Keywords = new HashSet<string>(source.m_Keywords);
		}

		protected internal override Object CloneObject() {
			Material m = (Material)base.CloneObject();
			m.CopyFrom(this);
			return m;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// Without the shader's source, a material has the properties that were set on it.
		public bool HasProperty(string propertyName) {
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName)
				|| m_Matrices.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName)
				|| m_TextureScales.ContainsKey(propertyName) || m_TextureOffsets.ContainsKey(propertyName);
		}

		// A colour and a vector are the same property to a shader: either getter reads what either setter wrote.
		public Color GetColor(string propertyName) {
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c)) return c;
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v)) return new Color(v.x, v.y, v.z, v.w);
			return new Color(0, 0, 0, 0);
		}
		public void SetColor(string propertyName, Color color) { m_Vectors.Remove(propertyName); m_Colors[propertyName] = color; }

		public Vector4 GetVector(string propertyName) {
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v)) return v;
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c)) return new Vector4(c.r, c.g, c.b, c.a);
			return new Vector4(0, 0, 0, 0);
		}
		public void SetVector(string propertyName, Vector4 vector) { m_Colors.Remove(propertyName); m_Vectors[propertyName] = vector; }

		public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		public Matrix4x4 GetMatrix(string propertyName) { Matrix4x4 m; return m_Matrices.TryGetValue(propertyName, out m) ? m : Matrix4x4.identity; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_Matrices[propertyName] = matrix; }

		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_TextureScales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_TextureScales[propertyName] = scale; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_TextureOffsets.TryGetValue(propertyName, out v) ? v : new Vector2(0, 0); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_TextureOffsets[propertyName] = offset; }

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
	}
}
