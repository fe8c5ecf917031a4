/*
 * Serializable string key for a category: equality and ordering use ordinal comparison of the
 * stored string, and its hash is cached from that string.
 */
using System;
using UnityEngine;

/// <summary>
/// Contains values which are used to determine a category in a larger set.
/// </summary>
[Serializable]
public struct CategoryId
{
	[SerializeField] private string m_Value;
	
	private int m_CachedHash;
	
	public CategoryId( string cid )
	{
		m_Value = cid;
		// Null and empty strings get hash 0, the same as CategoryId.None.
		m_CachedHash = !string.IsNullOrEmpty( m_Value ) ? m_Value.GetHashCode() : 0;
	}
	
	public static readonly CategoryId None = new CategoryId();
	
	public bool Equals( CategoryId other )
	{
		return string.Equals( m_Value, other.m_Value );
	}

	public override bool Equals( object obj )
	{
		return obj is CategoryId ? Equals( (CategoryId)obj ) : false;
	}

	public override int GetHashCode()
	{
		// Recomputed lazily because a default-constructed value, or one filled by Unity
		// serialization (only m_Value is serialized), has no cached hash; a string whose hash is 0
		// is simply hashed again on each call.
		if( m_CachedHash == 0 && !string.IsNullOrEmpty( m_Value ) )
			m_CachedHash = m_Value.GetHashCode();
		return m_CachedHash;
	}
	
	public override string ToString()
	{
		if( !string.IsNullOrEmpty( m_Value ) )
			return string.Format( "CategoryId({0})", m_Value );
		return "CategoryId(<undefined>)";
	}
	
	#region Generic custom operators.
	
	public static explicit operator CategoryId( string cid )
	{
		return new CategoryId( cid );
	}

	public static implicit operator string( CategoryId other )
	{
		// A null value converts to an empty string rather than null.
		return other.m_Value != null ? other.m_Value : string.Empty;
	}

	public static bool operator >( CategoryId lhs, CategoryId rhs )
	{
		// Ordinal order; a null value sorts before any non-null one.
		return string.CompareOrdinal( lhs.m_Value, rhs.m_Value ) > 0;
	}
	
	public static bool operator <( CategoryId lhs, CategoryId rhs )
	{
		return string.CompareOrdinal( lhs.m_Value, rhs.m_Value ) < 0;
	}
	
	#endregion
}
