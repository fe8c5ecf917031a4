/*
 * Holds the state and screen position of two presses for one frame. States compare exactly, but
 * positions compare only by squared length through Mathf.Approximately. Two points at the same
 * distance from the origin, such as (3,4) and (5,0), therefore count as equal.
 */
using UnityEngine;

public struct InputState
{
	public E_PressState Press0_State;
	public E_PressState Press1_State;
	public Vector2 Press0_Position;
	public Vector2 Press1_Position;

	public override bool Equals(object o)
	{
		return this == (InputState)o;
	}

	public override int GetHashCode()
	{
		// The hash truncates the squared lengths to integers, in line with equality using squared
		// lengths.
		return (int)Press0_State ^ (int)Press1_State ^ (int)Press0_Position.sqrMagnitude ^ (int)Press1_Position.sqrMagnitude;
	}

	public static bool operator == (InputState lhs, InputState rhs)
	{
		return lhs.Press0_State == rhs.Press0_State
			&& lhs.Press1_State == rhs.Press1_State
			&& Mathf.Approximately(lhs.Press0_Position.sqrMagnitude, rhs.Press0_Position.sqrMagnitude)
			&& Mathf.Approximately(lhs.Press1_Position.sqrMagnitude, rhs.Press1_Position.sqrMagnitude)
			;
	}

	public static bool operator != (InputState lhs, InputState rhs)
	{
		return !(lhs == rhs);
	}
}
