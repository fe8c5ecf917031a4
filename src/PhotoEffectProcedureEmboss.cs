/*
 * Emboss pass that sends a whole-number offset of 1 to 10 on each axis to the PhotoEffectEmboss
 * material.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureEmboss : PhotoEffectProcedureBase
{
	private Material m_Material;
	
	[Range(1, 10)]
	public int m_EmbossShiftX = 1;
	
	[Range(1, 10)]
	public int m_EmbossShiftY = 1;
	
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
			Material material = Resources.Load(materialResourcePath + "PhotoEffectEmboss", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		// The offsets are turned into floats and packed as _EmbossShift (x, y, 0, 0); the defaults
		// give (1, 1, 0, 0).
		float wShift = (float)m_EmbossShiftX;
		float hShift = (float)m_EmbossShiftY;
		m_Material.SetVector("_EmbossShift", new Vector4(wShift, hShift, 0, 0));
	}
}
