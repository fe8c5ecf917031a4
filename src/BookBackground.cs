/*
 * Builds and animates a flat, frame-shaped shadow mesh around a book's page area. InitBackground
 * must run first: it sizes the frame from the book bounds, keeps an unchanged copy of the vertices
 * and assigns the mesh to the MeshFilter. CutPage takes two world-space points, stores a long
 * local-space line through them and flags a rebuild. UpdateBackground, called repeatedly, then
 * bends the six left-side vertices to follow that line, once per cut. ResetShadow switches between
 * a closed frame, with its left side pushed to the centre, and an open one; the change from closed
 * to open is eased over several UpdateBackground calls.
 */
using System;
using UnityEngine;

public class BookBackground:MonoBehaviour
{
    /// <summary>
    /// Tracks which reset was applied last. CutPage sets Undefined, so the next ResetShadow(true)
    /// snaps open without easing; only Close leads to the eased NeedOpen path.
    /// </summary>
    enum E_ShadowState
    {
        E_SS_Open,
        E_SS_Close,
        E_SS_NeedOpen,
        E_SS_Undefined
    }
    Mesh m_Mesh;
    /// <summary>
    /// Live positions written to the mesh; after InitBackground only indices 0 to 5, the left
    /// column, are ever changed.
    /// </summary>
    Vector3[] m_Vertices;
    /// <summary>
    /// Unchanged copy of the initial frame, used both as the reference edges for cut tests and to
    /// restore the frame.
    /// </summary>
    Vector3[] m_VerticesOrig;

    public float m_ShadowIntensity = 0.8f;
    public float m_ShadowWidth = 1f;

    /// <summary>
    /// Frame thickness, recomputed in InitBackground as m_ShadowWidth percent of the book width;
    /// for example, width 2 and m_ShadowWidth 1 give 0.02.
    /// </summary>
    float m_ShadowWidthSize = 0.05f;
    /// <summary>
    /// Ends of the cut line in local space, set by CutPage two page heights either side of the cut
    /// midpoint.
    /// </summary>
    Vector3 m_BisectorTop = Vector3.zero;
    Vector3 m_BisectorBottom = Vector3.zero;
    /// <summary>
    /// Diagonal of a square whose side is m_ShadowWidthSize, which is m_ShadowWidthSize times the
    /// square root of 2, used to offset the outer corner vertices.
    /// </summary>
    float m_ShadowCornerLength;

    E_ShadowState m_EShadowState = E_ShadowState.E_SS_Undefined;

    float m_Width;
    float m_Height;

    float m_WidthOut;
    float m_HeightOut;

    float m_WidthHalf;
    float m_HeightHalf;

    float m_WidthOutHalf;
    float m_HeightOutHalf;

    /// <summary>
    /// Extra x offset of the left column while it eases open; it starts at half the width and
    /// shrinks toward zero.
    /// </summary>
    float m_LeftSideShift;

    /// <summary>
    /// Set by CutPage and by the close-to-open reset; UpdateBackground does nothing while it is
    /// false.
    /// </summary>
    bool m_DoUpdate;

