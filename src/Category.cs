using System;
using UnityEngine;

/// <summary>
/// Generates unique category data which can be used as static precomputed cache
/// or custom key for object of other types.
/// </summary>
/// <remarks>
/// <para>Comparison of Category instances is only depends on it's Id value.</para>
/// </remarks>
[DisallowMultipleComponent]
public sealed class Category : MonoBehaviour, IComparable, IComparable<Category>, IEquatable<Category>
{
	/// <summary>
	/// Ordering and equality use OrderOverride first and then the name. Only the name feeds the
	/// hash, so equal categories always hash alike.
	/// </summary>
	[SerializeField] private int m_OrderOverride;
	[SerializeField, LocalizedTextIDAttribute] private int m_NameID;
	
	private string m_Name;
	private int m_CachedHash;
	
	/// <summary>
	/// None is a plain null reference, so None == None holds through the reference check in
	/// operator ==.
	/// </summary>
	public static readonly Category None = null;

	int IComparable.CompareTo( object other )
	{
		return CompareTo( other as Category );
	}
	
	#region Custom class getters/setters.

	/// <summary>
	/// Gets the name of this category.
	/// </summary>
	/// <value>Name of this category.</value>
	public string name { get { return m_Name; } }
	
	/// <summary>
	/// Gets the identifier of this category.
	/// </summary>
	/// <value>Identifier of this category.</value>
	/// <remarks>No const defined, since name from GameObject can't be constantly external.</remarks>
	public CategoryId Id { get { return new CategoryId( name ); } }
	
	/// <summary>
	/// Gets or sets the name identifier of this category loaded from TextDatabase.
	/// </summary>
	/// <value>The name identifier.</value>
	public int NameId { get { return m_NameID; } set { m_NameID = value; } }
	
	/// <summary>
	/// Gets or sets the order override of this category for managed sort method.
	/// </summary>
	/// <value>The order override.</value>
	public int OrderOverride { get { return m_OrderOverride; } set { m_OrderOverride = value; } }
	
	#endregion
	
	private void Awake()
	{
		// Until Awake runs, name is null and GetHashCode would throw.
		m_Name = base.name; // cache unity property
	}

	/// <summary>
	/// Indicates whether the current Category instance is equal another Category.
	/// </summary>
	/// <param name="other">Category instance to compare to.</param>
	/// <returns>true if the current Category instance is equal to the other parameter; otherwise, false.</returns>
	public bool Equals( Category other )
	{
		// Two categories with the same name but different OrderOverride values are not equal.
		return (object)other != null && CompareTo( other ) == 0;
	}

	/// <summary>
	/// Indicates whether the current Category instance is equal to specified object.
	/// </summary>
	/// <param name="obj">Instance to compare to.</param>
	/// <returns>true if the current Category instance is equal to the other parameter; otherwise, false.</returns>
	public override bool Equals( object obj )
	{
		return Equals( obj as Category );
	}
	
	/// <summary>
	/// Comparer of Category instances.
	/// </summary>
	/// <param name="other">Category instance to compare to.</param>
	/// <returns>Sort order stated by override field first, or by self-compare result, if they are equal.</returns>
	public int CompareTo( Category other )
	{
		if( (object)other == null )
			return 0;

		// Overrides 1 and 2 sort by override alone. Equal overrides fall back to ordinal name
		// order, so "B" comes before "a".
		int comparisonResult = m_OrderOverride.CompareTo( other.m_OrderOverride );
		return comparisonResult != 0 ? comparisonResult : string.CompareOrdinal( name, other.name );
	}

	/// <summary>
	/// Generates the hash code for this Category instance, based on its unique Id.
	/// </summary>
	/// <returns>Generated hash code.</returns>
	public override int GetHashCode()
	{
		// 0 marks the hash as not yet computed, so a name whose hash is 0 is rehashed on every
		// call.
		if( m_CachedHash == 0 )
			m_CachedHash = name.GetHashCode();
		return m_CachedHash;
	}
	
	/// <summary>
	/// Prints this instance for debug purposes.
	/// </summary>
	/// <returns>If present localized name, Id and order preference values.</returns>
	public override string ToString()
	{
		if( m_NameID != 0 )
			return string.Format( "Category(Id={0}, Name={1}, Order={2})", name, TextDatabase.Localize[ m_NameID ], m_OrderOverride );
		return string.Format( "Category(Id={0}, Name=<undefined>, Order={1})", name, m_OrderOverride );
	}

	#region Custom equality and comparison methods.

	/// <summary>
	/// Category-typed operands use this operator instead of UnityEngine.Object's, so only a real
	/// null reference counts as null.
	/// </summary>
	public static bool operator ==( Category lhs, Category rhs )
	{
		if( object.ReferenceEquals( lhs, rhs ) )
			return true;
		if( (object)lhs == null || (object)rhs == null )
			return false;
		return lhs.Equals( rhs );
	}
	
	public static bool operator !=( Category lhs, Category rhs )
	{
		return !( lhs == rhs );
	}
	
	public static bool operator <=( Category lhs, Category rhs )
	{
		// A null left side makes every ordering operator return false.
		return (object)lhs != null ? lhs.CompareTo( rhs ) <= 0 : false;
	}
	
	public static bool operator >=( Category lhs, Category rhs )
	{
		return (object)lhs != null ? lhs.CompareTo( rhs ) >= 0 : false;
	}
	
	public static bool operator >( Category lhs, Category rhs )
	{
		return (object)lhs != null ? lhs.CompareTo( rhs ) > 0 : false;
	}

	public static bool operator <( Category lhs, Category rhs )
	{
		return (object)lhs != null ? lhs.CompareTo( rhs ) < 0 : false;
	}
	
	#endregion
}
