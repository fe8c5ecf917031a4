using UnityEngine;

/// <summary>
/// The drawing surface of a GUI tree, on its top node (a frontend adds one to itself). Canvas
/// points are GUI coordinates (y down) in canvas units; screen points are input coordinates in
/// pixels (y up, as Input.mousePosition and Camera.WorldToScreenPoint give them). A Size of zero
/// means the canvas is as large as the screen.
/// </summary>
public class GuiCanvas : MonoBehaviour
{
	public delegate void LayoutChangedHandler(ref Rect previous, ref Rect current);

	/// <summary>
	/// Raised when the canvas size changes (the screen was resized).
	/// </summary>
	public event LayoutChangedHandler LayoutChanged;

	[SerializeField]
	private Vector2 m_Size = Vector2.zero;

	private Vector2 m_LastSize;

	public Vector2 Size
	{
		get { return m_Size.x > 0 && m_Size.y > 0 ? m_Size : ScreenSize; }
	}

	public Vector2 ScreenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	/// <summary>
	/// Screen pixels per canvas unit.
	/// </summary>
	internal Vector2 Scale
	{
		get
		{
			Vector2 size = Size;
			Vector2 screen = ScreenSize;
			return new Vector2(size.x > 0 ? screen.x / size.x : 1, size.y > 0 ? screen.y / size.y : 1);
		}
	}

	public Vector2 ScreenToCanvasPoint(Vector2 screenPoint)
	{
		Vector2 scale = Scale;
		return new Vector2(screenPoint.x / scale.x, (Screen.height - screenPoint.y) / scale.y);
	}

	public Vector2 CanvasToScreenPoint(Vector2 canvasPoint)
	{
		Vector2 scale = Scale;
		return new Vector2(canvasPoint.x * scale.x, Screen.height - canvasPoint.y * scale.y);
	}

	public Vector2 WorldToCanvasPoint(Vector3 worldPoint)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return Vector2.zero;
		return ScreenToCanvasPoint(camera.WorldToScreenPoint(worldPoint));
	}

	private void Update()
	{
		Vector2 size = Size;
		if (m_LastSize != size)
		{
			Rect previous = new Rect(0, 0, m_LastSize.x, m_LastSize.y);
			Rect current = new Rect(0, 0, size.x, size.y);
			m_LastSize = size;
			if (LayoutChanged != null)
				LayoutChanged(ref previous, ref current);
		}
	}
}