    /// <summary>
    /// Builds the frame as seven inner/outer vertex pairs. Even indices lie on an outer rectangle,
    /// widened by the shadow width on every side, and odd indices on the inner rectangle. The pairs
    /// go down the left column, then along the bottom centre, the right corners and the top centre.
    /// </summary>
    public void InitBackground(Bounds inBookBounds)
    {
        m_ShadowWidthSize = m_ShadowWidth * 0.01f * inBookBounds.size.x;
        //for shadow projection error
        m_Width = inBookBounds.size.x * 0.999f;
        m_Height = inBookBounds.size.y * 0.999f;

        m_WidthOut = m_Width + m_ShadowWidthSize * 2.0f;
        m_HeightOut = m_Height + m_ShadowWidthSize * 2.0f;

        m_WidthHalf = m_Width * 0.5f;
        m_HeightHalf = m_Height * 0.5f;

        m_WidthOutHalf = m_WidthOut * 0.5f;
        m_HeightOutHalf = m_HeightOut * 0.5f;
        
        m_ShadowCornerLength = Mathf.Sqrt(m_ShadowWidthSize*m_ShadowWidthSize + m_ShadowWidthSize * m_ShadowWidthSize);
        
        m_Vertices = new Vector3[14];

        m_Vertices[0]   = new Vector3(-m_WidthOutHalf, m_HeightOutHalf);
        m_Vertices[1]   = new Vector3(-m_WidthHalf,    m_HeightHalf);
        m_Vertices[2]   = new Vector3(-m_WidthOutHalf, 0);
        m_Vertices[3]   = new Vector3(-m_WidthHalf,    0);
        m_Vertices[4]   = new Vector3(-m_WidthOutHalf, -m_HeightOutHalf);
        m_Vertices[5]   = new Vector3(-m_WidthHalf,    -m_HeightHalf);

        m_Vertices[6]   = new Vector3(0,               -m_HeightOutHalf);
        m_Vertices[7]   = new Vector3(0,               -m_HeightHalf);

        m_Vertices[8]   = new Vector3(m_WidthOutHalf,  -m_HeightOutHalf);
        m_Vertices[9]   = new Vector3(m_WidthHalf,     -m_HeightHalf);
        m_Vertices[10]  = new Vector3(m_WidthOutHalf,   m_HeightOutHalf);
        m_Vertices[11]  = new Vector3(m_WidthHalf,      m_HeightHalf);

        m_Vertices[12]   = new Vector3(0,              m_HeightOutHalf);
        m_Vertices[13]   = new Vector3(0,              m_HeightHalf);

        m_VerticesOrig = new Vector3[m_Vertices.Length];
        m_Vertices.CopyTo(m_VerticesOrig, 0);

        // Eight quads of two triangles each join consecutive inner/outer pairs into a closed band:
        // the left upper and lower halves, the bottom halves, the right side and the top halves,
        // closing back at pair 0-1.
        int[] triangles = new int[] {
            0,1,2, 2,1,3, 
            2,5,4, 5,2,3, 
            4,5,6, 6,5,7, 
            6,9,8, 6,7,9, 
            8,9,11, 11,10,8, 
            11,13,12, 12,10,11, 
            12,1,0, 1,12,13 
        };
        BookHelper.RevertTriangles(triangles);

        // Outer vertices get a normal along -X. Inner vertices get a normal rotated from -Z toward
        // -X by 1 minus the intensity; with the default 0.8 it lies 20 percent of the way, and an
        // intensity of 1 keeps the two normals 90 degrees apart.
        float shadowPower = 1.0f - m_ShadowIntensity;
        Vector3 firstShadowDirWorld = new Vector3(-1,0,0);
        Vector3 secondShadowDirWorld = Vector3.Slerp(new Vector3(0,0,-1), firstShadowDirWorld, shadowPower).normalized;

        Vector3[] normals = new Vector3[m_Vertices.Length];
        for (int i = 0, l = normals.Length; i < l; i++)
        {
            if(i%2==0)
                normals[i] = firstShadowDirWorld;
            else
                normals[i] = secondShadowDirWorld;
        }

        Vector4[] tangents = new Vector4[m_Vertices.Length];
        for (int i = 0, l = tangents.Length; i < l; i++)
        {
            tangents[i] = new Vector4(1,0,0,-1);
        }

        // UVs map the inner rectangle onto 0 to 1, so outer vertices land just outside it; for
        // example, the left outer edge gets u = -m_ShadowWidthSize / m_Width.
        Vector2[] uv = new Vector2[m_Vertices.Length];
        for (int i = 0, l = uv.Length; i < l; i++)
        {
            Vector3 currVert = m_Vertices[i];
            Vector2 currUV = uv[i];
            currUV.x = (currVert.x + m_WidthHalf)  / m_Width;
            currUV.y = (currVert.y + m_HeightHalf) / m_Height;
            uv[i] = currUV;
        }

        m_Mesh = new Mesh();
        m_Mesh.vertices  = m_Vertices;
        m_Mesh.triangles = triangles;
        m_Mesh.tangents  = tangents;
        m_Mesh.normals   = normals;
        m_Mesh.uv        = uv;
        m_Mesh.name      = "BookBackground";

        m_Mesh.RecalculateBounds();
        // Requires a MeshFilter on the same GameObject.
        var mf = GetComponent<MeshFilter>();
        mf.mesh = m_Mesh;
    }

