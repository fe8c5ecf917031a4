/*
 * Receives animation events from the Animator on this object and turns them into Animator
 * parameter writes, material fades, pooled sound playback, hints, lightmap switches and renderer
 * toggles. Each handler reads its inputs from the event's string, int, float or object parameter.
 * Sounds play on a fixed pool of SoundSource objects kept under a separate root. A source counts
 * as in use exactly while its GameObject is active, so taking one activates it and every stop path
 * deactivates it. The pool stays empty until the first model post-change builds it, and PlaySound
 * finds no free source before then. Particles and lightmap sets are looked up by path under the
 * parent transform.
 */
using System.Collections;
using UnityEngine;

public class AnimEventListener : MonoBehaviour 
{
	/// <summary>
	/// Number of sources built per pool; once all of them are active, further PlaySound events are
	/// dropped.
	/// </summary>
	private const int AUDIO_SOURCES_POOL_LENGHT = 10;
	/// <summary>
	/// Prefixes joined with a name to form a path relative to m_Parent, e.g. "_Particles/" +
	/// "Smoke" gives "_Particles/Smoke".
	/// </summary>
	private static readonly string particleRoot = "_Particles/";
	private static readonly string lightMapsRoot = "_LightMaps/";
	
	private Animator	m_Animator;

	private Transform	m_Parent;
	
	private SoundSource	m_OneShotSoundSource;

	private FastList<SoundSource>	m_SoundSourcePool;

	private GameObject	m_SoundPoolRoot;

	void Awake()
	{
        global::Log.DisableGroup(LogGroup.AnimEvents);

		// Cached so FindParticle and FindLightMapSet can resolve paths from the parent rather than
		// from this object.
		m_Parent = transform.parent;

		m_Animator = GetComponent<Animator>();

		InitSoundPool();
	}

	/// <summary>
	/// Only creates an empty list and subscribes; the sources themselves are built in
	/// OnModelPostChange.
	/// </summary>
	private void InitSoundPool()
	{
		m_SoundSourcePool = new FastList<SoundSource>();

		Game.Instance.ModelPostChange += OnModelPostChange;
		Options.Instance.OptionsChanged += OnOptionsChanged;
	}

	/// <summary>
	/// Destroying the pool root also destroys every pooled source, since they are its children.
	/// </summary>
	void OnDestroy()
	{
		if (Game.Instance != null)
		{
			Game.Instance.ModelPostChange -= OnModelPostChange;
		}
		if (Options.Instance != null)
		{
			Options.Instance.OptionsChanged -= OnOptionsChanged;
		}
		if (m_SoundPoolRoot != null)
		{
			Destroy(m_SoundPoolRoot);
		}
	}

	private void OnOptionsChanged(Options options)
	{
		// New sources take the current volume when OnModelPostChange creates them, so only
		// existing ones need updating here.
		m_SoundSourcePool.ForEach(obj => obj.SetGlobalVolume(options.VolumeSound));
	}

	private void OnModelPostChange(Model model)
	{
			// Destroying the old root takes its child sources with it, so sounds from the previous
			// pool stop.
			if (m_SoundPoolRoot != null)
			{
				Destroy(m_SoundPoolRoot);
			}
			m_SoundSourcePool = new FastList<SoundSource>();

			GameObject go = new GameObject("AnimEventListenerSoundPool");
			go.transform.position = Vector3.zero;
			m_SoundPoolRoot = go;

			for(int i = 0; i < AUDIO_SOURCES_POOL_LENGHT; ++i)
			{
				GameObject soundGo = new GameObject(i.ToString());
				soundGo.transform.parent = go.transform;
				SoundSource source = soundGo.AddComponent<SoundSource>();			
				// Inactive means free: GetSoundSourceFromPool hands out only inactive sources.
				source.gameObject.SetActive(false);
				source.SetGlobalVolume(Options.Instance.VolumeSound);
				m_SoundSourcePool.Add(source);
			}

			// Each model change replaces the previous ten sources with ten new ones, and they follow
			// the sound volume option through OnOptionsChanged.
	}

	private void Pokus(AnimationEvent animEvent)
	{
	}

	private void SetBoolParam(AnimationEvent animEvent)
	{
		string paramName = animEvent.stringParameter;
		// Any positive int gives true; zero or negative gives false.
		bool boolValue = animEvent.intParameter > 0;
		
		m_Animator.SetBool(paramName, boolValue);
	}
	
