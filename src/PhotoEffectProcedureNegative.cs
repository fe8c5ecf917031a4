/*
 * Colour-inversion pass: queues the PhotoEffectNegative material with no parameters.
 */
using UnityEngine;

public class PhotoEffectProcedureNegative : PhotoEffectProcedureBase
{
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
			// The asset is copied once and then unloaded.
			Material material = Resources.Load(materialResourcePath + "PhotoEffectNegative", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	/// <summary>
	/// There is nothing to set, so ProcessEffect only queues the material.
	/// </summary>
	private void PreparePXShader()
	{
	}
}
