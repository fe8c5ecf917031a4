/*
 * Holds the single active player object, which owns the shared BlackBoard, five input controllers
 * and the AudioSource. Each frame it runs the controllers in a fixed order, passing along whether
 * an earlier one already acted, and then keeps the volume of a playing sound in step with the
 * options. Sounds can be played one-shot, looped, or limited by named locks held by coroutines. A
 * fade-out coroutine sets a flag that stops the per-frame volume sync from undoing it, and setting
 * gold notifies FundsChanged subscribers.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent( typeof( AudioSource ) )]
public class Player : MonoBehaviour, IInputManagerDisabledConditionProvider
{
    public delegate void DragBeginsDelegate( Group originalGroup, Group draggedGroup );
    public DragBeginsDelegate DragBegins;

    public delegate void DragEndsDelegate( Group originalGroup, Group draggedGroup, bool successfullyPlaced );
    public DragEndsDelegate DragEnds;

    public delegate void DragSwapsDelegate( Group prevOriginalGroup, Group newDraggedGroup, Group newOriginalGroup );
    public DragSwapsDelegate DragSwaps;

    /// <summary>
    /// Always false, so registering this object with InputManager never disables input by itself.
    /// </summary>
    bool IInputManagerDisabledConditionProvider.InputDisabledCondition
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null before Awake and after
    /// destruction.
    /// </summary>
    public static Player Instance { get; private set; }
    public AudioSource Audio { get; private set; }
    public BlackBoard BlackBoard { get; private set; }

    public GuiInputController guiInputController { get; private set; }
    public ManualInputController manualInputController { get; private set; }
    public PartInputController partInputController { get; private set; }
    public CameraInputController cameraInputController { get; private set; }
    public PhotoStudioInputController photoStudioInputController { get; private set; }

    public delegate void FundsChangedDelegate( Funds funds );
    public FundsChangedDelegate FundsChanged;

    /// <summary>
    /// Names of unique sounds whose lock is still running; a name in here blocks PlayUniqueSound
    /// from replaying it.
    /// </summary>
    private HashSet<string> SoundLocks = new HashSet<string>();

    /// <summary>
    /// While true, UpdateLoopSoundVolume leaves the volume alone so the fade is not reset to the
    /// options value each frame.
    /// </summary>
    private bool m_IsFadingOut = false;

    private Funds m_Funds = new Funds();

    public struct Funds
    {
        public float Gold;
    }

    public float gold
    {
        set
        {
            // Funds is a struct, so subscribers receive a copy. The event fires on every
            // assignment, even if the value is unchanged.
            m_Funds.Gold = value;
            if (FundsChanged != null)
                FundsChanged(m_Funds);
        }

        get { return m_Funds.Gold; }
    }

    /// <summary>
    /// Reads BlackBoard, which exists only after Awake.
    /// </summary>
    public bool IsDragging { get { return BlackBoard.DragGroup.DraggedGroup != null; } }

    // MONOBEHAVIOUR:
    void Awake()
    {
        // Singleton assignment
        Player.Instance = this;
        
        // Init data
        BlackBoard = new BlackBoard(this);

        // Init objects
        Audio = GetComponent<AudioSource>();

        guiInputController = new GuiInputController();
        manualInputController = new ManualInputController();
        partInputController = new PartInputController();
        cameraInputController = new CameraInputController();
        photoStudioInputController = new PhotoStudioInputController();

        // The GUI controller is constructed but, unlike the other four, gets no Initialize or
        // Deinitialize call here.
        photoStudioInputController.Initialize();
        manualInputController.Initialize();
        partInputController.Initialize();
        cameraInputController.Initialize();
        InputManager.SetInputDisabledConditionProvider(this);

        // Desire is reset to the model's default camera only when a Game with a Model already
        // exists at Awake time.
        if(Game.Instance != null && Game.Instance.Model != null)
        {
            BlackBoard.Desire.Reset(Game.Instance.Model.CameraDefault);
        }
    }

    
    void Start()
    { 
        Audio.volume = Options.Instance.VolumeSound;        
    }

  
    void OnDestroy()
    {        
        manualInputController.Deinitialize();
        partInputController.Deinitialize();
        cameraInputController.Deinitialize();
        photoStudioInputController.Deinitialize();
        Player.Instance = null;   
    }

    void OnDisable()
    {
        // Running coroutines stop when disabled, so a fade in progress ends here.
        m_IsFadingOut = false;
    }

   
    void Update()
    {
            UpdateInput();
        
        // Update volume of continuous sound
        UpdateLoopSoundVolume();
    }

    // Returns true if action was triggered
    bool UpdateInput()
    {
        // Each controller gets the OR of the earlier results. If the manual controller acts, the
        // part and photo-studio controllers receive true. The GUI controller always gets false and
        // its result is ignored, and the camera controller runs unconditionally.
        bool didAction = false;

        // Update controllers
        guiInputController.Update(false);
        didAction |= manualInputController.Update(didAction);
        didAction |= partInputController.Update(didAction);
        didAction |= photoStudioInputController.Update(didAction);
        cameraInputController.Update();
    
        
        return didAction;
    }

    // Updates volume of continuous sound
    void UpdateLoopSoundVolume()
    { 
        // Skipped when nothing plays or during a fade.
        if(!Audio.isPlaying || m_IsFadingOut)
            return;        
        Audio.volume = Options.Instance.VolumeSound;
    }

    public float PlaySound(AudioClip clip, bool playLooped = false)
    {
        // Optionally play looped sound
        if (clip == null)
            return 0;
        
        Audio.volume = Options.Instance.VolumeSound;
        
        if (playLooped)
        {
            // A looped sound replaces the source's clip and loop flag, whereas PlayOneShot leaves
            // them untouched.
            Audio.loop = true;
            Audio.clip = clip;
            Audio.Play();
        }
        // default to single-shot playing
        else
        {
            Audio.PlayOneShot( clip );
        }
        
        // Return duration of sound
        return clip.length;
    }

    /// <summary>
    /// The lock name defaults to the clip name and the lock duration to the clip length.
    /// </summary>
    public float PlayUniqueSound(AudioClip clip)
    {
        if (!clip)
            return 0f;
        return this.PlayUniqueSound(clip, clip.length, clip.name);
    }

    public float PlayUniqueSound(AudioClip clip, float lockDuration)
    {
        if (!clip)
            return 0f;
        return this.PlayUniqueSound(clip, lockDuration, clip.name);
    }

    public float PlayUniqueSound(AudioClip clip, string lockName)
    {
        if (!clip)
            return 0f;
        return this.PlayUniqueSound(clip, clip.length, lockName);
    }

    public float PlayUniqueSound(AudioClip clip, float lockDuration, string lockName)
    {
        // If the lock name is held, nothing plays and 0 is returned, so callers can tell a skipped
        // play by the zero duration.
        if (clip != null && !this.SoundLocks.Contains(lockName))
        {
            this.Audio.volume = Options.Instance.VolumeSound;
            // Negative durations become 0, which plays the clip without taking a lock.
            lockDuration = Mathf.Max(0.0f, lockDuration);
            this.StartCoroutine(this._PlayUniqueSound(clip, lockDuration, lockName));
            return clip.length;
        }
        return 0.0f;
    }

    private System.Collections.IEnumerator _PlayUniqueSound(AudioClip clip, float lockDuration, string lockName)
    {
        this.Audio.PlayOneShot(clip);
        if (lockDuration > 0.0f)
        {
            // The lock lasts lockDuration seconds from playback start. For a 1.5 s clip with the
            // default duration, repeat calls in that window are ignored.
            this.SoundLocks.Add(lockName);
            yield return new WaitForSeconds(lockDuration);
            this.SoundLocks.Remove(lockName);
        }
    }

    public void StopSound()
    {
        Audio.Stop();
    }
    
    public void FadeOutSound(float fadeOutTime)
    {
        StartCoroutine(_FadeOutSound(fadeOutTime));
    }
            
    System.Collections.IEnumerator _FadeOutSound(float fadeOutTime)
    {         
        // Wait one frame so that we allow all other defered calls to this fade methode to be applied
        yield return new WaitForEndOfFrame();
        
        m_IsFadingOut = true;
        // VOLUME FADEOUT
        float step = 1/fadeOutTime;
        while (Audio.volume > 0)
        {
            Audio.volume = Mathf.Max(0, Audio.volume - step*Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        // The volume stays at 0 after this until PlaySound, PlayUniqueSound or the loop sync sets
        // it again.
        Audio.Stop(); 
        m_IsFadingOut = false;
    }
    
}