    /// <summary>
    /// Applies pending work once per call. In the NeedOpen state it eases the left column back from
    /// the closed position. Otherwise it reshapes the left column along the stored cut line and
    /// clears m_DoUpdate, so each CutPage is processed only once.
    /// </summary>
    public void UpdateBackground()
    {
        if (m_DoUpdate)
        {
            if (m_EShadowState == E_ShadowState.E_SS_NeedOpen)
            {
                // Each call removes 60 percent of the remaining shift. Starting from a half-width
                // of 1 it goes 0.4, 0.16, 0.064, 0.0256, 0.01024, 0.004096, so on the sixth call
                // it drops below 0.01 and ResetShadow(true) snaps the frame open and stops
                // updates.
                m_LeftSideShift = m_LeftSideShift + (0 - m_LeftSideShift) * 0.6f;
                for (int i = 0; i < 6; i++)
                {
                    m_Vertices[i].x = m_VerticesOrig[i].x + m_LeftSideShift;
                }
                m_Mesh.vertices = m_Vertices;

                if (m_LeftSideShift < 0.01f)
                {
                    ResetShadow(true);
                }
            }
            else
            {

                bool cutT0Left = false;//cut left started from T0
                Vector3 cutT0Left1 = Vector3.zero;
                // LineIntersection works on infinite lines, so each hit is kept only if it falls
                // within its inner edge: the left edge between vertices 1 and 5, checked by y, and
                // the top edge (1 to 11) and bottom edge (5 to 9), both checked by x.
                cutT0Left1 = BookHelper.LineIntersection(m_VerticesOrig[1], m_VerticesOrig[5], m_BisectorTop, m_BisectorBottom, ref cutT0Left);
                if (cutT0Left)
                {
                    if (cutT0Left1.y > m_VerticesOrig[1].y || cutT0Left1.y < m_VerticesOrig[5].y)
                        cutT0Left = false;
                }

                bool cutT0Right = false;//cut right started from T0
                Vector3 cutT0Right1 = Vector3.zero;
                cutT0Right1 = BookHelper.LineIntersection(m_VerticesOrig[1], m_VerticesOrig[11], m_BisectorTop, m_BisectorBottom, ref cutT0Right);
                if (cutT0Right)
                {
                    if (cutT0Right1.x < m_VerticesOrig[1].x || cutT0Right1.x > m_VerticesOrig[11].x)
                        cutT0Right = false;
                }

                bool cutT1Right = false;//cut right started from T1
                Vector3 cutT1 = Vector3.zero;
                cutT1 = BookHelper.LineIntersection(m_VerticesOrig[5], m_VerticesOrig[9], m_BisectorTop, m_BisectorBottom, ref cutT1Right);
                if (cutT1Right)
                {
                    if (cutT1.x < m_VerticesOrig[5].x || cutT1.x > m_VerticesOrig[9].x)
                        cutT1Right = false;
                }

                Vector3 BisectorDir   = (m_BisectorTop - m_BisectorBottom).normalized;
                Vector3 BisectorStart = m_BisectorBottom;

                // Three layouts follow. The cut crosses both the left and top edges; or it crosses
                // the left edge but not the top, with the bottom crossing used for the lower
                // corner; or it misses the left edge and runs from the top crossing to the bottom
                // one.
                if (cutT0Left)
                {
                    if (cutT0Right)
                    {
                        // The inner top-left corner moves onto the top crossing. The outer corner
                        // sits diagonally outward from it at exactly one shadow width higher,
                        // because its y is overwritten before the crossing is added.
                        m_Vertices[1] = cutT0Right1;

                        m_Vertices[0] = (BisectorDir + Vector3.left).normalized * m_ShadowCornerLength;
                        m_Vertices[0].y = m_ShadowWidthSize;
                        m_Vertices[0] = m_Vertices[0] + cutT0Right1;

                        m_Vertices[3] = cutT0Left1;
                        // The outer mid-left vertex is pushed one shadow width off the cut line
                        // along the line's perpendicular, keeping the band's thickness along the
                        // cut.
                        m_Vertices[2] = m_Vertices[3] + BookHelper.LineNormal3(BisectorStart, BisectorDir) * m_ShadowWidthSize;


                        // In this layout the bottom-left pair returns to its original positions.
                        m_Vertices[5] = m_VerticesOrig[5];
                        m_Vertices[4] = m_VerticesOrig[4];
                    }
                    else
                    {
                        m_Vertices[1] = m_VerticesOrig[1];
                        m_Vertices[0] = m_VerticesOrig[0];

                        m_Vertices[3] = cutT0Left1;
                        m_Vertices[2] = m_Vertices[3] + BookHelper.LineNormal3(BisectorStart, BisectorDir) * m_ShadowWidthSize;

                        // The inner bottom-left corner moves to the bottom crossing, and its outer
                        // partner is placed diagonally below it, exactly one shadow width lower.
                        m_Vertices[5] = cutT1;

                        m_Vertices[4] = (BisectorDir + Vector3.right).normalized * (-m_ShadowCornerLength);
                        m_Vertices[4].y = -m_ShadowWidthSize;
                        m_Vertices[4] = m_Vertices[4] + cutT1;
                    }

                    // Puts the outer mid-left vertex back on the original outer left edge,
                    // whatever x the perpendicular offset gave it.
                    m_Vertices[2].x = m_VerticesOrig[2].x;
                }
                else
                {
                    m_Vertices[1] = cutT0Right1;

                    m_Vertices[0] = (BisectorDir + Vector3.left).normalized * m_ShadowCornerLength;
                    m_Vertices[0].y = m_ShadowWidthSize;
                    m_Vertices[0] = m_Vertices[0] + cutT0Right1;

                    // The mid-left pair follows whichever crossing lies further left: if the top
                    // end of the cut line is left of the bottom end it takes the top point,
                    // otherwise the bottom point.
                    if (m_BisectorTop.x < m_BisectorBottom.x)
                    {
                        m_Vertices[3] = cutT0Right1;
                        m_Vertices[2] = m_Vertices[3] + BookHelper.LineNormal3(BisectorStart, BisectorDir) * m_ShadowWidthSize;
                    }
                    else
                    {
                        m_Vertices[3] = cutT1;
                        m_Vertices[2] = m_Vertices[3] + BookHelper.LineNormal3(BisectorStart, BisectorDir) * m_ShadowWidthSize;
                    }

                    m_Vertices[5] = cutT1;

                    m_Vertices[4] = (BisectorDir + Vector3.right).normalized * (-m_ShadowCornerLength);
                    m_Vertices[4].y = -m_ShadowWidthSize;
                    m_Vertices[4] = m_Vertices[4] + cutT1;
                }

                // Vertices are pushed once and the flag is cleared, so further calls do nothing
                // until the next CutPage or reset.
                m_Mesh.vertices = m_Vertices;
                m_DoUpdate = false;
            }
        }
    }

