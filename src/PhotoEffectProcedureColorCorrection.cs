/*
 * Applies fixed per-channel colour offsets through the PhotoEffectColorCorrection material.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureColorCorrection : PhotoEffectProcedureBase
{
	private Material m_Material;

	/// <summary>
	/// Offsets are in 0–255 colour steps; PreparePXShader divides by 255, so 51 becomes 0.2 and
	/// -256 becomes slightly below -1.
	/// </summary>
	[Range(-256,256)]
	public int m_ColorCorrectionR_Offset;

	[Range(-256,256)]
	public int m_ColorCorrectionG_Offset;

	[Range(-256,256)]
	public int m_ColorCorrectionB_Offset;
	
	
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
			// ProcessEffect uses the copy created here.
			Material material = Resources.Load(materialResourcePath + "PhotoEffectColorCorrection", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		m_Material.SetVector("_ColorCorrection", new Vector4(m_ColorCorrectionR_Offset / 255.0f,m_ColorCorrectionG_Offset / 255.0f,m_ColorCorrectionB_Offset / 255.0f, 0.0f));
	}
}
