using UnityEngine;

/// <summary>
/// One sheet of the book: a tessellated page mesh of half the book's width, centred on the page's
/// own position. The first four vertices are its corners (bottom left, bottom right, top right,
/// top left); the grid's other points follow. The book cuts a page along a fold line (the
/// bisector, given in the world and kept in the page's space), and the subclasses fold the mesh
/// over it and hand the shaders the cut line and the shadow state.
/// </summary>
public class PageBase : MonoBehaviour
{
	public enum E_PageCut
	{
		E_PC_Left,
		E_PC_Right
	}

	protected bool m_Reset = true;

	protected Vector3[] m_Vertices;
	protected Vector3[] m_VerticesOrig;
	protected Vector3[] m_Normals;
	protected Mesh m_Mesh;

	protected Vector3 m_BisectorTop = Vector3.zero;
	protected Vector3 m_BisectorBottom = Vector3.zero;
	protected E_PageCut m_EPageCut = E_PageCut.E_PC_Right;

	protected float m_PageWidth;
	protected float m_PageHeight;
	protected float m_PageWidthHalf;
	protected float m_PageTessellationFactor;
	protected float m_ShadowIntensity;
	protected float m_ShadowIntensityCenter;
	protected float m_NormalFactor;
	protected float m_ShadowGradientLenghtFactor;

	// Read by the book, which hands them to the page's material.
	public Vector2 m_CutLineBase = Vector2.zero;
	public Vector2 m_CutLineDir = Vector2.zero;
	public Vector2 m_CutLineBaseCenter = Vector2.zero;
	public Vector2 m_CutLineDirCenter = Vector2.zero;
	public Vector4 m_ShadowParams = Vector4.zero;

	private Vector3[] m_NormalsOrig;

	/// <summary>
	/// Builds the page mesh for the book's bounds. The tessellation factor is the number of cells
	/// along each side (at least one).
	/// </summary>
	public void InitPage(Bounds inBookBounds, float inTessellation, float inShadow, float inShadowCenter, float inGradientLength)
	{
		m_PageWidth = inBookBounds.size.x * 0.5f;
		m_PageHeight = inBookBounds.size.y;
		m_PageWidthHalf = m_PageWidth * 0.5f;
		m_PageTessellationFactor = inTessellation;
		m_ShadowIntensity = inShadow;
		m_ShadowIntensityCenter = inShadowCenter;
		m_ShadowGradientLenghtFactor = inGradientLength;
		m_NormalFactor = 0.0f;

		int cells = Mathf.Max(1, Mathf.RoundToInt(inTessellation));
		int side = cells + 1;
		float halfHeight = m_PageHeight * 0.5f;

		// Grid index of each vertex; the corners take the first four slots.
		int[] indexOfGrid = new int[side * side];
		m_Vertices = new Vector3[side * side];

		int next = 4;
		for (int y = 0; y < side; ++y)
		{
			for (int x = 0; x < side; ++x)
			{
				int grid = y * side + x;
				int index;

				if (x == 0 && y == 0)
					index = 0;
				else if (x == cells && y == 0)
					index = 1;
				else if (x == cells && y == cells)
					index = 2;
				else if (x == 0 && y == cells)
					index = 3;
				else
					index = next++;

				indexOfGrid[grid] = index;
				m_Vertices[index] = new Vector3(-m_PageWidthHalf + m_PageWidth * x / cells, -halfHeight + m_PageHeight * y / cells, 0.0f);
			}
		}

		// Two triangles a cell, wound for a -Z facing normal.
		int[] triangles = new int[cells * cells * 6];
		int t = 0;
		for (int y = 0; y < cells; ++y)
		{
			for (int x = 0; x < cells; ++x)
			{
				int bl = indexOfGrid[y * side + x];
				int br = indexOfGrid[y * side + x + 1];
				int tl = indexOfGrid[(y + 1) * side + x];
				int tr = indexOfGrid[(y + 1) * side + x + 1];

				triangles[t++] = bl; triangles[t++] = tl; triangles[t++] = br;
				triangles[t++] = br; triangles[t++] = tl; triangles[t++] = tr;
			}
		}
		BookHelper.RevertTriangles(triangles);

		m_VerticesOrig = new Vector3[m_Vertices.Length];
		m_Vertices.CopyTo(m_VerticesOrig, 0);

		m_Normals = new Vector3[m_Vertices.Length];
		m_NormalsOrig = new Vector3[m_Vertices.Length];
		Vector4[] tangents = new Vector4[m_Vertices.Length];
		for (int i = 0, l = m_Vertices.Length; i < l; i++)
		{
			m_Normals[i] = new Vector3(0, 0, -1);
			m_NormalsOrig[i] = m_Normals[i];
			tangents[i] = new Vector4(1, 0, 0, -1);
		}

		m_Mesh = new Mesh();
		m_Mesh.vertices = m_Vertices;
		m_Mesh.triangles = triangles;
		m_Mesh.tangents = tangents;
		m_Mesh.normals = m_Normals;
		m_Mesh.name = name;
		UpdatePageUVCoodrinates(m_Vertices);
		m_Mesh.RecalculateBounds();

		MeshFilter mf = GetComponent<MeshFilter>();
		mf.mesh = m_Mesh;

		Reset();
	}

