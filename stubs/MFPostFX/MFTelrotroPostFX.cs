// Stand-in for MFTelrotroPostFX, the studio's post-processing image effect on the world and box
// cameras (the renderer's shaders are not here): it keeps the background texture it is given and
// passes the camera's picture on unchanged.
using UnityEngine;

public class MFTelrotroPostFX : MonoBehaviour
{
	public Texture2D BackgroundTex { get; set; }

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination);
	}
}
