/*
 * Watches float parameters on the model's Animator and, for each configured notification, plays
 * sounds and particles when a parameter crosses 0.5 in either direction. Each Notification owns a
 * SoundSource on a GameObject that Init creates and Release destroys. Release runs on model
 * pre-change and Init on model post-change, but only when the changing model is the one this
 * component sits under. Update polls every frame while the Animator is enabled, and edge detection
 * makes signals fire only on a change.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimNotify : MonoBehaviour
{
	[System.Serializable]
	public class Notification
	{
		/// <summary>
		/// Values at or above 0.5 count as in: 0.49 is out, 0.5 is in.
		/// </summary>
		private const float	Threshold = 0.5f;

		public string Name;

		public 	AudioClip		SoundIn;
		public 	bool			SoundInLoop = false;

		public 	string			SoundInPitchCurveName;
		public 	AudioClip		SoundOut;

		public 	bool				ParticleLoop = false;	
		public 	ParticleSystem		Particle;

		/// <summary>
		/// Starts false, so a parameter already at 0.5 fires SignalIn on the first update.
		/// </summary>
		private bool	BinaryState = false;
		
		private GameObject	gameObject;
		private SoundSource Sound;

		public bool isIn
		{
			get
			{
				return BinaryState;
			}
		}

		public bool isOut
		{
			get
			{
				return !BinaryState;
			}
		}

		public void Init(GameObject parent)
		{
			gameObject = new GameObject("snd: " + Name);
			Sound = gameObject.AddComponent<SoundSource>();

			// Release must unsubscribe this handler before the GameObject is destroyed.
			Options.Instance.OptionsChanged += OptionsChanged;

			Sound.SetGlobalVolume(Options.Instance.VolumeSound);
		}

		public void Release()
		{
			Options.Instance.OptionsChanged -= OptionsChanged;

			GameObject.Destroy(gameObject);
		}
		
		private void OptionsChanged(Options options)
		{
			Sound.SetGlobalVolume(options.VolumeSound);
		}

		public void Update(Animator animator)
		{// set sound for this state and keep the sound
			if (animator.layerCount == 0)
			{
				return;
			}

			ProcessMecanimParameter(animator);
            UpdatePitch(animator);
		}

		private void ProcessMecanimParameter(Animator animator)
		{
			// Name serves as both the notification label and the Animator float parameter that is
			// read.
			bool inState = animator.GetFloat(Name) >= Threshold;
			
			if (BinaryState == inState)
			{// state is the same as in the last update - nothing to do
				return;
			}
			
			BinaryState = inState;
			
			if (isIn)
			{
				SignalIn();
			}
			else if (isOut)
			{
				SignalOut();
			}
		}

		private void KeepSoundsPlaying(Animator animator)
		{

		}

		private void UpdatePitch(Animator animator)
		{
			// Pitch follows the named Animator parameter only while SoundIn is playing on this
			// source.
			if (Sound != null 
			    && !string.IsNullOrEmpty(SoundInPitchCurveName)
			    && Sound.IsPlaying(SoundIn))
			{
				Sound.pitch = animator.GetFloat(SoundInPitchCurveName) ;
			}
		}
		
		public void SignalIn()
		{
			if (Sound == null)
			{
				return;
			}

			//be careful since SoundIn can be null,
			//use Sound.StopSound only when XXXSoundIn is caching previous sound XXXSoundOut
			//to ensure behavior like: soundout turned on sooner then soundin ended
			if (!Sound.IsPlaying(SoundIn))
			{
				Sound.StopSound();
				Sound.PlaySound(SoundIn, SoundInLoop);
			}

			if (Particle != null)
			{
				Particle.loop = ParticleLoop;
				Particle.Play(true);
			}
		}
		
		public void SignalOut()
		{
			if (Sound == null)
			{
				return;
			}
			
			// Uses Unity's implicit bool on SoundOut: the current sound fades over 0.2 s when it
			// loops or an out sound is assigned.
			if (Sound.isLooped || SoundOut)
            {
                Sound.FadeOutSound(0.2f);
			}

			Sound.PlaySound(SoundOut, false);	

			// Stopping with true also stops child particle systems.
			if (Particle != null && Particle.isPlaying)
			{
				Particle.Stop(true);
			}
		}

		public void StopSound(float fadeOutTime = 0)
		{
			if (Sound)
			{
				Sound.FadeOutSound(fadeOutTime);
			}
		}
	}

	public List<Notification> Notifications;

	private Animator		Animator;
	private Model			Model;

	/// <summary>
	/// The Model is found upward from this object and the Animator on the model's root. Sounds
	/// exist only after ModelPostChange fires for this model.
	/// </summary>
	private void Start()
	{
		Model = this.gameObject.GetFirstComponentUpward<Model>();
		
		Animator = Model.RootObject.GetComponent<Animator>();
		
		Model.AnimParamChanged += AnimParamChanged;

		Game.Instance.ModelPreChange  += ModelPreChange;
		Game.Instance.ModelPostChange += ModelPostChange;
	}

	private void InitNotifications()
	{
		for (int i=0; i<Notifications.Count; ++i)
		{
			Notifications[i].Init(gameObject);
		}
	}
	
	private void ReleaseNotifications()
	{
		for (int i=0; i<Notifications.Count; ++i)
		{
			Notifications[i].Release();
		}
	}

	private void Update()
	{
		if (Animator.enabled == false)
		{
			return;
		}

		UpdateNotifications();
	}

	private void UpdateNotifications()
	{
		for (int i=0; i<Notifications.Count; ++i)
		{
			Notifications[i].Update(Animator);
		}
	}

	private void AnimParamChanged(AnimParam param, bool requiredStateChanged)
	{
	}

	private void ModelPreChange(Model oldModel, Model newModel)
	{
		// Only the model this component belongs to triggers a release.
		if (oldModel == Model)
		{
			ReleaseNotifications();
		}
	}
	
	private void ModelPostChange(Model newModel)
	{
		if (newModel == Model)
		{
			InitNotifications();
		}
	}
}
