using LitJson;
using UnityEngine;

/// <summary>
/// Extends LitJson's JsonMapper class with custom exporters.
/// </summary>
/// <remarks>
/// Had to do this, since native mapper implementation can't figure out defaults for some types, like Enum or Vector3.
/// </remarks>
public static class JsonHelpers
{
	/// <summary>
	/// Must run before JsonMapper.ToJson meets these types. The enums are read back from their names.
	/// </summary>
	public static void Register()
	{
		JsonMapper.RegisterExporter<Rect>( ExportRect );
		JsonMapper.RegisterExporter<Quaternion>( ExportQuaternion );
		JsonMapper.RegisterExporter<E_Difficulty>( ExportEnum<E_Difficulty> );
		JsonMapper.RegisterExporter<E_ProductType>( ExportEnum<E_ProductType> );
		JsonMapper.RegisterExporter<E_CameraAlign>( ExportEnum<E_CameraAlign> );
		JsonMapper.RegisterImporter<string, E_Difficulty>( ImportEnum<E_Difficulty> );
		JsonMapper.RegisterImporter<string, E_ProductType>( ImportEnum<E_ProductType> );
		JsonMapper.RegisterImporter<string, E_CameraAlign>( ImportEnum<E_CameraAlign> );
	}

	#region Custom exporting methods.	

	private static void ExportRect( Rect rect, JsonWriter writer )
	{
		writer.WriteObjectStart();
		writer.WritePropertyName( "x" );
		writer.Write( rect.x );
		writer.WritePropertyName( "y" );
		writer.Write( rect.y );
		writer.WritePropertyName( "width" );
		writer.Write( rect.width );
		writer.WritePropertyName( "height" );
		writer.Write( rect.height );
		writer.WriteObjectEnd();
	}
	
	private static void ExportQuaternion( Quaternion quaternion, JsonWriter writer )
	{
		writer.WriteObjectStart();
		writer.WritePropertyName( "x" );
		writer.Write( quaternion.x );
		writer.WritePropertyName( "y" );
		writer.Write( quaternion.y );
		writer.WritePropertyName( "z" );
		writer.Write( quaternion.z );
		writer.WritePropertyName( "w" );
		writer.Write( quaternion.w );
		writer.WriteObjectEnd();
	}
	
	/// <summary>
	/// The struct constraint cannot require an enum, hence the runtime check. The member name (for
	/// combined flags, the names joined by commas) is written as a string instead of its number.
	/// </summary>
	private static void ExportEnum<T>( T someEnum, JsonWriter writer ) where T : struct
	{
		System.Type enumType = typeof( T );
		
		if( !enumType.IsEnum )
			throw new System.Exception( "Type given must be an Enum" );
		writer.Write( someEnum.ToString() );
	}

	private static T ImportEnum<T>( string name ) where T : struct
	{
		return (T)System.Enum.Parse( typeof( T ), name );
	}

	#endregion
}
