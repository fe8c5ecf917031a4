using UnityEngine;

/// <summary>
/// One recycled row of a list: the list places it, sets its ItemIndex and has the data provider
/// fill it. OnClearData runs when the row is about to show another item or is hidden. A tap on it
/// raises Released; the touch then goes on to the list, which selects the item. A selected row
/// shows the Highlight state.
/// </summary>
public class GuiListItemRenderer : GuiWidget, IGuiListItemRenderer
{
	public delegate void ReleasedHandler(IGuiListItemRenderer renderer);

	public event ReleasedHandler Released;

	private int m_ItemIndex = -1;
	private bool m_IsSelected;
	private bool m_IsPressed;

	public int ItemIndex
	{
		get { return m_ItemIndex; }
	}

	public bool IsSelected
	{
		get { return m_IsSelected; }
	}

	internal void SetItem(int index)
	{
		if (index != m_ItemIndex)
			OnClearData();
		m_ItemIndex = index;
	}

	internal void SetSelected(bool selected)
	{
		m_IsSelected = selected;
		UpdateState();
	}

	protected virtual void OnClearData()
	{
	}

	protected override string GetCurrentState()
	{
		string state = base.GetCurrentState();
		return state == STATE_IDLE && m_IsSelected ? STATE_HIGHLIGHT : state;
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				m_IsPressed = true;
				break;

			case GuiEvent.Type.TouchEnd:
				if (m_IsPressed)
				{
					m_IsPressed = false;
					Vector2 point = e.Point;
					if (CanHandleEvent(ref point) && Released != null)
						Released(this);
				}
				break;

			case GuiEvent.Type.TouchCanceled:
				m_IsPressed = false;
				break;
		}
	}
}
