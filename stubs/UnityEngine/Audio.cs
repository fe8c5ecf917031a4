// Stand-in for UnityEngine.AudioSource and AudioClip (the engine is not here): written from the game's callers; no sound is made, the playing state follows Time.time.
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		internal float m_Length;
		internal int m_Frequency = 44100;

		// A blank clip: no samples unless the stand-in gives it a length.
		internal AudioClip() { name = ""; }
		internal AudioClip(string name, float length) { this.name = name; m_Length = Math.Max(0f, length); }

		// A clip of lengthSamples silent samples (the start's blank placeholders: a scene's clips are not here).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip(name, (float)lengthSamples / frequency) { m_Frequency = frequency };
		}

		public float length { get { return m_Length; } }
		public int frequency { get { return m_Frequency; } }
	}

	// A clip plays from Play until its length has passed in Time.time (for ever when looping); PlayOneShot plays
	// another clip beside it. Pitch speeds the clip's time up or down.
	public sealed class AudioSource : Behaviour {
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;
		[SerializeField] float m_Pan;
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;        // Time.time at which the clip's time 0 was (or would have been)
		float m_PausedAt;         // the clip's time when paused
		float m_OneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get { return m_Clip; } set { if (value != m_Clip) { m_Clip = value; m_Playing = false; m_Paused = false; } } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { float t = time; m_Pitch = value; if (m_Playing) SetTime(t); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public float pan { get { return m_Pan; } set { m_Pan = Mathf.Clamp(value, -1f, 1f); } }

		float Elapsed { get { return m_Paused ? m_PausedAt : (Time.time - m_StartTime) * m_Pitch; } }
		float ClipLength { get { return m_Clip != null ? m_Clip.length : 0f; } }

		bool MainPlaying {
			get {
				if (!m_Playing || m_Paused || m_Clip == null) return false;
				return m_Loop || Elapsed < ClipLength;
			}
		}
		public bool isPlaying { get { return MainPlaying || (Time.time < m_OneShotEnd); } }

		// The playback position of the clip, in seconds.
		public float time {
			get {
				if (!m_Playing || m_Clip == null) return 0f;
				float e = Elapsed, len = ClipLength;
				if (len <= 0f) return 0f;
				if (m_Loop) return e % len;
				return Math.Min(e, len);
			}
			set { SetTime(value); }
		}
		public int timeSamples {
			get { return m_Clip == null ? 0 : (int)(time * m_Clip.frequency); }
			set { SetTime(m_Clip == null ? 0f : value / (float)m_Clip.frequency); }
		}
		void SetTime(float t) {
			if (m_Paused) { m_PausedAt = t; return; }
			m_StartTime = Time.time - (m_Pitch != 0f ? t / m_Pitch : 0f);
		}

		// Play after Pause goes on from where the clip was paused; otherwise it starts the clip over.
		public void Play() {
			if (m_Clip == null) return;
			if (m_Playing && m_Paused) {
				m_Paused = false;
				SetTime(m_PausedAt);
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.time;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip == null) return;
			float end = Time.time + (m_Pitch > 0f ? clip.length / m_Pitch : clip.length);
			if (end > m_OneShotEnd) m_OneShotEnd = end;
		}
		public void Stop() {
			m_Playing = false;
			m_Paused = false;
			m_OneShotEnd = float.NegativeInfinity;
		}
		public void Pause() {
			if (!m_Playing || m_Paused) return;
			m_PausedAt = Elapsed;
			m_Paused = true;
		}
	}
}
