using UnityEngine;

/// <summary>
/// The input of one touch (or the mouse as touch 0) in a frame, in screen pixels with y up:
/// where it is and how far it moved since the last frame.
/// </summary>
public class TouchEvent
{
	public Vector2 Position;
	public Vector2 DeltaPosition;

	public TouchEvent(Vector2 position, Vector2 deltaPosition)
	{
		Position = position;
		DeltaPosition = deltaPosition;
	}
}
