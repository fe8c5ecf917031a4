/*
 * Applies a user-editable 3x3 kernel, one Vector3 per row, through the PhotoEffectCustomFilter
 * material.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureCustomFilter : PhotoEffectProcedureBase
{
	private Material m_Material;

	/// <summary>
	/// Default kernel: 5 in the centre and -1 for each of the eight neighbours, so the weights sum
	/// to -3.
	/// </summary>
	public Vector3 m_Line0 = new Vector3(-1,-1,-1);
	public Vector3 m_Line1 = new Vector3(-1, 5,-1);
	public Vector3 m_Line2 = new Vector3(-1,-1,-1);

	[Range(0,100)]
	public float m_Intensity = 100;
	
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
			Material material = Resources.Load(materialResourcePath + "PhotoEffectCustomFilter", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		// Each row is sent with w set to 1; an intensity of 100 is sent as 1.0.
		m_Material.SetVector("_Vector0", new Vector4(m_Line0.x, m_Line0.y, m_Line0.z, 1));
		m_Material.SetVector("_Vector1", new Vector4(m_Line1.x, m_Line1.y, m_Line1.z, 1));
		m_Material.SetVector("_Vector2", new Vector4(m_Line2.x, m_Line2.y, m_Line2.z, 1));
		m_Material.SetFloat("_Intensity", m_Intensity * 0.01f);
	}
}
