/*
 * Bends a page mesh that is being turned. SetControlCorner picks which mesh vertex is held.
 * SetPageParameters moves and rotates the object so that vertex sits at a given point and angle.
 * UpdatePage folds the vertices across the line from m_BisectorBottom to m_BisectorTop, then
 * writes UVs, normals, cut-line and shadow values. UpdatePage does nothing while m_Reset is true.
 */
using UnityEngine;

public class ActivePage : PageBase
{
	public enum E_ControlCorner
	{
		E_CC_TL,
		E_CC_TR,
		E_CC_BL,
		E_CC_BR
	}
	
	/// <summary>
	/// Top-right is the default, and SetPageParameters maps it to vertex 3.
	/// </summary>
	private E_ControlCorner m_EControlCorner = E_ControlCorner.E_CC_TR;
	
	/// <summary>
	/// Added to the local position on each TransformProcess call, so by default the page sits
	/// 0.0002 toward negative z.
	/// </summary>
	private Vector3 m_ZBufferFix = new Vector3(0.0f, 0.0f, -0.0002f);
	
	
// --------------------------------- //
// ------ public functions         // 
// --------------------------------- //
	
	public void SetControlCorner( E_ControlCorner inEControlCorner )
	{
		// The unfolded vertices come back only when the corner really changes; calling again with
		// the same corner keeps the current fold.
		if(m_EControlCorner != inEControlCorner)
		{
			m_Mesh.vertices = m_VerticesOrig;
			m_Mesh.RecalculateBounds();
		}
		m_EControlCorner = inEControlCorner;
	}
		
	
	public void SetZBufferFix( Vector3 inZBufferFix )
	{
		m_ZBufferFix = inZBufferFix;
	}
	
	
	public void SetPageParameters( Vector3 inCornerPos, float inCornerAngle )
	{
		// Maps each corner to a vertex index: TL→2, TR→3, BL→1, BR→0.
		switch(m_EControlCorner)
		{
			case E_ControlCorner.E_CC_TL:	TransformProcess(2, inCornerPos, inCornerAngle);	break;
			case E_ControlCorner.E_CC_TR:	TransformProcess(3, inCornerPos, inCornerAngle);	break;
			case E_ControlCorner.E_CC_BL:	TransformProcess(1, inCornerPos, inCornerAngle);	break;
			case E_ControlCorner.E_CC_BR:	TransformProcess(0, inCornerPos, inCornerAngle);	break;
		}
	}

	
	
