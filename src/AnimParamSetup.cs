using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimParamState
{
	public enum E_ParamCondition
	{
		Is,
		IsNot,
		IsGreater,
		IsLess
	}

	public 	AnimParam.AnimParamInfo	ParamInfo;
	public	E_ParamCondition		Condition;
	public 	bool					BoolValue;
	public 	int						IntValue;
	public 	float					FloatValue;

	public AnimParamState(bool boolValue, int intValue, float floatValue)
	{
		ParamInfo  = new AnimParam.AnimParamInfo();
		Condition  = E_ParamCondition.Is;
		BoolValue  = boolValue;
		IntValue   = intValue;
		FloatValue = floatValue;
	}
}

[System.Serializable]
public class AnimParamSetup : MonoBehaviour
{
	public 	bool					ShowPlayButton  = false;

	public 	AnimParam				AnimationParameter;
	public	List<AnimParam>			AdditionalParamsToSet;

	public	List<Part>				RequiredParts;
	public	List<MultiPart>			RequiredMultiParts;

	public	List<Part>				BannedParts;
	public 	List<MultiPart>			BannedMultiParts;

	public	bool 					SoundPlayLooped;

	public	AudioClip				SoundPlay;
	public	AudioClip				SoundStop;

	public 	List<Renderer>			Highlighters;
	
	public 	List<AnimParamState>	RequiredAnimParamState;
	
	public	Animator				Animator;

	private	BaseModel				BaseModel;

	/// <summary>
	/// A parameter name listed more than once forms an or-group: any one of its entries may pass,
	/// but every name must pass at least once.
	/// </summary>
	private Dictionary<string, bool> 	OrTable = new Dictionary<string, bool>(); //stores states of parameters in or'ed group
	private List<string>				IsOr = new List<string>(); //contains parameter names belonging to or'ed group

	private	bool					RequiredPartsPresent;
	private	bool					BannedPartsPresent;
	private	bool					AnimParamStateOK;
	private bool					ConditionSatisfied;

	private bool					StartCalled = false;

	public bool						isReadyToPlay { get { return ShowPlayButton && PlayPossible && model.celebrationOpen == false && (!model.hasBox || !model.Box.isShown); } }

	private bool					PlayPossible { get { return RequiredPartsPresent && !BannedPartsPresent && AnimParamStateOK; } }
	private static int				PlayRefCount = 0;
	
	private Model					model; 			//should be MonsterModel in terms of monsters, can be BaseModel in terms of houses
	private Player					player { get { return Player.Instance; } }

    private GUIStyle                btnStyle = null;

    private void Awake()
	{
		RequiredPartsPresent = false;
		BannedPartsPresent   = false;
		AnimParamStateOK     = false;
		ConditionSatisfied   = false;
		StartCalled			 = false;

		this.model = this.gameObject.GetFirstComponentUpward<Model>();
		Animator = model.RootObject.GetComponent<Animator>();

		// to work also in the house
		this.BaseModel = this.model.GetComponent<BaseModel>();

		// The controlled parameter always takes this GameObject's name, overwriting whatever was
		// set in the inspector.
		AnimationParameter.Name      = gameObject.name;
		AnimationParameter.Model     = model;

		// Registration happens in Awake so the model knows this setup before any Start runs.
		model.AnimParams.Add(this);
	}

	private void InitOrTable(List<AnimParamState> animParamStates)
	{
		OrTable.Clear();
		IsOr.Clear();

		for (int i = 0; i < animParamStates.Count; i++)
		{
			// Names seen a second time go into IsOr; names seen once are plain required checks
			// that fail the whole test at once.
			if (OrTable.ContainsKey(animParamStates[i].ParamInfo.Name))
			{
				IsOr.AddUnique(animParamStates[i].ParamInfo.Name);
			}
			else
			{
				OrTable.Add(animParamStates[i].ParamInfo.Name, false);
			}
		}
	}
	
	private void Start()
	{
		// for this method to be called the gameobject and this component
		// must be active when the game starts and app is not inactive.
		// If this does not happen, it is possible to call this method from
		// OnEnable.		
		StartCalled = true;
		
		model.WorkGroupChanged += OnWorkGroupChanged;
		model.PartTapped       += OnPartTapped;
		
		player.DragBegins += OnDragBegins;
	}

