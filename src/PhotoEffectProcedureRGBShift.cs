/*
 * Offsets the red and blue channels separately through the PhotoEffectRGBShift material; green has
 * no offset.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureRGBShift : PhotoEffectProcedureBase
{
	/// <summary>
	/// The offsets are sent unscaled, each channel as (x, y, 0, 0): red shifts of 3 and -2 become
	/// _RShift (3, -2, 0, 0).
	/// </summary>
	[Range(-15, 15)]
	public float m_R_ShiftX;
	[Range(-15, 15)]
	public float m_R_ShiftY;
	[Range(-15, 15)]
	public float m_B_ShiftX;
	[Range(-15, 15)]
	public float m_B_ShiftY;

	private Material m_Material;
	
	private static string materialResourcePath
	{
		get { return "Materials/PhotoEditor/PhotoEffects/"; }
	}
	
	public override void ProcessEffect()
	{
		PreparePXShader();
		PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
	}
	
	private void Start()
	{
		// Get material
		if (null == m_Material)
		{
			Material material = Resources.Load(materialResourcePath + "PhotoEffectRGBShift", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		m_Material.SetVector("_RShift", new Vector4(m_R_ShiftX, m_R_ShiftY, 0, 0));
		m_Material.SetVector("_BShift", new Vector4(m_B_ShiftX, m_B_ShiftY, 0, 0));
	}
}
