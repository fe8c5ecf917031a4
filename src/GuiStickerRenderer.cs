using UnityEngine;

/// <summary>
/// This GUI control displays a 'sticker item renderer'.
/// In our case it draws a thumbnail, a shadow and a label.
/// </summary>
public sealed class GuiStickerRenderer : GuiListItemRenderer
{
	/// <summary>
	/// Structure that contains dragging related data.
	/// </summary>
	struct DragInfo
	{
		/// <summary>
		/// The flag which indicates whether an event dragging is in progress.
		/// </summary>
		public bool IsActive;
		/// <summary>
		/// The start point as registered by a "touch begin" event.
		/// </summary>
		public Vector2 StartPoint;
		/// <summary>
		/// The accumulated distance of drag so far.
		/// </summary>
		public float TotalDistance;
		/// <summary>
		/// The start of idle time (without drag).
		/// </summary>
		public float IdleTime;
	}

	/// <summary>
	/// Delegate that is called when the user begin dragging.
	/// </summary>
	public static System.Action<ItemSticker> Dragging;
	/// <summary>
	/// Delegate that is called when the user ends dragging.
	/// </summary>
	public static System.Action<ItemSticker> Dragged;

	ItemSticker m_Item;
	Color m_Color = Color.white;
	GuiImage m_Image;
	GuiImage m_Shadow;
	GuiText m_Label;
	GuiBehaviour m_Separator;
	DragInfo m_DragInfo;


	/// <summary>
	/// Sets custom item data.
	/// </summary>
	/// <param name="item">The item.</param>
	/// <param name="color">The item color.</param>
	public void SetData(ItemSticker item, Color color)
	{
		// Same item and color means nothing is rebuilt.
		if (m_Item == item && m_Color == color)
		{
			return;
		}
		m_Item = item;
		m_Color = color;
		this.OnData();
	}

	/// <summary>
	/// Resets the item data.
	/// </summary>
	protected override void OnClearData()
	{
		// Clearing to white with no item makes a later SetData with white and the same item count
		// as a change.
		this.SetData(null, Color.white);
	}

	/// <summary>
	/// Called when the control is initialized either directly or from its parent.
	/// </summary>
	protected override void OnInitialize()
	{
		base.OnInitialize();
		GuiBehaviour item = this.GetChild<GuiBehaviour>("/Item", true);
		m_Image = item.GetChild<GuiImage>("Image", true);
		m_Shadow = item.GetChild<GuiImage>("Shadow", false);
		m_Label = item.GetChild<GuiText>("Label", false);
		m_Separator = this.GetChild<GuiImage>("/Separator", false);
	}

	/// <summary>
	/// Handles the GUI event.
	/// </summary>
	protected override void OnHandleEvent()
	{
		switch (GuiEvent.Current.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				// Each touch starts with fresh drag data: not active and no distance travelled.
				m_DragInfo = new DragInfo()
				{
					StartPoint = GuiEvent.Current.Point,
					IdleTime = Time.time
				};
				break;
			case GuiEvent.Type.TouchMoved:
			case GuiEvent.Type.TouchStationary:
				if (this.AllowDrag())
				{
					m_DragInfo.IsActive = true;
					if (Dragging != null)
					{
						Dragging(m_Item);
					}
				}
				break;
			case GuiEvent.Type.TouchCanceled:
			case GuiEvent.Type.TouchEnd:
				if (m_DragInfo.IsActive)
				{
					m_DragInfo.IsActive = false;
					if (Dragged != null)
					{
						Dragged(m_Item);
					}
				}
				break;
		}
		// Used events are not passed to the base list handling, except TouchEnd, which always is,
		// so the list can end its own touch.
		if (!GuiEvent.Current.Used || GuiEvent.Current.EventType == GuiEvent.Type.TouchEnd)
		{
			base.OnHandleEvent();
		}
	}
	void OnData()
	{
		if (m_Item == null)
		{
			return;
		}
		if (m_Item.GuiTexture == null)
		{
			return;
		}
		if (m_Image.Material == null)
		{
			return;
		}

		// Initialize thumbnail material
		if (m_Item.GuiMaterial == null)
		{
			// The thumbnail material is cloned once per item and kept on the item. Every renderer
			// showing that item shares the same material and texture.
			m_Item.GuiMaterial = new Material(m_Image.Material);
			m_Item.GuiMaterial.name = string.Format("{0}_{1}", m_Image.Material.name, m_Item.GuiTexture.name);
			m_Item.GuiMaterial.SetTexture("_MainTex", m_Item.GuiTexture);
		}

		// Setup image
		m_Image.IsVisible = true;
		m_Image.Material = m_Item.GuiMaterial;
		m_Image.Mapping = m_Item.GuiMapping;
		m_Image.Color = m_Color;

		// Setup shadow
		if (m_Shadow != null)
		{
			m_Shadow.IsVisible = true;
			m_Shadow.Material = m_Item.GuiMaterial;
			m_Shadow.Mapping = m_Item.GuiMapping;
		}

		// Setup label
		if (m_Label != null)
		{
			// A NameId of 0 means no label.
			m_Label.IsVisible = m_Item.NameId != 0;
			m_Label.TextID = m_Item.NameId;
		}
		if (m_Separator != null)
		{
			m_Separator.IsVisible = m_Item.ShowSeparator;
		}
	}
	bool AllowDrag()
	{
		// Look at drag info in order to determine whether its dragging mode
		if (m_DragInfo.IsActive)
		{
			return true;
		}
		// Always force drag mode when the touch point resides at far east of the control
		if (GuiEvent.Current.Point.x >= this.GuiTransform.Position.xMax)
		{
			return true;
		}
		// Check when the touch point happens to be idle
		float idleTime = Time.time - m_DragInfo.IdleTime;
		Vector2 size = this.GuiTransform.Canvas.CanvasToScreenPoint(this.GuiTransform.Position.size);
		// Still means having moved less than 10% of the entry's width, or at least 10 units. A
		// finger that stays still this way for 1 second over the entry starts a drag.
		float minValue = Mathf.Max(size.x * 0.1f, 10.0f);
		if (m_DragInfo.TotalDistance < minValue && idleTime >= 1.0f)
		{
			if (this.GuiTransform.Position.Contains(GuiEvent.Current.Point))
			{
				return true;
			}
		}

		// Accumulate drag distance
		TouchEvent inputEvent = (TouchEvent)GuiEvent.Current.InputEvent;
		float distance = Vector2.Distance(Vector2.zero, inputEvent.DeltaPosition);
		m_DragInfo.TotalDistance += distance;
		// Any movement restarts the idle timer.
		if (distance > 0.0f)
		{
			m_DragInfo.IdleTime = Time.time;
		}
		return false;
	}
}