	/// <summary>
	/// Sets the fold: the line through the two world points, the side of it that is folded, and
	/// the shadows. The page is processed again by its next update.
	/// </summary>
	public void CutPage(E_PageCut inEPageCut, Vector3 inWorldT0, Vector3 inWorldT1, float inNormalFactor, float inShadow, float inShadowCenter)
	{
		Vector3 t0 = transform.InverseTransformPoint(inWorldT0);
		Vector3 t1 = transform.InverseTransformPoint(inWorldT1);
		t0.z = 0.0f;
		t1.z = 0.0f;

		m_EPageCut = inEPageCut;
		m_BisectorBottom = t0;
		m_BisectorTop = t1;
		m_NormalFactor = inNormalFactor;
		m_ShadowIntensity = inShadow;
		m_ShadowIntensityCenter = inShadowCenter;
		m_Reset = false;
	}

	public void SetShadowIntensityValue(float inShadow, float inShadowCenter)
	{
		m_ShadowIntensity = inShadow;
		m_ShadowIntensityCenter = inShadowCenter;
		m_ShadowParams = new Vector4(Mathf.Min(1.0f, m_ShadowIntensity + m_NormalFactor), m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);
	}

	public void SetVisible(bool inVisible)
	{
		Renderer pageRenderer = GetComponent<MeshRenderer>();
		if (pageRenderer != null)
		{
			pageRenderer.enabled = inVisible;
		}
	}

	/// <summary>
	/// Lays the page flat again. The fold line is moved off the page, so an update run after
	/// ClearReset folds nothing and only refreshes the shadows.
	/// </summary>
	public virtual void Reset()
	{
		if (m_Mesh == null)
			return;

		m_VerticesOrig.CopyTo(m_Vertices, 0);
		m_NormalsOrig.CopyTo(m_Normals, 0);

		m_Mesh.vertices = m_Vertices;
		m_Mesh.normals = m_Normals;
		UpdatePageUVCoodrinates(m_Vertices);
		m_Mesh.RecalculateBounds();

		// A right cut folds what lies left of the line, a left cut what lies right of it.
		float off = m_PageWidth * 4.0f;
		float side = (m_EPageCut == E_PageCut.E_PC_Right) ? -off : off;
		m_BisectorBottom = new Vector3(side, -m_PageHeight, 0.0f);
		m_BisectorTop = new Vector3(side, m_PageHeight, 0.0f);
		m_NormalFactor = 0.0f;

		m_CutLineBase = Vector2.zero;
		m_CutLineDir = new Vector2(-1.0f, 0.0f);
		m_CutLineBaseCenter = Vector2.zero;
		m_CutLineDirCenter = new Vector2(-1.0f, 0.0f);
		m_ShadowParams = new Vector4(m_ShadowIntensity, m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);

		m_Reset = true;
	}

	public void ClearReset()
	{
		m_Reset = false;
	}

	/// <summary>
	/// The vertex of the page's outer edge nearest to the point where the fold leaves the page is
	/// moved onto that point, so the fold's corner stays sharp.
	/// </summary>
	protected void FindAndSnapNearestVerticeOnUpEdge(Vector3 inDirection, Vector3 inPoint)
	{
		int nearest = -1;
		float nearestDistance = float.MaxValue;
		float edgeX = (inPoint.x < 0.0f) ? -m_PageWidthHalf : m_PageWidthHalf;

		for (int i = 0, l = m_VerticesOrig.Length; i < l; i++)
		{
			if (!Mathf.Approximately(m_VerticesOrig[i].x, edgeX))
				continue;

			float distance = (m_Vertices[i] - inPoint).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = i;
			}
		}

		if (nearest >= 0)
		{
			m_Vertices[nearest] = inPoint;
		}
	}

	/// <summary>
	/// The texture stays where it was on the flat page: each vertex takes the coordinates of the
	/// spot of the page it now covers.
	/// </summary>
	protected void UpdatePageUVCoodrinates(Vector3[] inVertices)
	{
		Vector2[] uv = new Vector2[inVertices.Length];
		float halfHeight = m_PageHeight * 0.5f;

		for (int i = 0, l = inVertices.Length; i < l; i++)
		{
			uv[i] = new Vector2((inVertices[i].x + m_PageWidthHalf) / m_PageWidth, (inVertices[i].y + halfHeight) / m_PageHeight);
		}

		m_Mesh.uv = uv;
	}

	/// <summary>
	/// With enough tessellation the normals lean away from the fold, so the shading darkens
	/// toward it; coarser pages keep flat normals and the pixel shadows.
	/// </summary>
	protected void UpdateNormals(Vector3 inLineDir)
	{
		if (3.0f >= m_PageTessellationFactor)
			return;

		Vector3 forward = new Vector3(0.0f, 0.0f, -1.0f);
		Vector3 tilted = Vector3.Slerp(new Vector3(1.0f, 0.0f, 0.0f), forward, m_ShadowIntensity);

		float dir = (E_PageCut.E_PC_Left == m_EPageCut) ? 1.0f : -1.0f;
		float shadowLength = m_PageWidth * m_ShadowGradientLenghtFactor;
		for (int i = 0, l = m_Vertices.Length; i < l; i++)
		{
			float distance = BookHelper.PointDistanceToLine(m_Vertices[i], m_BisectorBottom, inLineDir) * dir;
			if (0.0f <= distance && shadowLength > distance)
			{
				m_Normals[i] = Vector3.Slerp(tilted, forward, distance / shadowLength).normalized;
			}
			else
			{
				m_Normals[i] = forward;
			}
		}

		m_Mesh.normals = m_Normals;
	}
}
