using UnityEngine;

/// <summary>
/// A textured quad: its material, the UV rectangle of the texture it shows (Mapping) and a tint.
/// </summary>
public class GuiImage : GuiDisplayObject
{
	[SerializeField]
	private Material m_Material;
	[SerializeField]
	private Rect m_Mapping = new Rect(0, 0, 1, 1);
	[SerializeField]
	private Color m_Color = Color.white;

	public Material Material
	{
		get { return m_Material; }
		set { m_Material = value; }
	}

	public Rect Mapping
	{
		get { return m_Mapping; }
		set { m_Mapping = value; }
	}

	public Color Color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}
}
