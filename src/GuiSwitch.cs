using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A switch that steps through a list of items: a tap on its right half selects the next item, on
/// its left half the previous one (wrapping round), and raises SelectionChanged. The selected item's
/// text is shown by the "Label" child. Setting Selection from code raises nothing.
/// </summary>
public class GuiSwitch : GuiWidget
{
	public delegate void SelectionChangedHandler(GuiWidget widget, int prevValue, int currValue);

	private const string LABEL = "Label";

	public SelectionChangedHandler SelectionChanged;

	private List<string> m_Items = new List<string>();
	private int m_Selection = -1;

	public int Selection
	{
		get { return m_Selection; }
		set
		{
			m_Selection = value >= 0 && value < m_Items.Count ? value : -1;
			GuiText label = GetChild<GuiText>(LABEL);
			if (label != null)
				label.Text = m_Selection >= 0 ? m_Items[m_Selection] : string.Empty;
		}
	}

	/// <summary>
	/// Fills the switch with the game's languages in the order of TextDatabaseUtility's indices, at
	/// most max of them.
	/// </summary>
	public void FillWithGameLanguages(int max)
	{
		m_Items.Clear();
		int count = System.Enum.GetValues(typeof(GameLanguage)).Length;
		for (int i = 0; i < count && m_Items.Count < max; i++)
			m_Items.Add(TextDatabaseUtility.GetLanguageAtIndex(i).ToString());
		Selection = m_Selection;
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		if (e.EventType == GuiEvent.Type.TouchEnd && m_Items.Count > 0)
		{
			Vector2 point = e.Point;
			if (CanHandleEvent(ref point))
			{
				int step = point.x >= GuiTransform.Position.center.x ? 1 : -1;
				int prev = m_Selection;
				Selection = ((m_Selection < 0 ? 0 : m_Selection) + step + m_Items.Count) % m_Items.Count;
				if (SelectionChanged != null && prev != m_Selection)
					SelectionChanged(this, prev, m_Selection);
			}
		}
		e.Used = true;
	}
}