    /// <summary>
    /// Converts the two world-space fold points into this object's local space. It stores a line
    /// through their midpoint, pointing from the lower point toward the higher one, extended by
    /// twice the page height each way. For example, points at y 0 and 1 with height 1 give ends 2
    /// units above and below the midpoint. Only the line is recorded; the geometry changes on the
    /// next UpdateBackground.
    /// </summary>
    public void CutPage(Vector3 inT0Bisector, Vector3 inT1Bisector)
    {
        Vector3 inT0LocalBisector = transform.InverseTransformPoint(inT0Bisector);
        Vector3 inT1LocalBisector = transform.InverseTransformPoint(inT1Bisector);
        Vector3 shadowDir = Vector3.up;
        Vector3 verAvarege = (inT0LocalBisector + inT1LocalBisector) * 0.5f;
        if (inT0LocalBisector.y > inT1LocalBisector.y)
        {
            shadowDir = (inT0LocalBisector - inT1LocalBisector).normalized;
        }
        else
        {
            shadowDir = (inT1LocalBisector - inT0LocalBisector).normalized;
        }
        m_BisectorTop = verAvarege + shadowDir * 2.0f * m_Height;
        m_BisectorBottom = verAvarege - shadowDir * 2.0f * m_Height;
        // With the state set to Undefined, a following ResetShadow(true) snaps open at once
        // instead of easing.
        m_EShadowState = E_ShadowState.E_SS_Undefined;
        m_DoUpdate = true;
    }

    /// <summary>
    /// Moves the frame between closed and open. With inMaxSize false it restores the original frame
    /// with the left column shifted right by half the width, so the inner left edge lands on x = 0.
    /// With inMaxSize true it opens the frame: from Close it starts the eased NeedOpen animation
    /// run by UpdateBackground, and from any other state except Open it restores the original
    /// vertices at once.
    /// </summary>
    public void ResetShadow(bool inMaxSize)
    {
        // Cleared first, so any pending cut is discarded; only the Close-to-NeedOpen branch turns
        // it back on.
        m_DoUpdate = false;
        if (inMaxSize)
        {
            if (m_EShadowState != E_ShadowState.E_SS_Open)
            {
                if (m_EShadowState == E_ShadowState.E_SS_Close)
                {
                    m_EShadowState = E_ShadowState.E_SS_NeedOpen;
                    m_LeftSideShift = m_WidthHalf;
                    m_DoUpdate = true;
                }
                else
                {
                    m_EShadowState = E_ShadowState.E_SS_Open;
                    m_VerticesOrig.CopyTo(m_Vertices, 0);
                    m_Mesh.vertices = m_Vertices;
                }
            }
        }
        else
        {
            if (m_EShadowState != E_ShadowState.E_SS_Close)
            {
                m_EShadowState = E_ShadowState.E_SS_Close;
                m_VerticesOrig.CopyTo(m_Vertices, 0);
                for (int i = 0; i < 6; i++)
                {
                    m_Vertices[i].x += m_WidthHalf;
                }
                m_Mesh.vertices = m_Vertices;
            }
        }
    }
}
