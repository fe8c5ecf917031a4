using UnityEngine;

/// <summary>
/// The book's resize button: a square mesh at the book's top right corner, built to the book's
/// size. The book moves it and draws it with its own matrices.
/// </summary>
public class ResizeHelper : MonoBehaviour
{
	public void InitResizeHelper(Bounds inBookBounds)
	{
		// The button is a square sized at 8% of the book width, as the close button.
		float size = inBookBounds.size.x * 0.08f;

		float halfSize = size * 0.5f;

		Vector3[] vertices = new Vector3[4];

		vertices[0] = new Vector3(-halfSize, -halfSize);
		vertices[1] = new Vector3(halfSize, -halfSize);
		vertices[2] = new Vector3(halfSize, halfSize);
		vertices[3] = new Vector3(-halfSize, halfSize);

		// Wound for a -Z facing normal, matching the normals below.
		int[] triangles = new int[] { 0, 3, 1, 1, 3, 2 };
		BookHelper.RevertTriangles(triangles);

		Vector3[] normals = new Vector3[vertices.Length];
		for (int i = 0, l = normals.Length; i < l; i++)
		{
			normals[i] = new Vector3(0, 0, -1);
		}

		Vector4[] tangents = new Vector4[vertices.Length];
		for (int i = 0, l = tangents.Length; i < l; i++)
		{
			tangents[i] = new Vector4(1, 0, 0, -1);
		}

		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0, l = uv.Length; i < l; i++)
		{
			uv[i] = new Vector2((vertices[i].x + halfSize) / size, (vertices[i].y + halfSize) / size);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.tangents = tangents;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.name = "ResizeHelper";

		mesh.RecalculateBounds();
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
	}
}
