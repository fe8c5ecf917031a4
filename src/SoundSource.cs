using UnityEngine;

/// <summary>
/// Plays one clip at a time on its AudioSource. The source's volume is the product of the global
/// volume (the player's option), the own volume (changed over time by SetVolume; it starts at the
/// volume the AudioSource had) and the fade-out factor.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundSource : MonoBehaviour
{
	private AudioSource m_Audio;

	private float m_GlobalVolume = 1.0f;
	private float m_OriginalVolume = 1.0f;
	private float m_Volume = 1.0f;

	private float m_VolumeFrom;
	private float m_VolumeTo;
	private float m_VolumeTime;
	private float m_VolumeDuration;

	private float m_Fade = 1.0f;
	private float m_FadeDuration;

	/// <summary>
	/// The own volume, without the global volume and the fade.
	/// </summary>
	public float volume
	{
		get { return m_Volume; }
	}

	public float originalVolume
	{
		get { return m_OriginalVolume; }
	}

	public float pitch
	{
		get { return m_Audio.pitch; }
		set { m_Audio.pitch = value; }
	}

	public bool isLooped
	{
		get { return m_Audio.loop; }
	}

	void Awake()
	{
		m_Audio = GetComponent<AudioSource>();
		m_OriginalVolume = m_Volume = m_Audio.volume;
	}

	void Update()
	{
		if (m_VolumeDuration > 0.0f)
		{
			m_VolumeTime += Time.deltaTime;
			m_Volume = Mathf.Lerp(m_VolumeFrom, m_VolumeTo, m_VolumeTime / m_VolumeDuration);
			if (m_VolumeTime >= m_VolumeDuration)
			{
				m_VolumeDuration = 0.0f;
			}
		}

		if (m_FadeDuration > 0.0f)
		{
			m_Fade -= Time.deltaTime / m_FadeDuration;
			if (m_Fade <= 0.0f)
			{
				StopSound();
			}
		}

		ApplyVolume();
	}

	public void SetGlobalVolume(float globalVolume)
	{
		m_GlobalVolume = globalVolume;
		ApplyVolume();
	}

	/// <summary>
	/// Starts the clip from its beginning, ending any fade-out, and returns its length in seconds.
	/// </summary>
	public float PlaySound(AudioClip clip, bool loop)
	{
		m_Fade = 1.0f;
		m_FadeDuration = 0.0f;

		m_Audio.clip = clip;
		m_Audio.loop = loop;
		ApplyVolume();
		m_Audio.Play();

		return (clip != null) ? clip.length : 0.0f;
	}

	public void StopSound()
	{
		m_Audio.Stop();
		m_Fade = 1.0f;
		m_FadeDuration = 0.0f;
		ApplyVolume();
	}

	public bool IsPlaying(AudioClip clip)
	{
		return m_Audio.isPlaying && m_Audio.clip == clip;
	}

	/// <summary>
	/// Lowers the sound to silence over the given seconds and then stops it; 0 stops it at once.
	/// </summary>
	public void FadeOutSound(float seconds)
	{
		if (seconds <= 0.0f)
		{
			StopSound();
			return;
		}
		m_FadeDuration = seconds;
	}

	/// <summary>
	/// Moves the own volume to the target over changeTime seconds (at once for 0).
	/// </summary>
	public void SetVolume(float targetVolume, float changeTime)
	{
		if (changeTime <= 0.0f)
		{
			m_Volume = targetVolume;
			m_VolumeDuration = 0.0f;
			ApplyVolume();
			return;
		}
		m_VolumeFrom = m_Volume;
		m_VolumeTo = targetVolume;
		m_VolumeTime = 0.0f;
		m_VolumeDuration = changeTime;
	}

	private void ApplyVolume()
	{
		m_Audio.volume = m_GlobalVolume * m_Volume * m_Fade;
	}
}
