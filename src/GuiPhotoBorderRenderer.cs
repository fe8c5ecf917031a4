using UnityEngine;

/// <summary>
/// List cell for one frame; it keeps the first material it sees as a template for later clones.
/// </summary>
public class GuiPhotoBorderRenderer : GuiListItemRenderer
{
	private ItemPhotoBorder m_Data     = null;
	private	GuiImage       m_Image    = null;
	private GuiText        m_BorderLabel = null;

	private static long photoBorderPostfixCounter = 0;

	// save the default material
	// used when border image is empty  (see OnClearData())
	private Material  m_OrigItemMaterial = null;
	
	public ItemPhotoBorder Data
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
		// replace material with the default material
		// so there would not be empty texture
		if(null != m_OrigItemMaterial)
		{
			// Restores the template so a recycled cell never keeps another item's material.
			m_Image.Material = m_OrigItemMaterial;
		}
			
		Data = null;
	}

	//---------------------------------------------------------------------
	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_Image     = GetChild<GuiImage>(false);
		m_BorderLabel = GetChild<GuiText>("BorderLabel", false);
	}

	//---------------------------------------------------------------------
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	//---------------------------------------------------------------------
	private void OnData()
	{
		if (m_Data != null)
		{
			// check if image has material
			if(null==m_Image.Material)
			{
				// replace image material with the default material
				if(null!=m_OrigItemMaterial)
				{
					m_Image.Material = m_OrigItemMaterial;
				}
			}

			if (null != m_Image.Material)
			{
				if (null == m_Data.m_Material)
				{
					// The template is captured only once, before any per-item clone is assigned to
					// the image, so clones are never cloned.
					if(null==m_OrigItemMaterial) 
					{
						// save the original material
						// it will be used later to replace
						// non-existing image material
						m_OrigItemMaterial = m_Image.Material;
					}

					m_Data.m_Material = new Material(m_OrigItemMaterial);
					m_Data.m_Material.name = m_Data.m_Material.name + "_" + photoBorderPostfixCounter;
					++photoBorderPostfixCounter;
					
					// Each item gets its own material with its own texture, so cells that share a
					// template don't overwrite each other.
					m_Data.m_Material.mainTexture = m_Data.photoBorder.textureRender;
				}
				
				m_Image.Material = m_Data.m_Material;
			}
			m_Image.IsVisible = true;

			// update border name
			if(null!=m_BorderLabel)
			{
				m_BorderLabel.TextID = m_Data.photoBorder.labelId;
			}

		}
	}
}
