/*
 * Describes a named Animator parameter of bool, int or float type with configured on and off
 * values. SetOn and SetOff write the matching value and then raise the owning Model's
 * AnimParamChanged event. IsOn and IsOff compare the Animator's current value with those values.
 * The requiredStateChanged flag is only passed through to that event.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimParam
{
	[Serializable]
	public class AnimParamInfo
	{
		public string		Name;
		public E_ParamType	Type;
	}

	public enum E_ParamType
	{
		Bool,
		Int,
		Float
	}

	public 	string		Name;
	public 	E_ParamType	Type;

	public	Model		Model;

	public	bool		BoolValueOn = true;
	public	bool		BoolValueOff = false;
	public	int			IntValueOn;
	public	int			IntValueOff;
	public	float		FloatValueOn;
	public	float		FloatValueOff;
	
	public AnimParam(string name, E_ParamType type, Model model)
	{
		Name  = name;
		Type  = type;
		Model = model;
	}
	
	public void SetOn(Animator animator, bool requiredStateChanged)
	{
		switch (Type)
		{
			case E_ParamType.Bool:
			{
				animator.SetBool(Name, BoolValueOn);
				break;
			}
			case E_ParamType.Int:
			{
				animator.SetInteger(Name, IntValueOn);
				break;
			}
			case E_ParamType.Float:
			{
				animator.SetFloat(Name, FloatValueOn);
				break;
			}
		}
		
		// Without a Model the value is still written, but no event fires.
		if (Model == null)
		{
			return;
		}
		
		if (Model.AnimParamChanged != null)
		{
			Model.AnimParamChanged(this, requiredStateChanged);
		}
	}
	
	public void SetOff(Animator animator, bool requiredStateChanged)
	{
		switch (Type)
		{
			case E_ParamType.Bool:
			{
				animator.SetBool(Name, BoolValueOff);
				break;
			}
			case E_ParamType.Int:
			{
				animator.SetInteger(Name, IntValueOff);
				break;
			}
			case E_ParamType.Float:
			{
				animator.SetFloat(Name, FloatValueOff);
				break;
			}
		}
		
		if (Model == null)
		{
			return;
		}
		
		if (Model.AnimParamChanged != null)
		{
			Model.AnimParamChanged(this, requiredStateChanged);
		}
	}
	
	/// <summary>
	/// IsOn and IsOff can both be false, e.g. an int parameter at 2 with on 1 and off 0, or both
	/// true if the on and off values are equal.
	/// </summary>
	public bool IsOn(Animator animator)
	{
		switch (Type)
		{
			case E_ParamType.Bool:
			{
				return animator.GetBool(Name) == BoolValueOn;
			}
			case E_ParamType.Int:
			{
				return animator.GetInteger(Name) == IntValueOn;
			}
			case E_ParamType.Float:
			{
				// Uses exact float equality, so the parameter matches only when it holds exactly
				// FloatValueOn.
				return animator.GetFloat(Name) == FloatValueOn;
			}
		}
		
		// Reached only for a Type outside the defined enum values.
		return false;
	}

	public bool IsOff(Animator animator)
	{
		switch (Type)
		{
			case E_ParamType.Bool:
			{
				return animator.GetBool(Name) == BoolValueOff;
			}
			case E_ParamType.Int:
			{
				return animator.GetInteger(Name) == IntValueOff;
			}
			case E_ParamType.Float:
			{
				return animator.GetFloat(Name) == FloatValueOff;
			}
		}
		
		return false;
	}
}