	private void SetIntParam(AnimationEvent animEvent)
	{
		string paramName = animEvent.stringParameter;
		int intValue = animEvent.intParameter;

		m_Animator.SetInteger(paramName, intValue);
	}
	
	private void SetFloatParam(AnimationEvent animEvent)
	{
		string paramName = animEvent.stringParameter;
		float floatValue = animEvent.floatParameter;

		m_Animator.SetFloat(paramName, floatValue);
	}
	
	//string parameter holds "nodePath/materialName", integer parameter > 0 fades the material in, otherwise out
	//float parameter is the target transparency (capped at 1)
	private void FadeMaterial(AnimationEvent animEvent)
	{
		//0-path to node, 1-material name
		string[] pathName=animEvent.stringParameter.Split('/');
		// Exactly one slash is required, e.g. "Body/Skin" passes but "Root/Body/Skin" splits into
		// three parts and returns, so the node path itself cannot contain a slash.
		int pathNameLenght=pathName.Length;
		if(pathNameLenght!=2)return;
		
		string nodePath=pathName[0];
		string materialName=pathName[1];
		//find way to node
		GameObject go=GameObject.Find(nodePath);
		if(null==go)return;
		
		//search material
		Material[] mats=go.renderer.sharedMaterials;
		foreach(Material mat in mats)
		{
			// Prefix match on shared materials; the first match wins, so a material named
			// "SkinDark" also matches "Skin". Every renderer sharing that material sees the fade.
			if(mat.name.StartsWith(materialName))
			{				
				bool fadeIn=(animEvent.intParameter>0);
				// E.g. floatParameter 1.5 gives a target of 1; there is no lower bound, so
				// negative values pass through.
				float defaultTarget=Mathf.Min(animEvent.floatParameter,1);//target transparency
				
				Coroutines.Start(Fade(mat,defaultTarget,fadeIn));
				return;
			}
		}
	}
	
	/// <summary>
	/// Runs on the global Coroutines runner for one second and writes "_Transparency" each frame.
	/// </summary>
	private IEnumerator Fade(Material material, float defaultTransparency,bool fadeIn)
	{
		float durationOfFadeInSec=1;
		
		float fadeFrom=fadeIn?0:defaultTransparency;
		float fadeTo=!fadeIn?0:defaultTransparency;
		
		float time = 0;
		// E.g. fading in toward 0.8: after 0.5 s the property is 0.4. Fading out swaps the
		// endpoints.
		while (time < durationOfFadeInSec)
		{
			material.SetFloat("_Transparency",Mathf.Lerp(fadeFrom,fadeTo,time/durationOfFadeInSec));
			yield return null;                
			time += Time.deltaTime;
		}
	}


	private void PlaySound(AnimationEvent animEvent)
	{
		// A null reference and references that are not clips are both ignored.
		if (animEvent.objectReferenceParameter is AudioClip == false)
		{
			return;
		}

		AudioClip clip = animEvent.objectReferenceParameter as AudioClip;
		// A looped source gets no timed release; only StopSound events or StopAllSounds free it.
		bool loop = animEvent.intParameter > 0;

		// Keeps the same looped clip from stacking on two sources; one-shot clips may overlap
		// freely.
		if (loop && IsClipPlaying(clip))
		{
			return;
		}

		SoundSource soundSource = GetSoundSourceFromPool();
		if (soundSource == null)
		{
			return;
		}

		// The value PlaySound returns becomes the delay in seconds before the source is released.
		float time = soundSource.PlaySound(clip, loop);

		if (!loop)
		{
			Coroutines.Start(ReleaseSoundSource(soundSource, time));
		}
	}


