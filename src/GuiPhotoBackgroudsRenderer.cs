/*
 * Renders one ItemBackground as a list row. It binds a material holding the background's GUI
 * texture, shows the labels only for the E_CPhoto category, and enlarges the item group while the
 * item is pressed. The inventory's UpdateRenderer sets Data, and the setter calls OnData. Touch
 * events change the item's isPressed flag and call back into the owning inventory.
 */
using System;
using UnityEngine;

public class GuiPhotoBackgroudsRenderer : GuiListItemRenderer
{
	private ItemBackground m_Data     = null; 
	private GuiImage       m_Image    = null;
	private GuiText        m_LabelTop = null;
	private GuiText        m_LabelBottom = null;
	private GuiGroup  	   m_ItemGroup      = null;
	/// <summary>
	/// The layout rect captured at initialization. UpdateRect always starts from it, so repeated
	/// presses do not enlarge the group more than once.
	/// </summary>
	private Rect		   m_OriginalLocalRect;

	private GuiPhotoBackgroudsInventory m_Inventory = null;

	/// <summary>
	/// Shared by every renderer of this type, so each cloned material gets a distinct name suffix:
	/// _0, then _1, and so on.
	/// </summary>
	private static long backgroundPostfixCounter = 0;
	
	public ItemBackground Data
	{
		get { return m_Data; }
		set
		{
			m_Data = value;
			OnData();
		}
	}
	
	//---------------------------------------------------------------------
	protected override void OnClearData()
	{
		// Goes through the setter, but OnData does nothing for null, so the row keeps its last
		// material and label state.
		Data = null;
	}

	//---------------------------------------------------------------------
	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_Image     = GetChild<GuiImage>(false);
		m_ItemGroup = GetChild<GuiGroup>("Item", false);
		m_LabelTop    = GetChild<GuiText>("LabelTop", false);
		m_LabelBottom = GetChild<GuiText>("LabelBottom", false);
		// The inventory is taken from the parent. The TouchEnd handling relies on it being
		// present.
		m_Inventory = Parent.GetComponent<GuiPhotoBackgroudsInventory>();
		m_OriginalLocalRect = m_ItemGroup.GuiTransform.LocalPosition;
	
	}

	//---------------------------------------------------------------------
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	//---------------------------------------------------------------------
	private void UpdateRect()
	{
		if (m_Data.isPressed)
		{
			// Inflate enlarges the original rect by 10 and does not build on the current one, so
			// the size never grows past one step.
			Rect newRect = m_OriginalLocalRect.Inflate(10.0f);
			m_ItemGroup.GuiTransform.LocalPosition = newRect;
		}
		else
		{
			m_ItemGroup.GuiTransform.LocalPosition = m_OriginalLocalRect;
		}
	}
	
	//---------------------------------------------------------------------
	protected override void OnHandleEvent()
	{
		switch (GuiEvent.Current.EventType)
		{
			case GuiEvent.Type.TouchBegin:
			{
				// Only the first TouchBegin changes the layout, and repeated begins are ignored.
				if (!m_Data.isPressed)
				{
					m_Data.isPressed = true;
					UpdateRect();
				}
				
				break;
			}
			case GuiEvent.Type.TouchEnd:
			case GuiEvent.Type.TouchCanceled:
			{
				// Clears isPressed on all items first. Other rows only refresh their rect when
				// they are bound again.
				m_Inventory.TouchEndOnItem();
				m_Data.isPressed = false;
				UpdateRect();
				
				break;
			}
		}
		
		base.OnHandleEvent();
	}

	//---------------------------------------------------------------------
	private void OnData()
	{
		if (m_Data != null)
		{
			// With no material on the image, no texture is applied, but the image is still made
			// visible.
			if (null != m_Image.Material)
			{
				// The clone is created once per item and cached on the item, so binding the same
				// item again reuses it. The template is whatever material the image holds at that
				// moment, which may be an earlier item's clone.
				if (null == m_Data.m_Material)
				{
					m_Data.m_Material = new Material(m_Image.Material);
					m_Data.m_Material.name = m_Data.m_Material.name + "_" + backgroundPostfixCounter;
					++backgroundPostfixCounter;
					m_Data.m_Material.mainTexture = m_Data.background.textureGui;
			    }

				m_Image.Material = m_Data.m_Material;
			}
			
			m_Image.IsVisible = true;

			// The top and bottom labels are shown only for E_CPhoto backgrounds, and either label
			// may be missing.
			if(m_Data.background.category != BackgroundBase.E_Category.E_CPhoto)
			{
				if(null!=m_LabelTop)
					m_LabelTop.IsVisible = false;
				if(null!=m_LabelBottom)
					m_LabelBottom.IsVisible = false;
			}
			else
			{
				if(null!=m_LabelTop)
					m_LabelTop.IsVisible = true;
				if(null!=m_LabelBottom)
					m_LabelBottom.IsVisible = true;
			}
			UpdateRect();
		}
	}
}
