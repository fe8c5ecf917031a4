/*
 * Passes a chosen overlay texture and a strength to the PhotoEffectOverlayTexture material.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureOverlayTexture : PhotoEffectProcedureBase
{
	public Texture2D m_OverlayTexture;
	[Range(0, 100)]
	public float m_OverlayIntensity;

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
			Material material = Resources.Load(materialResourcePath + "PhotoEffectOverlayTexture", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		// The texture is passed on as is, even when null; intensity 0..100 is sent as 0..1, so 40
		// becomes 0.4.
		m_Material.SetTexture("_OverlayTex", m_OverlayTexture);
		m_Material.SetFloat("_OverlayIntensity", m_OverlayIntensity * 0.01f);
	}
}
