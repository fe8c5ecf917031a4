/*
 * Deforms a page mesh along a cut line: each vertex lying past the line on the cut side slides
 * horizontally onto it. It uses state kept in PageBase: the original and live vertex arrays, the
 * line ends m_BisectorTop and m_BisectorBottom, and the cut side m_EPageCut. It does nothing while
 * m_Reset is set. After moving the vertices it refreshes UVs, bounds and normals, then derives
 * cut-line and shadow parameters in normalised page coordinates.
 */
using UnityEngine;

public class Page : PageBase
{
	public void UpdatePage()
	{
		if (!m_Reset)
		{
			bool totalCut = false;
			Vector3 totalCutToT0 = Vector3.zero;
			// Whether the page sits left or right of its parent's origin picks which vertical edge
			// is tested. totalCut stays true only when the cut line meets that edge within its y
			// range, and the crossing then becomes a snap target.
			if (0 > transform.localPosition.x)
			{
				totalCutToT0 = BookHelper.LineIntersection(m_VerticesOrig[0], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref totalCut);
				if (totalCut)
				{
					if (totalCutToT0.y < m_VerticesOrig[0].y || totalCutToT0.y > m_VerticesOrig[3].y)
						totalCut = false;
				}
			}
			else
			{
				totalCutToT0 = BookHelper.LineIntersection(m_VerticesOrig[1], m_VerticesOrig[2], m_BisectorTop, m_BisectorBottom, ref totalCut);
				if (totalCut)
				{
					if (totalCutToT0.y < m_VerticesOrig[1].y || totalCutToT0.y > m_VerticesOrig[2].y)
						totalCut = false;
				}
			}

			Vector3 direction = (m_BisectorTop - m_BisectorBottom).normalized;
			bool cutIsRight = (0 < transform.localPosition.x) ? (true) : (false);

			for (int i = 0, l = m_Vertices.Length; i < l; i++)
			{
				//определить, лежит ли точка по одну сторону прямой или же по другую
				//http://stackoverflow.com/questions/8368269/how-to-check-if-a-point-p1-lies-on-the-left-or-right-side-of-another-point-p2r
				bool signedSide = false;
				Vector3 currentVert = m_VerticesOrig[i];
				// The sign shows which side of the cut line the original vertex lies on; only
				// vertices on the cut side move, positive for a right cut and negative otherwise.
				float distanceToCutLine = BookHelper.PointDistanceToLine(currentVert, m_BisectorBottom, direction);

				if (E_PageCut.E_PC_Right == m_EPageCut)
				{
					if (0 < distanceToCutLine)
					{
						// The vertex moves along its own horizontal row to where that row meets
						// the cut line; signedSide only receives the hit flag.
						currentVert = BookHelper.LineIntersection(currentVert, new Vector3(m_PageWidth, currentVert.y), m_BisectorBottom, m_BisectorTop, ref signedSide);
					
						if (totalCut)
						{
						    // When the edge is cut, vertices that would land beyond half the page
						    // width on the page's own side collapse onto the edge crossing
						    // instead.
						    if (currentVert.x > m_PageWidthHalf && cutIsRight)
								    currentVert = totalCutToT0;
						}
					}
				}
				else
				{
					if (0 > distanceToCutLine)
					{
						currentVert = BookHelper.LineIntersection(currentVert, new Vector3(-m_PageWidth, currentVert.y), m_BisectorBottom, m_BisectorTop, ref signedSide);
					
						if (totalCut)
						{
						    if (currentVert.x < -m_PageWidthHalf && !cutIsRight)
								    currentVert = totalCutToT0;
						}
					}
				}

				m_Vertices[i] = currentVert;
			}

			if (totalCut)
			{
				FindAndSnapNearestVerticeOnUpEdge(direction, totalCutToT0);
			}

			// UVs are recomputed from the moved vertices before they are written to the mesh;
			// bounds and normals follow.
			UpdatePageUVCoodrinates(m_Vertices);
			
			m_Mesh.vertices = m_Vertices;
			m_Mesh.RecalculateBounds();
			UpdateNormals(direction);

			// Intersections with the lines through vertices 0-1 and 2-3 give the cut's direction
			// across the page; totalCut only receives the hit flags here.
			Vector3 upPageCutStart = BookHelper.LineIntersection(m_VerticesOrig[0], m_VerticesOrig[1], m_BisectorTop, m_BisectorBottom, ref totalCut);
			Vector3 upPageCutEnd = BookHelper.LineIntersection(m_VerticesOrig[2], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref totalCut);
			Vector3 upPageCutDir = (upPageCutEnd - upPageCutStart).normalized;

			upPageCutStart.x += m_VerticesOrig[1].x;
			// Normalises the crossing x by the page width; for example, with vertex 0 at x -1 and
			// vertex 1 at x 1, a crossing at x 0 becomes (0 + 1) / 2 = 0.5.
			upPageCutStart.x /= (m_VerticesOrig[1].x - m_VerticesOrig[0].x);
			// The y term is 0 for a square page and -0.25 when the height is 1.5 times the width.
			m_CutLineBase = new Vector2(upPageCutStart.x, (m_PageHeight/m_PageWidth - 1.0f) * (-0.5f));
		
			// Stores the perpendicular (-y, x) of the cut direction.
			m_CutLineDir = new Vector2(-upPageCutDir.y, upPageCutDir.x);
			// The centre line starts at x 1 for pages left of the origin and at x 0 otherwise,
			// pointing along -x in both cases.
			if (0 > transform.localPosition.x)
			{
				m_CutLineBaseCenter = new Vector2(1, 0);
			}
			else
			{
				m_CutLineBaseCenter = new Vector2(0, 0);
			}
			m_CutLineDirCenter = new Vector2(-1, 0);
			
			// Shadow intensity plus m_NormalFactor is capped at 1, and the gradient length factor
			// fills both of the last two components.
			m_ShadowParams = new Vector4(Mathf.Min(1.0f, m_ShadowIntensity + m_NormalFactor), m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);
		}
	}
}