    private void TransformProcess(int inVeticeIndex, Vector3 inCornerPos, float inCornerAngle)
    {
		// Rotation is cleared first so the vertex offset below is measured without the last call's
		// rotation; otherwise each RotateAround would build on the one before.
		transform.localEulerAngles = Vector3.zero;
		
		Vector3 lAxisAnglesTmp = transform.parent.TransformDirection( Vector3.forward );
		Vector3 lActivePageFoldCornerLocalTmp = transform.TransformDirection( m_Mesh.vertices[inVeticeIndex] );
		lActivePageFoldCornerLocalTmp = transform.parent.InverseTransformDirection(lActivePageFoldCornerLocalTmp);
		// Only the in-plane offset is taken away; depth comes from inCornerPos plus m_ZBufferFix.
		lActivePageFoldCornerLocalTmp.z = 0.0f;
        // Example: vertex offset (1,1,0), inCornerPos (3,2,0) and the default fix give
        // (2,1,-0.0002), which puts the held vertex on the requested point before rotating.
        transform.localPosition = inCornerPos - lActivePageFoldCornerLocalTmp + m_ZBufferFix;
        
        // The angle arrives in radians; Mathf.Rad2Deg converts it to degrees for RotateAround,
        // pivoting on the held corner about the parent's forward axis.
        transform.RotateAround( transform.TransformPoint(m_Mesh.vertices[inVeticeIndex]), lAxisAnglesTmp, inCornerAngle * Mathf.Rad2Deg );
    }
    
    
    public void UpdatePage()
    {
        if(m_Reset == false)
        {
			bool lFoldCornerIntersection = false;
			Vector3 lFoldCornerVertice = Vector3.zero;
			// A page right of the origin tests the bisector against edge 0–3, otherwise against
			// edge 1–2. A hit whose y lies outside that edge's y span is dropped.
			if(0.0f < transform.localPosition.x)
			{
				lFoldCornerVertice = BookHelper.LineIntersection( m_VerticesOrig[0], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref lFoldCornerIntersection);
				if(lFoldCornerIntersection == true)
				{
					if((m_VerticesOrig[0].y > lFoldCornerVertice.y) || (m_VerticesOrig[3].y < lFoldCornerVertice.y))
					{
						lFoldCornerIntersection = false;
					}
				}
			}
			else
			{
				lFoldCornerVertice = BookHelper.LineIntersection( m_VerticesOrig[1], m_VerticesOrig[2], m_BisectorTop, m_BisectorBottom, ref lFoldCornerIntersection);
				if(lFoldCornerIntersection == true)
				{
					if((m_VerticesOrig[1].y > lFoldCornerVertice.y) || (m_VerticesOrig[2].y < lFoldCornerVertice.y))
					{
						lFoldCornerIntersection = false;
					}
				}
			}
			
			Vector3 lLineIntersectionDir = (m_BisectorTop - m_BisectorBottom).normalized;
            for(int i = 0, c = m_Vertices.Length; i<c; ++i)
            {           
                bool lLineIntersection = false;
                Vector3 lVecticePosNew = m_VerticesOrig[i];
				// The sign of the distance gives the vertex's side of the bisector. A left cut
				// moves vertices on the positive side, a right cut those on the negative side.
				float lDot = BookHelper.PointDistanceToLine(lVecticePosNew, m_BisectorBottom, lLineIntersectionDir);
				if(m_EPageCut == PageBase.E_PageCut.E_PC_Left)
				{
					if(0.0f < lDot)
					{
	                	// Moves the vertex horizontally onto the bisector along its own row. A
	                	// result past half the width collapses onto the fold corner.
	                	lVecticePosNew = BookHelper.LineIntersection(lVecticePosNew, new Vector3(m_PageWidth, lVecticePosNew.y, 0.0f), m_BisectorBottom, m_BisectorTop, ref lLineIntersection);
						if(lFoldCornerIntersection == true)
						{
							if(lVecticePosNew.x > m_PageWidthHalf)
							{
								lVecticePosNew = lFoldCornerVertice;
							}
						}
					}
				}
				else // E_PageCut.E_PC_Right
				{
					if(0.0f > lDot)
					{
						lVecticePosNew = BookHelper.LineIntersection(lVecticePosNew, new Vector3(-m_PageWidth, lVecticePosNew.y), m_BisectorBottom, m_BisectorTop, ref lLineIntersection);
						if(lFoldCornerIntersection == true)
						{
							if(lVecticePosNew.x < -m_PageWidthHalf)
							{
								lVecticePosNew = lFoldCornerVertice;
							}
						}
					}
				}
                m_Vertices[i] = lVecticePosNew;
            }
			
			if(lFoldCornerIntersection == true)
			{
				FindAndSnapNearestVerticeOnUpEdge( lLineIntersectionDir, lFoldCornerVertice );
			}
			
			// UVs are worked out from the folded vertices before they are assigned to the mesh.
			UpdatePageUVCoodrinates(m_Vertices);
			m_Mesh.vertices = m_Vertices;
			m_Mesh.RecalculateBounds();
			
			UpdateNormalsActivePage(lLineIntersectionDir);
			
			// Top (0–1) and bottom (2–3) edge hits with the bisector. Both calls overwrite
			// lFoldCornerIntersection after its last use.
			Vector3 lBisectorIntersectionTop = BookHelper.LineIntersection(m_VerticesOrig[0], m_VerticesOrig[1], m_BisectorTop, m_BisectorBottom, ref lFoldCornerIntersection);
			Vector3 lBisectorIntersectionBottom = BookHelper.LineIntersection(m_VerticesOrig[2], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref lFoldCornerIntersection);
			Vector3 lCutLineDir = (lBisectorIntersectionBottom - lBisectorIntersectionTop).normalized;
			lBisectorIntersectionTop.x += m_VerticesOrig[1].x;
			// Computes (x + v1.x) / (v1.x − v0.x). With v0.x = −1, v1.x = 1 and x = 0 this gives
			// 0.5.
			lBisectorIntersectionTop.x /= (m_VerticesOrig[1].x - m_VerticesOrig[0].x);
			// For height 1.5 and width 1, y = −(1.5 − 1) / 2 = −0.25.
			m_CutLineBase = new Vector2(lBisectorIntersectionTop.x, ((m_PageHeight / m_PageWidth) - 1.0f) * -0.5f);
			// The cut direction rotated by 90°.
			m_CutLineDir = new Vector2(-lCutLineDir.y, lCutLineDir.x);

			m_ShadowParams = new Vector4(Mathf.Min(1.0f, m_ShadowIntensity + m_NormalFactor), m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);
			// Full center shadow when the page is on the held corner's side: TL/BL left of the
			// origin, TR/BR right of it.
			switch(m_EControlCorner)
			{
				case E_ControlCorner.E_CC_TL:	if(0.0f > transform.localPosition.x) m_ShadowParams.y = 1.0f;	break;
				case E_ControlCorner.E_CC_TR:	if(0.0f < transform.localPosition.x) m_ShadowParams.y = 1.0f;	break;
				case E_ControlCorner.E_CC_BL:	if(0.0f > transform.localPosition.x) m_ShadowParams.y = 1.0f;	break;
				case E_ControlCorner.E_CC_BR:	if(0.0f < transform.localPosition.x) m_ShadowParams.y = 1.0f;	break;
			}
			if(0.0f > transform.localPosition.x)
			{
				m_CutLineBaseCenter = new Vector2(1.0f,0.0f);
			}
			else
			{
				m_CutLineBaseCenter = new Vector2(0.0f,0.0f);
			}
			m_CutLineDirCenter = new Vector2(-1.0f, 0.0f);

        }
    }
	
	
	private void UpdateNormalsActivePage(Vector3 inLineDir)
	{
		// Normals are rewritten only when the tessellation factor is above 3.
		if(3.0f < m_PageTessellationFactor)
		{
			Vector3 lVecClipSpaceFwd = new Vector3( 0.0f, 0.0f,-1.0f );
       		Vector3 lVecTmp = Vector3.Slerp(new Vector3(-1.0f,0.0f,0.0f), lVecClipSpaceFwd, m_ShadowIntensity);
			
			float lDir = (E_PageCut.E_PC_Left == m_EPageCut) ? -1.0f : 1.0f;
			float lShadowLength = m_PageWidth * m_ShadowGradientLenghtFactor;
			for(int i = 0, c = m_Vertices.Length; i<c; ++i)
			{
				// Only vertices with lDot ≥ 0 get new normals. These blend from lVecTmp at the
				// bisector to −Z at the shadow length. Example: width 2 and factor 0.25 give
				// length 0.5, so a vertex 0.25 away gets the halfway Slerp.
				float lDot = BookHelper.PointDistanceToLine(m_Vertices[i], m_BisectorBottom, inLineDir) * lDir;
				if(0.0f <= lDot)
				{
        			if(lShadowLength > lDot)
        			{ 
            			m_Normals[i] = Vector3.Slerp(lVecTmp, lVecClipSpaceFwd, lDot / lShadowLength).normalized;
        			}
					else
					{
						m_Normals[i] = lVecClipSpaceFwd;
					}
				}
			}
			
			m_Mesh.normals = m_Normals;
		}
	}
	

	public override void Reset()
	{
		base.Reset();
		// If m_Reset is still false after the base reset, the shadow goes back to full intensity
		// and full center.
		if(m_Reset == false)
		{
		m_ShadowParams = new Vector4(1.0f, 1.0f, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);
		}
	}
}
