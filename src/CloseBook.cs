/*
 * Builds a small square quad centred on the object's origin, sized from the book bounds, and
 * assigns it to the MeshFilter on the same GameObject.
 */
using UnityEngine;

public class CloseBook:MonoBehaviour
{	
	public void InitCloseBook(Bounds inBookBounds)
	{
		// The side is 8 percent of the book width; for example, width 2 gives a side of 0.16 and
		// corners at plus or minus 0.08.
		float size = inBookBounds.size.x * 0.08f;

		float halfSize = size*0.5f;

		Vector3[] vertices = new Vector3[4];

		vertices[0] = new Vector3(-halfSize,-halfSize);
		vertices[1] = new Vector3(halfSize,-halfSize);
		vertices[2] = new Vector3(halfSize,halfSize);
		vertices[3] = new Vector3(-halfSize,halfSize);
		
		// Triangles 0-3-1 and 1-3-2 split the square along the diagonal from vertex 1 to vertex 3.
		int[] triangles = new int[] {0,3,1, 1,3,2 };
        BookHelper.RevertTriangles(triangles);

		Vector3[] normals = new Vector3[vertices.Length];
		for (int i = 0, l = normals.Length; i < l; i++)
		{
			// All normals point along -Z.
			normals[i] = new Vector3(0,0,-1);
		}
		
		Vector4[] tangents = new Vector4[vertices.Length];
		for (int i = 0, l = tangents.Length; i < l; i++)
		{
			tangents[i] = new Vector4(1,0,0,-1);
		}
		
		// UVs span exactly 0 to 1 across the square.
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0, l = uv.Length; i < l; i++)
		{
			Vector3 currVert = vertices[i];
			Vector2 currUV = uv[i];
			currUV.x = (currVert.x + halfSize)  / size;
			currUV.y = (currVert.y + halfSize) / size;
			uv[i] = currUV;
		}

		Mesh mesh = new Mesh();
		mesh.vertices  = vertices;
		mesh.triangles = triangles;
		mesh.tangents  = tangents;
		mesh.normals   = normals;
		mesh.uv        = uv;
		mesh.name      = "CloseBook";
		
        mesh.RecalculateBounds();
		var mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
	}
}
