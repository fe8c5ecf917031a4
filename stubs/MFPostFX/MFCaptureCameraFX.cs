// Stand-in for MFCaptureCameraFX, the studio's image effect that captures a camera's picture into
// a render texture (the renderer is not here): while enabled, each picture the camera renders is
// copied into Target and passed on unchanged.
using UnityEngine;

public class MFCaptureCameraFX : MonoBehaviour
{
	public RenderTexture Target { get; set; }

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (Target != null)
		{
			Graphics.Blit(source, Target);
		}
		Graphics.Blit(source, destination);
	}
}
