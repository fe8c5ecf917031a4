using UnityEngine;

/// <summary>
/// A slider with a value from 0 to 1, set by touching or dragging along it: across a wide one (0 at
/// the left), up and down a tall one (0 at the top). A change made by touch raises ValueChanged; Value
/// and SetValue from code raise nothing.
/// </summary>
public class GuiSlider : GuiWidget
{
	public delegate void ValueChangedHandler(GuiWidget widget, float prevValue, float currValue);

	public ValueChangedHandler ValueChanged;

	[SerializeField]
	private float m_Value;

	public float Value
	{
		get { return m_Value; }
		set { m_Value = Mathf.Clamp01(value); }
	}

	public void SetValue(float value)
	{
		Value = value;
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
			case GuiEvent.Type.TouchMoved:
				Rect position = GuiTransform.Position;
				float value = position.height > position.width ? Mathf.Clamp01((e.Point.y - position.y) / position.height)
					: position.width > 0 ? Mathf.Clamp01((e.Point.x - position.x) / position.width) : m_Value;
				if (!Mathf.Approximately(value, m_Value))
				{
					float prev = m_Value;
					m_Value = value;
					if (ValueChanged != null)
						ValueChanged(this, prev, value);
				}
				e.Used = true;
				break;
		}
	}
}
