using UnityEngine;

/// <summary>
/// One photo-studio background as an entry of the backgrounds list. m_Material is the list image's
/// material made for this entry by its renderer.
/// </summary>
public class ItemBackground
{
	public Material m_Material = null;

	public ItemBackground(BackgroundBase background)
	{
		this.background = background;
		isPressed = false;
	}

	public BackgroundBase background { get; private set; }

	/// <summary>
	/// True while a touch holds the entry, which enlarges its tile.
	/// </summary>
	public bool isPressed { get; set; }

	public void Destroy()
	{
		if (null != m_Material)
		{
			Object.Destroy(m_Material);
			m_Material = null;
		}
	}
}
