/*
 * Contrast pass using the PhotoEffectContrast material.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureContrast : PhotoEffectProcedureBase
{
	private Material m_Material;

	[Range(-100,100)]
	public float m_ContrastIntensity;
	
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
			Material material = Resources.Load(materialResourcePath + "PhotoEffectContrast", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		// Maps the -100..100 slider to a factor from 0 to 2: 0 gives 1, 50 gives 1.5, -100 gives
		// 0.
		m_Material.SetFloat("_Contrast", (100 + m_ContrastIntensity) / 100);
	}
}
