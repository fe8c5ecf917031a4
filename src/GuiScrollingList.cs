using UnityEngine;

/// <summary>
/// A list that scrolls by dragging along it. ScrollPosition is measured in items (0 shows the first
/// item first). A touch becomes a drag once it has moved DRAG_THRESHOLD pixels along the list; the
/// list then takes the touch over from the row under it. While IsSuspended the list does not scroll.
/// </summary>
public class GuiScrollingList : GuiCoreList
{
	private const float DRAG_THRESHOLD = 10.0f;
	private const float SCROLL_SPEED = 10.0f;

	private float m_ScrollPosition;
	private float m_ScrollTarget = -1;
	private bool m_IsDragging;
	private bool m_IsSuspended;
	private float m_AccumulatedDrag;
	private Vector2 m_LastPoint;

	public float ScrollPosition
	{
		get { return m_ScrollPosition; }
		set
		{
			float position = Mathf.Clamp(value, 0, MaxScrollPosition);
			if (Mathf.Approximately(position, m_ScrollPosition))
				return;
			m_ScrollPosition = position;
			Refresh();
		}
	}

	public bool IsDragging
	{
		get { return m_IsDragging; }
	}

	public bool IsSuspended
	{
		get { return m_IsSuspended; }
		set
		{
			m_IsSuspended = value;
			if (value)
				StopScrolling();
		}
	}

	protected override float ScrollOffset
	{
		get { return m_ScrollPosition; }
	}

	/// <summary>
	/// Distance the current touch has moved along the list, in screen pixels.
	/// </summary>
	protected float DragDistance
	{
		get { return m_AccumulatedDrag; }
	}

	/// <summary>
	/// The position the list is moving to, or -1 when it is not moving.
	/// </summary>
	protected float ScrollTarget
	{
		get { return m_ScrollTarget; }
		set { m_ScrollTarget = value < 0 ? -1 : Mathf.Clamp(value, 0, MaxScrollPosition); }
	}

	private float MaxScrollPosition
	{
		get
		{
			float item = ItemLength;
			float visible = item > 0 ? ListLength / item : ItemsCount;
			return Mathf.Max(0, ItemsCount - visible);
		}
	}

	public void StopScrolling()
	{
		m_ScrollTarget = -1;
	}

	protected virtual void OnScrolling()
	{
	}

	protected virtual void OnScrolled()
	{
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		if (m_IsSuspended)
		{
			base.OnHandleEvent();
			return;
		}

		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				StopScrolling();
				m_IsDragging = false;
				m_AccumulatedDrag = 0;
				m_LastPoint = e.Point;
				base.OnHandleEvent();
				break;

			case GuiEvent.Type.TouchMoved:
				Vector2 delta = e.Point - m_LastPoint;
				m_LastPoint = e.Point;
				TouchEvent touch = e.InputEvent as TouchEvent;
				Vector2 screenDelta = touch != null ? touch.DeltaPosition : delta;
				m_AccumulatedDrag += Mathf.Abs(IsHorizontal ? screenDelta.x : screenDelta.y);
				if (!m_IsDragging && m_AccumulatedDrag > DRAG_THRESHOLD)
				{
					m_IsDragging = true;
					CancelPress();
					e.CurrentTarget = this;
					e.TakeOver();
				}
				if (m_IsDragging)
				{
					float item = ItemLength;
					if (item > 0)
						ScrollPosition -= (IsHorizontal ? delta.x : delta.y) / item;
					OnScrolling();
					e.Used = true;
				}
				break;

			case GuiEvent.Type.TouchEnd:
			case GuiEvent.Type.TouchCanceled:
				if (m_IsDragging)
				{
					m_IsDragging = false;
					CancelPress();
					OnScrolled();
					e.Used = true;
				}
				else
				{
					base.OnHandleEvent();
				}
				break;

			default:
				base.OnHandleEvent();
				break;
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_ScrollTarget < 0 || m_IsDragging)
			return;

		float distance = Mathf.Abs(m_ScrollTarget - m_ScrollPosition);
		float step = Mathf.Max(SCROLL_SPEED, distance * SCROLL_SPEED) * Time.deltaTime;
		bool arrived = distance <= step;
		float position = m_ScrollPosition + (m_ScrollTarget > m_ScrollPosition ? step : -step);
		if (arrived)
		{
			position = m_ScrollTarget;
			m_ScrollTarget = -1;
		}
		ScrollPosition = position;
		OnScrolling();
		if (arrived)
			OnScrolled();
	}
}
