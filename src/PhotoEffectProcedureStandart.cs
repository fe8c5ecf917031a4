/*
 * Start makes a private instance of the standard effect material, and ProcessEffect hands it to
 * the photo editor's render manager as a render command. PreparePXShader sets nothing, so the
 * material is used as loaded.
 */
using UnityEngine;

public class PhotoEffectProcedureStandart : PhotoEffectProcedureBase
{
	private static string materialResourcePath
	{
		get { return "Materials/PhotoEditor/PhotoEffects/"; }
	}
	
	private Material m_Material = null;
	
	public override void ProcessEffect()
	{
		PreparePXShader();
		PhotoEditor.Instance.photoRenderManager.AddRenderCommand( m_Material );
	}
	
	void Start()
	{
		if( null == m_Material )
		{
			Material tmpLoad = Resources.Load( materialResourcePath + "PhotoEffectStandart", typeof(Material)) as Material;
			m_Material = Object.Instantiate( tmpLoad ) as Material;	
			Resources.UnloadAsset( tmpLoad );
		}
	}

	void PreparePXShader()
	{
	}
}
