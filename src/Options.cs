/*
 * Holds player settings for ghosts, sound, music, camera axes and sensitivity, language and
 * national version, and registers them as the static Instance. Awake copies the values from
 * GameSave into the fields, keeping the inspector defaults wherever a stored number is out of
 * range. Save copies the fields back and calls GameSave.Write, and OnDestroy saves before clearing
 * Instance, so changes made at runtime persist.
 */
using UnityEngine;

[System.Serializable]
public class Options : MonoBehaviour
{
	/// <summary>
	/// This is the floor for a usable stored sensitivity; a lower saved value leaves the default of
	/// 0.4 in place.
	/// </summary>
	public const float MIN_CAMERA_SENSITIVITY = 0.05f;

	public delegate void OptionsChangedDelegate(Options options);

	public static Options Instance { get; private set; }

	public GameLanguage SelectedLanguage;
	public AmazonPartnerSettings.NationalVersion AmazonVersion = AmazonPartnerSettings.NationalVersion._Last;
	public OptionsChangedDelegate OptionsChanged;

	public bool ShowWhiteGhosts = true;
	public bool ShowRedGhosts = true;
	public bool EnableSound = true;
	public bool EnableMusic = true;
	public float m_VolumeSound = 1.0f;
	public float VolumeMusic = 0.35f;

	/// <summary>
	/// When sound is disabled this reads 0 but keeps m_VolumeSound, so turning sound back on
	/// restores the earlier volume.
	/// </summary>
	public float VolumeSound {
		get { return EnableSound ? m_VolumeSound : 0.0f; }
		set { m_VolumeSound = value; }
	}
	
	[System.Serializable]
	public class Camera_Settings
	{
		public bool InvertAxisX = false;
		public bool InvertAxisY = true;
		public float SensitivityX = 0.4f;
		public float SensitivityY = 0.4f;
		public float SlowDownX = 7.0f;
		public float SlowDownY = 7.0f;
	}
	public Camera_Settings CameraSettings = new Camera_Settings();

	void Awake()
	{
		// 1. set instance
		Instance = this;

		// 2. read data
		ShowWhiteGhosts = GameSave.ShowWhiteGhosts;
		ShowRedGhosts = GameSave.ShowRedGhosts;

		EnableSound = GameSave.SoundEnabled;
		EnableMusic = GameSave.MusicEnabled;

		// A negative stored volume leaves the defaults in place: 1.0 for sound and 0.35 for music.
		if (GameSave.VolumeSound >= 0) {
			// The setter writes m_VolumeSound whatever EnableSound is, so a muted sound volume is
			// still loaded.
			VolumeSound = GameSave.VolumeSound;
		}

		if (GameSave.VolumeMusic >= 0) {
			VolumeMusic = GameSave.VolumeMusic;
		}


		CameraSettings.InvertAxisX = GameSave.InvertAxisX;
		CameraSettings.InvertAxisY = GameSave.InvertAxisY;

		if (GameSave.SensitivityX >= MIN_CAMERA_SENSITIVITY) {
			CameraSettings.SensitivityX = GameSave.SensitivityX;
		}

		if (GameSave.SensitivityY >= MIN_CAMERA_SENSITIVITY) {
			CameraSettings.SensitivityY = GameSave.SensitivityY;
		}

		// The stored integers are cast straight to their enums without a range check.
		SelectedLanguage = (GameLanguage)GameSave.Language;
        AmazonVersion = (AmazonPartnerSettings.NationalVersion)GameSave.AmazonVersion;

	}

	void OnDestroy()
	{
		Save();

		Instance = null;
	}

	public void Save()
	{
		// 1. save data into persistent data
		GameSave.ShowWhiteGhosts = ShowWhiteGhosts;
		GameSave.ShowRedGhosts = ShowRedGhosts;
		GameSave.SoundEnabled = EnableSound;
		GameSave.MusicEnabled = EnableMusic;
		// The raw volume is saved instead of VolumeSound, so a muted player does not store 0.
		GameSave.VolumeSound = m_VolumeSound;
		GameSave.VolumeMusic = VolumeMusic;
		GameSave.InvertAxisX = CameraSettings.InvertAxisX;
		GameSave.InvertAxisY = CameraSettings.InvertAxisY;
		GameSave.SensitivityX = CameraSettings.SensitivityX;
		GameSave.SensitivityY = CameraSettings.SensitivityY;
		GameSave.Language = (int)SelectedLanguage;
        GameSave.AmazonVersion = (int)AmazonVersion;

		// 2. write file
		GameSave.Write();
	}
}
