/*
 * Plays the clips of the chosen playlist one after another through a SoundSource on the same
 * object, following the music options. Start subscribes to Options.OptionsChanged, and turning
 * music off disables the component. OnDisable and OnEnable then stop and resume playback. Update
 * moves on to the next clip once the delay returned by PlaySound has passed.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof (SoundSource))]
public class Jukebox : MonoBehaviour
{
	[System.Serializable]
	public class PlaylistDef
	{
		public List<AudioClip> Playlist;
	}

	public List<PlaylistDef> Playlists;

	public bool PlayOnAwake = true;
	public bool Repeat = true;
	public bool RandomStart = true;

	private SoundSource Audio;

	int	CurrentPlaylist;
	int	CurrentSong;
	
	float NextSongTime;

	private bool StartCalled = false;

	public bool	isPlaying
	{
		get;
		private set;
	}

	public int currentPlaylist
	{
		get { return CurrentPlaylist; }
	}

	public float volume
	{
		get { return Audio.volume; }
	}

	public float originalVolume
	{
		get { return Audio.originalVolume; }
	}

	List<AudioClip> playlist
	{
		// null when no playlists are defined, which Update and Play(int) treat as nothing to play.
		get { return Playlists.Count > 0 ? Playlists[CurrentPlaylist].Playlist : null; }
	}

	int firstSong
	{
		// With RandomStart, playback begins at any index in the playlist; otherwise it begins at
		// 0.
		get { return RandomStart && playlist != null ? Random.Range(0, playlist.Count) : 0; }
	}

	void Awake()
	{
		Audio = GetComponent<SoundSource>();
	}

	void Start()
	{
		StartCalled = true;

		isPlaying = false;
		CurrentSong = firstSong;
		NextSongTime = 0.0f;

		Options.Instance.OptionsChanged += OptionsChanged;
		Audio.SetGlobalVolume(Options.Instance.VolumeMusic);

		// Disabling the component here triggers OnDisable, which calls Stop.
		if (!Options.Instance.EnableMusic)
		{
			EnableMusic(false);
			return;
		}

		if (PlayOnAwake)
		{
			Play(true);
		}
	}

	void OnDestroy()
	{
		if (Options.Instance != null)
		{
			Options.Instance.OptionsChanged -= OptionsChanged;
		}
	}

	void OnEnable()
	{
		// Unity calls OnEnable before Start; this flag keeps the first enable from playing before
		// Start has read the options.
		if (!StartCalled)
		{
			return;
		}

		Play(true);
	}

	void OnDisable()
	{
		Stop();
	}

	void Update()
	{
		if (playlist == null || playlist.Count == 0 || !isPlaying)
		{
			return;
		}

		if (NextSongTime <= Time.timeSinceLevelLoad)
		{
			int currentSong = CurrentSong;
			CurrentSong = RollOver(CurrentSong, playlist.Count - 1);

			// RollOver wraps past the last clip to 0, and this check treats that wrap as the end.
			// With 3 clips, clip 2 rolls to 0 and playback stops unless Repeat is set. A single
			// clip rolls from 0 to 0, so it replays only with Repeat.
			if (Repeat || CurrentSong > currentSong)
			{
				isPlaying = Play(CurrentSong);
			}
			else
			{
				Stop(0.25f);
			}
		}
	}

	public void EnableMusic(bool enable)
	{
		this.enabled = enable;
	}

	private void OptionsChanged(Options options)
	{
		EnableMusic(options.EnableMusic);
		Audio.SetGlobalVolume(options.VolumeMusic);
	}

	public void Play(bool resume = true)
	{
		if (!resume)
		{
			CurrentSong = firstSong;
		}

		isPlaying = Play(CurrentSong);
	}

	bool Play(int index)
	{
		if (index < 0 || playlist == null || index >= playlist.Count)
		{
			return false;
		}

		CurrentSong = index;
		// The value PlaySound returns is added to Time.timeSinceLevelLoad, the clock Update
		// compares against, to give the time of the next advance.
		NextSongTime = Time.timeSinceLevelLoad + Audio.PlaySound(playlist[CurrentSong], false);

		return true;
	}

	public void Stop(float fadeOutTime = 0.25f)
	{
		isPlaying = false;
		Audio.FadeOutSound(fadeOutTime);
	}

	public bool SetActivePlaylist(int index)
	{
		if (index < 0 || index >= Playlists.Count)
		{
			return false;
		}

		CurrentPlaylist = index;

		// A playing jukebox restarts on the new playlist from firstSong.
		if (isPlaying)
		{
			Play(false);
		}

		return true;
	}

	int	RollOver(int value, int maxValue)
	{
		++value;

		// Example: value 2 with maxValue 2 becomes 3, which exceeds the maximum and wraps to 0.
		return (value > maxValue) ? 0 : value;		
	}

	public void SetVolume(float targetVolume, float changeTime)
	{
		Audio.SetVolume(targetVolume, changeTime);
	}

	public void SetDefaultVolume(float changeTime)
	{
		SetVolume(Audio.originalVolume, changeTime);
	}
}
