/*
 * Grayscale pass: normalizes three channel weights and passes them to the PhotoEffectBW material
 * as _Ratios.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureBW : PhotoEffectProcedureBase
{
	private Material m_Material;
	
	[Range(0,1)]
	public float m_WeightR = 0.333333f;
	[Range(0,1)]
	public float m_WeightG = 0.333333f;
	[Range(0,1)]
	public float m_WeightB = 0.333333f;
	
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
			// The loaded asset is copied and then unloaded, so this procedure's settings live only
			// on its copy.
			Material material = Resources.Load(materialResourcePath + "PhotoEffectBW", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void Update()
	{
		// The weights are rescaled every frame to sum to 1: 0.5, 0.25, 0.25 stays the same, while
		// 1, 1, 0 becomes 0.5, 0.5, 0.
		float sum = m_WeightR + m_WeightG + m_WeightB;
		m_WeightR = m_WeightR / sum;
		m_WeightG = m_WeightG / sum;
		m_WeightB = m_WeightB / sum;
	}
	
	private void PreparePXShader()
	{
		m_Material.SetVector("_Ratios", new Vector4(m_WeightR, m_WeightG, m_WeightB, 0));
	}
}