	private void OnEnable()
	{
		// for this method to be possibly called before Start is called.
		// because if the gameobject or this component are inactive at the beginning
		// of the game (when app is active), Start will never be called until they become active.
		if (StartCalled == false)
		{
			return;
		}
		
		model.WorkGroupChanged += OnWorkGroupChanged;
		model.PartTapped       += OnPartTapped;
		
		player.DragBegins += OnDragBegins;
	}

	private void OnDisable()
	{
		model.WorkGroupChanged -= OnWorkGroupChanged;
		model.PartTapped       -= OnPartTapped;
		
		player.DragBegins -= OnDragBegins;

		Coroutines.Stop(UpdatePartSelector);
	}
	
	private bool CheckAnimParamState(List<AnimParamState> animParamStates, Animator animator)
	{
		InitOrTable(animParamStates);

		for (int i=0; i<animParamStates.Count; ++i)
		{
			if (!CheckAnimParamState(animParamStates[i], animator))
			{
				if (!IsOr.Contains(animParamStates[i].ParamInfo.Name))
				{
					return false;
				}
			}
			else
			{
				// Only a pass is recorded, and the flag stays true for that name in this pass.
				OrTable[animParamStates[i].ParamInfo.Name] = true;
			}
		}
		
		// With no or-group every entry already passed, since any failure returned above.
		if (IsOr.Count == 0)
		{
			return true;
		}

		// all parameters in or group must be checked
		bool orgroupok = true;

		foreach(KeyValuePair<string, bool> kv in OrTable)
		{
			// A name with all entries failing keeps false here and fails the group, e.g. A=1 or
			// A=2 with A at 3.
			orgroupok &= kv.Value;
		}

		return orgroupok;
	}

	private bool CheckAnimParamState(AnimParamState animParamState, Animator animator)
	{
		switch (animParamState.ParamInfo.Type)
		{
			case AnimParam.E_ParamType.Bool:
			{
				return CheckAnimParamState_Bool(animParamState, animator);
			}
			case AnimParam.E_ParamType.Int:
			{
				return CheckAnimParamState_Int(animParamState, animator);
			}
			case AnimParam.E_ParamType.Float:
			{
				return CheckAnimParamState_Float(animParamState, animator);
			}
		}
		
		return false;
	}
	
