using UnityEngine;

/// <summary>
/// 2D layout of a GUI node in canvas space: GUI coordinates, x to the right and y down from the
/// top-left corner. LocalPosition is relative to the parent's Position; LocalScale scales the size
/// around the rectangle's centre. ScreenPosition is the same rectangle in screen pixels, still with y
/// down (an input position, y up, is flipped before it is tested against it).
/// </summary>
public class GuiTransform : MonoBehaviour
{
	[SerializeField]
	private Rect m_LocalPosition;
	[SerializeField]
	private Vector2 m_LocalScale = Vector2.one;
	[SerializeField]
	private float m_LocalRotation;

	public GuiTransform Parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				GuiTransform parent = t.GetComponent<GuiTransform>();
				if (parent != null)
					return parent;
			}
			return null;
		}
		set
		{
			transform.SetParent(value != null ? value.transform : null, false);
			// A node moved into an initialized tree is initialized with it.
			GuiBehaviour node = GetComponent<GuiBehaviour>();
			GuiBehaviour parent = value != null ? value.GetComponentInParent<GuiBehaviour>() : null;
			if (node != null && parent != null && parent.IsInitialized)
				node.InitializeTree();
		}
	}

	public GuiCanvas Canvas
	{
		get { return GetComponentInParent<GuiCanvas>(); }
	}

	public Rect LocalPosition
	{
		get { return m_LocalPosition; }
		set { m_LocalPosition = value; }
	}

	public Vector2 LocalScale
	{
		get { return m_LocalScale; }
		set { m_LocalScale = value; }
	}

	/// <summary>
	/// Rotation in degrees (kept only; hit tests use the unrotated rectangle).
	/// </summary>
	public float LocalRotation
	{
		get { return m_LocalRotation; }
		set { m_LocalRotation = value; }
	}

	/// <summary>
	/// The rectangle in canvas space.
	/// </summary>
	public Rect Position
	{
		get
		{
			GuiTransform parent = Parent;
			Vector2 origin = parent != null ? new Vector2(parent.Position.x, parent.Position.y) : Vector2.zero;
			Vector2 size = new Vector2(m_LocalPosition.width * m_LocalScale.x, m_LocalPosition.height * m_LocalScale.y);
			Vector2 center = origin + m_LocalPosition.center;
			return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
		}
	}

	/// <summary>
	/// The rectangle in screen pixels, y down.
	/// </summary>
	public Rect ScreenPosition
	{
		get
		{
			Rect position = Position;
			Vector2 scale = CanvasScale;
			return new Rect(position.x * scale.x, position.y * scale.y, position.width * scale.x, position.height * scale.y);
		}
	}

	/// <summary>
	/// Screen pixels per canvas unit.
	/// </summary>
	private Vector2 CanvasScale
	{
		get
		{
			GuiCanvas canvas = Canvas;
			return canvas != null ? canvas.Scale : Vector2.one;
		}
	}

	public void MoveTopLeftBy(float dx, float dy)
	{
		m_LocalPosition.x += dx;
		m_LocalPosition.y += dy;
	}

	/// <summary>
	/// Moves the node so that its centre lands on the canvas point (x, y).
	/// </summary>
	public void MoveCenterTo(float x, float y)
	{
		Vector2 delta = new Vector2(x, y) - Position.center;
		MoveTopLeftBy(delta.x, delta.y);
	}

	/// <summary>
	/// A canvas rectangle expressed relative to this node's parent, ready for LocalPosition.
	/// </summary>
	public Rect CanvasToLocalPosition(Rect canvasRect)
	{
		GuiTransform parent = Parent;
		Vector2 origin = parent != null ? new Vector2(parent.Position.x, parent.Position.y) : Vector2.zero;
		return new Rect(canvasRect.x - origin.x, canvasRect.y - origin.y, canvasRect.width, canvasRect.height);
	}
}
