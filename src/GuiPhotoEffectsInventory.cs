using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provider for the photo-effect scroller; the list is shared with the effect manager, not copied.
/// Each row shows the effect's icon render (a material made once per effect from the row image's
/// material) and its label.
/// </summary>
public class GuiPhotoEffectsInventory : MonoBehaviour,
										IGuiListDataProvider
{
	private List<ItemPhotoEffect> m_Items;
	private GuiScroller m_Scroller;

	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		ItemPhotoEffect item = m_Items[index];

		GuiImage image = renderer.GetChild<GuiImage>(false);
		if (null != image && null != image.Material)
		{
			if (null == item.m_Material)
			{
				item.m_Material = new Material(image.Material);
				item.m_Material.name = image.Material.name + "_" + item.photoEffect.name;
				item.m_Material.mainTexture = item.photoEffect.textureRender;
			}
			image.Material = item.m_Material;
		}

		GuiText label = renderer.GetChild<GuiText>("EffectLabel", false);
		if (null != label)
		{
			label.TextID = item.photoEffect.labelId;
		}
	}

	int IGuiListDataProvider.ItemsCount
	{
		get { return m_Items.Count; }
	}

	public void OnInitialize()
	{
		if (null == m_Scroller) m_Scroller = GetComponent<GuiScroller>();

		// use the photo effect list of the effect manager
		m_Items = PhotoEditor.Instance.photoEffectManager.photoEffects;

		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnPhotoEffectChanged;
		m_Scroller.Selection = -1;
	}

	private void OnPhotoEffectChanged(GuiWidget widget, int prevValue, int currValue)
	{
		if ((0 <= currValue) && (m_Items.Count > currValue))
		{
			PhotoEditor.Instance.SelectPhotoEffect(currValue);
		}
	}

	public void Show(bool show)
	{
		if (m_Scroller.IsVisible != show)
		{
			m_Scroller.IsVisible = show;
			// Cleared so the next choice always counts as a change.
			m_Scroller.Selection = -1;
		}
	}

	/// <summary>
	/// Selects the row of the effect with this id; an unknown id leaves the selection as it is.
	/// </summary>
	public void SelectScrollerItemByEffectId(int effectId)
	{
		for (int i = 0, count = m_Items.Count; i < count; i++)
		{
			if (m_Items[i].photoEffect.id == effectId)
			{
				m_Scroller.SetSelection(i, false);
				break;
			}
		}
	}
}
