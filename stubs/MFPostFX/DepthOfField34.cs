// Stand-in for DepthOfField34, the depth-of-field image effect of Unity's standard assets (the
// renderer's shaders are not here): it keeps its focal point and passes the picture on unchanged.
using UnityEngine;

public class DepthOfField34 : MonoBehaviour
{
	public float focalPoint = 1.0f;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination);
	}
}
