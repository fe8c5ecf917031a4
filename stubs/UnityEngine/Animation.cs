// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimationInfo, AnimationClip, AnimationEvent, WrapMode and ParticleSystem (the engine is not here): written from the game's callers; plain data, nothing is animated or emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public sealed class AnimationClip : Object {
		internal float m_Length;

		public AnimationClip() { name = ""; }
		public float length { get { return m_Length; } }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationEvent {
		public string stringParameter { get; set; } = "";
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}

	public struct AnimationInfo {
		internal AnimationClip m_Clip;
		public AnimationClip clip { get { return m_Clip; } }
	}

	public struct AnimatorStateInfo {
		internal bool m_Loop;
		internal float m_NormalizedTime, m_Length;
		public bool loop { get { return m_Loop; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
	}

	// No controller runs: the parameters are kept as set (a parameter never set reads 0/false); each layer sits in
	// a looping idle state of one second; there is never a transition.
	public sealed class Animator : Behaviour {
		[SerializeField] int m_LayerCount = 1;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		readonly float m_StateStart = Time.time;

		public float speed { get; set; } = 1f;
		public int layerCount { get { return m_LayerCount; } }

		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public int GetInteger(string name) { int v; return m_Integers.TryGetValue(name, out v) ? v : 0; }
		public void SetInteger(string name, int value) { m_Integers[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo { m_Loop = true, m_Length = 1f, m_NormalizedTime = Math.Max(0f, Time.time - m_StateStart) };
		}
		public AnimationInfo[] GetNextAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }
	}

	// Nothing is emitted: the system keeps its playing state (a system that does not loop plays for its duration).
	public sealed class ParticleSystem : Component {
		[SerializeField] bool m_Loop = true;
		[SerializeField] float m_Duration = 5f;
		bool m_Playing;
		float m_StartTime;

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool isPlaying { get { return m_Playing && (m_Loop || Time.time - m_StartTime < m_Duration); } }

		public void Play(bool withChildren) {
			m_Playing = true;
			m_StartTime = Time.time;
			if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Play(false);
		}
		public void Stop(bool withChildren) {
			m_Playing = false;
			if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Stop(false);
		}

		IEnumerable<ParticleSystem> ChildSystems() {
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) yield return ps;
		}
	}
}