	private System.Collections.IEnumerator ReleaseSoundSource(SoundSource source, float time)
	{
		yield return new WaitForSeconds(time);

		// If StopClip or StopAllSounds already freed this source, or the pool was rebuilt, leave it
		// alone, since it may have been handed out again meanwhile.
		if (source == null || !source.gameObject.activeInHierarchy)
		{
			yield break;
		}

		source.StopSound();
		source.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only active sources are checked; a null clip returns false.
	/// </summary>
	private bool IsClipPlaying(AudioClip clip)
	{
		for(int i = 0, count = m_SoundSourcePool.Count; i< count; ++i)
		{
			SoundSource source = m_SoundSourcePool[i];
			if (!source.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (clip != null && source.IsPlaying(clip))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Linear scan that activates and returns the first inactive source, so the caller owns it.
	/// Returns null when all sources are busy.
	/// </summary>
	private SoundSource GetSoundSourceFromPool()
	{
		for(int i = 0, count = m_SoundSourcePool.Count; i< count; ++i)
		{
			SoundSource source = m_SoundSourcePool[i];
			if (source.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			//ON THE FIRST AVAIBLE SOURCE FROM POOL
			source.gameObject.SetActive(true);
			return source;
		}

		return null;
	}

	/// <summary>
	/// A null object parameter stops everything; a reference that is not a clip is ignored.
	/// </summary>
	private void StopSound(AnimationEvent animEvent)
	{
		//no clip given means stop all sounds
		if (animEvent.objectReferenceParameter == null)
		{
			StopAllSounds();
			return;
		}

		if (animEvent.objectReferenceParameter is AudioClip == false)
		{
			return;
		}

		AudioClip clip = animEvent.objectReferenceParameter as AudioClip;

		StopClip(clip);
	}

	/// <summary>
	/// Stops only the first active source playing the clip; if one clip overlaps on two sources,
	/// the other keeps playing.
	/// </summary>
	private bool StopClip(AudioClip clip)
	{
		for(int i = 0, count = m_SoundSourcePool.Count; i< count; ++i)
		{
			SoundSource source = m_SoundSourcePool[i];
			if (!source.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (source.IsPlaying(clip))
			{
				source.StopSound();

				source.gameObject.SetActive(false);

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Public, so code outside animation events can silence and free every active pooled source.
	/// </summary>
	public void StopAllSounds()
	{
		for(int i = 0, count = m_SoundSourcePool.Count; i< count; ++i)
		{
			SoundSource source = m_SoundSourcePool[i];
			if (!source.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			source.StopSound();
			source.gameObject.SetActive(false);
		}
	}

	private void ShowHint(AnimationEvent animEvent)
	{
        int intParam = animEvent.intParameter;

        SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(intParam, false, StaticHint.E_HintPriority.Low);
	}
	
	private void SetLightMap(AnimationEvent animEvent)
	{
		string paramSetName = animEvent.stringParameter;
		LightMapSet set = FindLightMapSet(paramSetName);

		if (set == null)
		{
			return;
		}

		// The int is forwarded to the set as the map index without any range check.
		int paramMapIndex = animEvent.intParameter;
		set.SetAnimLightMap(paramMapIndex);
		
	}
		
	private void ResetLightMap(AnimationEvent animEvent)
	{
		string paramSetName = animEvent.stringParameter;	
		LightMapSet set = FindLightMapSet(paramSetName);
		
		if (set == null)
		{
			return;
		}
		
		set.ResetAnimationLightMap();
	}
	
	/// <summary>
	/// A missing transform and a missing component both give null, and callers then return
	/// silently.
	/// </summary>
	private LightMapSet FindLightMapSet(string name)
	{
		Transform tran = m_Parent.Find(lightMapsRoot+name);
		return tran!=null?tran.GetComponent<LightMapSet>():null;
	}

	private void Log(string text)
	{
	}

	/// <summary>
	/// Takes a plain string so an animation event can call it directly with its string parameter;
	/// Play(true) includes child systems.
	/// </summary>
	private void PlayParticle(string particleName)
	{
		ParticleSystem particleSys = FindParticle(particleName);
		if (particleSys == null)
		{
			return;
		}

		particleSys.Play(true);
	}

	private void StopParticle(string particleName)
	{
		ParticleSystem particleSys = FindParticle(particleName);
		if (particleSys == null)
		{
			return;
		}

		particleSys.Stop(true);
	}

	private ParticleSystem FindParticle(string particleName)
	{
		Transform particleTran = m_Parent.Find(particleRoot + particleName);
		return particleTran != null ? particleTran.particleSystem : null;
	}

	private void ShowRenderer(AnimationEvent animEvent)
	{
        // Searches under this object's own transform by name, unlike particles and lightmaps,
        // which use the parent. A nonzero int shows the renderer and zero hides it.
        Transform child = TransformExtension.FindChildByName(transform, animEvent.stringParameter);
        Renderer childRenderer = child != null ? child.renderer : null;
            
		if (childRenderer != null)
		{
			childRenderer.enabled = (animEvent.intParameter != 0);
		}
	}
}