	private bool CheckAnimParamState_Bool(AnimParamState animParamState, Animator animator)
	{
		bool valueInAnimator = animator.GetBool(animParamState.ParamInfo.Name);
		
		switch (animParamState.Condition)
		{
			case AnimParamState.E_ParamCondition.Is:
			{
				return (animParamState.BoolValue == valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsNot:
			{
				return (animParamState.BoolValue != valueInAnimator);
			}
		}
		
		// Greater and less have no meaning for bools and count as passing.
		return true;
	}
	
	private bool CheckAnimParamState_Int(AnimParamState animParamState, Animator animator)
	{
		int valueInAnimator = animator.GetInteger(animParamState.ParamInfo.Name);
		
		switch (animParamState.Condition)
		{
			case AnimParamState.E_ParamCondition.Is:
			{
				return (animParamState.IntValue == valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsNot:
			{
				return (animParamState.IntValue != valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsGreater:
			{
				// IsGreater means the Animator value is above IntValue: IntValue 2 passes for 3.
				return (animParamState.IntValue < valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsLess:
			{
				return (animParamState.IntValue > valueInAnimator);
			}
		}
		
		return true;
	}
	
	private bool CheckAnimParamState_Float(AnimParamState animParamState, Animator animator)
	{
		float valueInAnimator = animator.GetFloat(animParamState.ParamInfo.Name);
		
		switch (animParamState.Condition)
		{
			case AnimParamState.E_ParamCondition.Is:
			{
				return Mathf.Approximately(animParamState.FloatValue, valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsNot:
			{
				return !Mathf.Approximately(animParamState.FloatValue, valueInAnimator);
			}
			case AnimParamState.E_ParamCondition.IsGreater:
			{
				return (valueInAnimator > animParamState.FloatValue);
			}
			case AnimParamState.E_ParamCondition.IsLess:
			{
				return (valueInAnimator < animParamState.FloatValue);
			}
		}
		
		return true;
	}

	private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
	{
		RequiredPartsPresent = TelrotroUtils.CheckRequiredParts(RequiredParts, workGroup);
		// Multi-parts are checked only when the single parts already pass.
		if (RequiredPartsPresent)
		{
			RequiredPartsPresent &= TelrotroUtils.CheckRequiredMultiParts(RequiredMultiParts, workGroup, true);
		}
		
		BannedPartsPresent = TelrotroUtils.CheckBannedParts(BannedParts, workGroup);
		// Banned multi-parts are checked only when no single banned part was found.
		if (!BannedPartsPresent)
		{
			BannedPartsPresent |= TelrotroUtils.CheckBannedMultiParts(BannedMultiParts, workGroup);
		}
		
		// Check required animation
		AnimParamStateOK = CheckAnimParamState(RequiredAnimParamState, Animator);

		bool conditionSatisfied = PlayPossible;
		
		// if conditions are satisfied and
		// the animation is not set on play automatically
		// we set the animation parameter
		if (ConditionSatisfied != conditionSatisfied)
		{
			ConditionSatisfied = conditionSatisfied;
			
			if (ConditionSatisfied)
			{
				// With a play button the player starts the animation by tapping; without one it
				// starts as soon as the conditions hold.
				if (ShowPlayButton == false)
	        	{
					AnimationParameter.SetOn(Animator, false);

					AdditionalParamsToSet.ForEach (obj => obj.SetOn (Animator, false));
	        	}
        	}
        	else
        	{
				StopAnimation();
			}

			// for house beaver, because parameters are not changed on some action 
			// use this for firing animations beginning
			if (this.BaseModel != null)
			{
				this.BaseModel.AnimParamChanged(this.AnimationParameter, false);
			}

			// Clean and SetCurrentBag changes skip the delayed highlight.
			if (reason != E_ChangeWG_Reason.Clean && reason != E_ChangeWG_Reason.SetCurrentBag)
			{
				// always called begin of operation but not for start of operation
				Invoke("Highlight", 0.15f);
			}
		}
	}

	private bool IsAnimRunning(Animator animator)
	{
		for (int layerIndex = 0; layerIndex < animator.layerCount; ++layerIndex)
		{
			AnimationInfo[] nextClipsOnLayer = animator.GetNextAnimationClipState(layerIndex);
			
			// A pending transition into a non-looping clip counts as running.
			if (nextClipsOnLayer.Length > 0 && nextClipsOnLayer[0].clip.wrapMode != WrapMode.Loop)
			{
				return true;
			}

			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
			
			// A non-looping state counts as done at 95 percent, so the last 5 percent allows a new
			// tap.
			if (!stateInfo.loop && stateInfo.normalizedTime < 0.95f)
			{
				return true;				
			}
		}

		return false;
	}
	
	/// <summary>
	/// Longest remaining non-looping clip over all layers, in seconds; 0 when all layers loop or
	/// are near their end.
	/// </summary>
	private float GetNextAnimLenght(Animator animator)
	{
		float maxLenght = 0;

		for (int layerIndex = 0; layerIndex < animator.layerCount; ++layerIndex)
		{
			AnimationInfo[] nextClipsOnLayer = animator.GetNextAnimationClipState(layerIndex);
			
			if (nextClipsOnLayer.Length > 0 && nextClipsOnLayer[0].clip.wrapMode != WrapMode.Loop)
			{
				if (nextClipsOnLayer[0].clip.length > maxLenght)
				{
					maxLenght = nextClipsOnLayer[0].clip.length;
				}
			}
			else
			{
				AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
				
				// The full state length is used, not the time left, e.g. a 2 second clip half done
				// still gives 2.
				if (!stateInfo.loop && stateInfo.normalizedTime < 0.95f && stateInfo.length > maxLenght)
				{
					maxLenght = stateInfo.length;			 
				}
			}
		}

		return maxLenght;
	}
	
	// Method returns true if the part or one of its sub parts is present in Highlighters list.
	private bool CheckHighlighter(Part part)
	{
		if (Highlighters.Contains(part.renderer))
			return true;

		for (int i = 0; i < part.SubParts.Count; ++i)
		{
			if (Highlighters.Contains(part.SubParts[i].renderer))
				return true;
		}

		return false;
	}
	
	public void Highlight()
	{
		if (isReadyToPlay == false)
		{
			return;
		}
		
		// shine all materials even when only one of them is pickable
		for (int i=0; i<Highlighters.Count; i++)
		{
			for(int j=0; j<Highlighters[i].sharedMaterials.Length; ++j)
			{
				Game.Instance.ModelPartSelector.ShineOnMaterial(
                    Highlighters[i].sharedMaterials[j],
					null);
			}
		}
	}

	public void StopAnimation()
	{
		if (AnimationParameter.IsOn(Animator))
		{
			StartStopAnim(false);
		}
	}

	private void OnPartTapped(Part part, SubPart subPart, int materialIndex)
	{
		// CHOOSY MONSTERS - Out of the game mode, should not be able to used the swatch.
		// Could be more.
		if(Game.Instance.mode == Game.E_Mode.PaintShop) { return; }
		if(Game.Instance.mode == Game.E_Mode.StickerShop) { return; }
		
        // button is not enabled && play button isn't at end 
        if (!ShowPlayButton || !PlayPossible) return;
        // Taps during a non-looping animation are ignored so a start or stop cannot cut it short.
        if (IsAnimRunning(Animator)) return;

		if (CheckHighlighter(part))
		{
			bool animationIsOn  = AnimationParameter.IsOn(Animator);
			bool animationIsOff = AnimationParameter.IsOff(Animator);

			// The tap toggles only when the parameter holds exactly its on or off value; any other
			// value ignores the tap.
			if (animationIsOn == true || animationIsOff == true)
			{
				StartStopAnim(animationIsOff == true);

				if (model.AnimPlay != null)
				{
					model.AnimPlay(part, animationIsOn == true);
				}

				Coroutines.Start(UpdatePartSelector);
			}
		}
	}
	
	private void StartStopAnim(bool start)
	{		
		if (start)
		{
			AnimationParameter.SetOn(Animator, false);

			AdditionalParamsToSet.ForEach (obj => obj.SetOn (Animator, false));

			// PlayRefCount is static and shared by every setup, so the part selector is refreshed
			// only after the last running animation has stopped.
			PlayRefCount ++;
			
			Player.Instance.PlaySound(SoundPlay, SoundPlayLooped);			
		}
		else
		{
			AnimationParameter.SetOff(Animator, false);
			
			PlayRefCount --;

			if (SoundPlayLooped)
			{
				Player.Instance.StopSound();
			}
			
			Player.Instance.PlaySound(SoundStop, false);

			if (PlayRefCount == 0)
			{
				Coroutines.Start(UpdatePartSelector);
			}
		}
	}

	private IEnumerator UpdatePartSelector()
	{
		// $bug - Adding 1 frame of delay we are able to see correctly the final state
		// of the monster. Seems to me the `Animator` or their `PartPickableArea`
		// still aren't updated for this frame.
		yield return null;

		// The wait covers the animation just started, so the pick area is rescanned once its final
		// pose is in place.
		float newTime = GetNextAnimLenght(Animator);

		if (newTime > 0)
		{
			yield return new WaitForSeconds(newTime);
		}

		// we update pick area again to correct the part area
		Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
	}

	private void OnDragBegins(Group originalGroup, Group draggedGroup)
	{
		if (ShowPlayButton)
		{
			StopAnimation();
		}
	}

	private void Update()
	{
		// While parts are wrong, AnimParamStateOK keeps its last value until the next work group
		// change.
		if (!RequiredPartsPresent || BannedPartsPresent)
		{
			return;
		}

		// A paused game skips the per-frame check.
		if (Time.timeScale < float.Epsilon)
		{
			return;
		}
		
		bool newAnimParamStateOK = CheckAnimParamState(RequiredAnimParamState, Animator);

		if (AnimParamStateOK != newAnimParamStateOK)
		{
			AnimParamStateOK = newAnimParamStateOK;
		}
	}
	
	private Part GetMainPart()
	{
		if (RequiredParts.Count > 0)
		{
			return RequiredParts[0];
		}
		else if (RequiredMultiParts.Count > 0)
		{
			// Assumes the first multi-part has at least one part.
			return RequiredMultiParts[0].parts[0];
		}
		
		return null;			
	}
	
	// Returns part screen position, for button location calc
	// must update it every frame in case camera is moving!!
	private Vector3 GetScreenPosition()
	{
		Part mainPart = GetMainPart();
		return GameCamera.Instance.WorldCamera.WorldToScreenPoint (mainPart.transform.position);
	}
}
