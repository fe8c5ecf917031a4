using System;
using UnityEngine;

/// <summary>
/// A scrolling list with the scrolling callbacks (Scrolling every step the list moves, Scrolled when
/// it stops) and scrolling to an item.
/// </summary>
public class GuiScroller : GuiScrollingList
{
	public Action Scrolling;
	public Action Scrolled;

	/// <summary>
	/// Moves the list smoothly until it is scrolled to this position (in items).
	/// </summary>
	public float ScrollTargetPosition
	{
		get { return ScrollTarget; }
		set { ScrollTarget = value; }
	}

	/// <summary>
	/// Distance the current touch has moved along the list, in screen pixels.
	/// </summary>
	public float AccumulatedDrag
	{
		get { return DragDistance; }
	}

	public void ScrollTo(int index)
	{
		ScrollTargetPosition = Mathf.Max(0, index);
	}

	/// <summary>
	/// The item at a scroll position.
	/// </summary>
	public int GetRendererAtPosition(float position)
	{
		return Mathf.Clamp(Mathf.RoundToInt(position), 0, Mathf.Max(0, ItemsCount - 1));
	}

	public void SetSelection(int index, bool instant)
	{
		SetSelection(index, instant, false);
	}

	/// <summary>
	/// Selects an item and scrolls it into view, at once or smoothly; with notify a change of the
	/// selection raises ItemChanged.
	/// </summary>
	public void SetSelection(int index, bool instant, bool notify)
	{
		int prev = Selection;
		Selection = index;
		if (index >= 0 && (index < FirstVisible || index > LastVisible))
		{
			if (instant)
				ScrollPosition = index;
			else
				ScrollTo(index);
		}
		if (notify && prev != index)
			RaiseItemChanged(prev, index);
	}

	protected override void OnScrolling()
	{
		if (Scrolling != null)
			Scrolling();
	}

	/// <summary>
	/// A list that stops first settles on the nearest whole item (a page of the shop), then tells its
	/// Scrolled listeners, who read the current item from its position (the photo strip reads
	/// FirstVisible).
	/// </summary>
	protected override void OnScrolled()
	{
		ScrollTo(GetRendererAtPosition(ScrollPosition));
		if (!Mathf.Approximately(ScrollTargetPosition, ScrollPosition))
			return;
		StopScrolling();
		if (Scrolled != null)
			Scrolled();
	}
}
