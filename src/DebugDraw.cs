using UnityEngine;

public static class DebugDraw
{
	/// <summary>
	/// The eight corners of a unit box around the origin: the bottom four (y = -0.5), then the top
	/// four, each ring going -x-z, +x-z, +x+z, -x+z.
	/// </summary>
	public static readonly Vector3[] BOX_CORNER = new Vector3[]
	{
		new Vector3(-0.5f, -0.5f, -0.5f),
		new Vector3( 0.5f, -0.5f, -0.5f),
		new Vector3( 0.5f, -0.5f,  0.5f),
		new Vector3(-0.5f, -0.5f,  0.5f),
		new Vector3(-0.5f,  0.5f, -0.5f),
		new Vector3( 0.5f,  0.5f, -0.5f),
		new Vector3( 0.5f,  0.5f,  0.5f),
		new Vector3(-0.5f,  0.5f,  0.5f),
	};
}
