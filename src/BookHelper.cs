/*
 * Static 2D geometry helpers for the book meshes: angle wrapping, intersection of two infinite
 * lines, signed distance from a point to a line, and line normals. The line math reads only x and
 * y.
 */
using System;
using UnityEngine;

public class BookHelper : UnityEngine.Object
{	
	static float m_Tau = (float)(Math.PI * 2.0f);
	/// <summary>
	/// Wraps by at most one full turn: values above Tau lose one Tau and negative values gain one.
	/// For example, -1 becomes about 5.283 and 7 becomes about 0.717.
	/// </summary>
	public static float AngleClip(float inAngle)
	{
		float angle = inAngle;			
		
		if ( m_Tau < angle)
		{
			angle -= m_Tau;
		}
		else if (0 > angle)
		{
			angle += m_Tau;
		}
		
		return angle;
	}
	
	/// <summary>
	/// Intersects the infinite lines through each pair of points, writing each line as A x + B y =
	/// C and solving with Cramer's rule; z is ignored and the result has z 0. Parallel or
	/// coincident lines give a zero denominator, which returns outHit false and Vector3.zero.
	/// Callers that need a hit on a segment must check the range themselves.
	/// </summary>
	public static Vector3 LineIntersection(Vector3 inStartA
		, Vector3 inEndA
		, Vector3 inStartB
		, Vector3 inEndB
		, ref bool outHit)
	{
		Vector3 outValue = Vector3.zero;
		
		float A1 = inEndA.y - inStartA.y;
		float B1 = inStartA.x - inEndA.x;
		float C1 = A1 * inStartA.x + B1 * inStartA.y;

		
		float A2 = inEndB.y - inStartB.y;
		float B2 = inStartB.x - inEndB.x;
		float C2 = A2 * inStartB.x + B2 * inStartB.y;
		
		float denominator = A1 * B2 - A2 * B1;
		
		if (denominator != 0)
		{
			outHit = true;
	        float intersectX = (B2 * C1 - B1 * C2)/denominator;
    	    float intersectY = (A1 * C2 - A2 * C1)/denominator;
        	outValue = new Vector3(intersectX, intersectY, 0);
		}
		else
		{
			outHit = false;
		}

		
		return outValue;
	}

    /// <summary>
    /// Signed distance from the point to the line. It is positive on the side the perpendicular
    /// (-dir.y, dir.x) points to, negative on the other side and zero on the line.
    /// </summary>
    public static float PointDistanceToLine(Vector2 inPoint, Vector2 inLineBase, Vector2 inLineDir)
    {
		Vector2 normal = new Vector2(-inLineDir.y, inLineDir.x);
        normal.Normalize();
        return Vector2.Dot(inPoint, normal) - Vector2.Dot(inLineBase, normal);
    }

	public static Vector2 LineNormal(Vector2 inLineBase, Vector2 inLineDir)
	{
		Vector2 normal = new Vector2(-inLineDir.y, inLineDir.x);
		normal.Normalize();
		return normal;
	}

	/// <summary>
	/// Returns the unit perpendicular (-dir.y, dir.x, 0), which is the direction rotated 90 degrees
	/// counter-clockwise.
	/// </summary>
	public static Vector3 LineNormal3(Vector3 inLineBase, Vector3 inLineDir)
	{
		Vector3 normal = new Vector3(-inLineDir.y, inLineDir.x);
		normal.Normalize();
		return normal;
	}

	public static void RevertTriangles(int[] triangles)
	{	
	}
}
