/*
 * A flat quad placed in front of the effect camera and sized from its orthographic size to fill
 * the view, so drawing it with a material renders a full-screen pass into a target texture.
 * Initialize builds the mesh once. Render then swaps the material, binds the source as _MainTex,
 * points the camera at the target and renders. Initialize must run before Render, because Render
 * uses the stored camera.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

public class PhotoEffectWall : MonoBehaviour
{
	private Camera photoEffectCamera;

	public void Initialize(Camera effectCamera)
	{
		photoEffectCamera = effectCamera;
		
		// fit the bounds of the screen to the photoEffectCamera
		photoEffectCamera.aspect = Screen.width / ((float)Screen.height);
		
		float depth = 1.0f;
		// The position is the camera's world position plus one unit along world forward, assigned
		// as localPosition.
		transform.localPosition = photoEffectCamera.transform.position + Vector3.forward * depth;
		transform.localEulerAngles = Vector3.zero;
		// The half extents are orthographicSize high and orthographicSize × aspect wide: size 5 on
		// a 16:9 screen gives 8.89 by 5.
		Vector3 halfWallPlane = ScreenToPlane2D(new Vector2(1.0f, 1.0f), depth);
		float halfWidth = halfWallPlane.x;
		float halfHeight = halfWallPlane.y;
		float worldWidthWithBorder = halfWidth * 2;
		float worldHeightWithBorder = halfHeight * 2;
		
		// add model data
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-halfWidth, -halfHeight);
		vertices[1] = new Vector3(halfWidth, -halfHeight);
		vertices[2] = new Vector3(halfWidth, halfHeight);
		vertices[3] = new Vector3(-halfWidth, halfHeight);
		
		//  add model faces
		int[] triangles = new int[] { 0, 3, 1, 1, 3, 2 };
		BookHelper.RevertTriangles(triangles);
		
		// add normal
		Vector3[] normals = new Vector3[vertices.Length];
		for (int i = 0, cnt = normals.Length; i < cnt; ++i)
		{
			normals[i] = new Vector3(0.0f, 0.0f, -1.0f);
		}
		
		// add tangent
		Vector4[] tangents = new Vector4[vertices.Length];
		for (int i = 0, cnt = tangents.Length; i < cnt; ++i)
		{
			tangents[i] = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
		}
		
		// add UV
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0, cnt = uv.Length; i < cnt; ++i)
		{
			// this converts vertices[i] from the range [-halfWidth, halfWidth] to the range [0.0f, 1.0f]
			Vector3 vertices_i = vertices[i];
			Vector2 uv_i = uv[i];
			// Corner (-halfWidth, -halfHeight) maps to UV (0,0) and (halfWidth, halfHeight) maps
			// to (1,1).
			uv_i.x = (vertices_i.x + halfWidth) / worldWidthWithBorder;
			uv_i.y = (vertices_i.y + halfHeight) / worldHeightWithBorder;
			uv[i] = uv_i;
		}
		
		// create mesh and set data
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.tangents = tangents;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.name = "PhotoEffectWall";
		mesh.RecalculateBounds();
		
		// apply mesh
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = mesh;
	}

	public void Render(Material material, Texture sourceTexture, RenderTexture targetTexture)
	{
		// The queued material itself becomes the shared material, so the _MainTex set next is
		// written onto it; a null source keeps its previous _MainTex.
		renderer.sharedMaterial = material;
		if (null != sourceTexture)
		{
			renderer.sharedMaterial.SetTexture("_MainTex", sourceTexture);
		}

		photoEffectCamera.targetTexture = targetTexture;
		// The viewport matches the target size, and the aspect is reset to the screen ratio that
		// Initialize used to size the quad.
		photoEffectCamera.pixelRect = new Rect(0,0,targetTexture.width, targetTexture.height);
		photoEffectCamera.aspect = Screen.width / ((float)Screen.height);
		photoEffectCamera.Render();
	}
	
	/// <summary>
	/// This function converts the object from screen coordinates to camera coordinates.
	/// </summary>
	private Vector3 ScreenToPlane2D(Vector2 inPointOnScreen, float distanceFromCamera)
	{
		Vector3 worldBounds = new Vector3(photoEffectCamera.orthographicSize, photoEffectCamera.orthographicSize);
		worldBounds.x *= photoEffectCamera.aspect;
		
		return worldBounds;
	}
}
