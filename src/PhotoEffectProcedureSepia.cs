/*
 * Start loads a private instance of the sepia material, and ProcessEffect queues it as a render
 * command with the photo editor's render manager, so Start must have run first. PreparePXShader
 * sets no parameters.
 */
using UnityEngine;

public class PhotoEffectProcedureSepia : PhotoEffectProcedureBase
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
			Material tmpLoad = Resources.Load( materialResourcePath + "PhotoEffectSepia", typeof(Material)) as Material;
			m_Material = Object.Instantiate( tmpLoad ) as Material;	
			Resources.UnloadAsset( tmpLoad );
		}
	}

	void PreparePXShader()
	{
	}
}
