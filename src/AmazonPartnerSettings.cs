using System;

/// <summary>
/// contains Amazon partner settings class
/// </summary>
public class AmazonPartnerSettings
{
	//:(HARDCODED) CAREFULLY 
	public enum NationalVersion
	{
		/// <summary>
		/// Order must match AMAZON_DOMAINS and AMAZON_PARTNER_ID, which are indexed by these
		/// values; _Last stays last as the range bound.
		/// </summary>
		US = 0,
		Canada,
		UK,
		Germany,
		France,
		Spain,
		Italy,
		Brazil,
		_Last // keep as last
	}

	private static string[] AMAZON_DOMAINS = 
	{ 
		".com", 
		".ca", 
		".co.uk", 
		".de", 
		".fr", 
		".es", 
		".it",
		".com.br"
	};

	public const string AMAZON_LINK_FORMAT = "http://www.amazon{2}/dp/{0}/&tag={1}";

	private static string[] AMAZON_PARTNER_ID = 
	{ 
		"PARTNER_ID_US", 
		"PARTNER_ID_CA",
		"PARTNER_ID_UK",
		"PARTNER_ID_DE",
		"PARTNER_ID_FR",
		"PARTNER_ID_ES",
		"PARTNER_ID_IT",
		"PARTNER_ID_BR"
	};

	/*
	Amazon e-commerce URL
	
	base constructor:
	
	http://www.amazon{country}/dp/{product ID}/&tag={associate-ID}
	
	{country} - amazon country site
	{product ID} - amazon unique product id
	{associate-ID} - amazon partner id
	
	Example: 
	
		http://www.amazon.com/dp/1849694826/&tag=PARTNER_ID_US
		
		amazon site id: www.amazon.com 
		product id    : 1849694826
		partner id    : PARTNER_ID_US
	
	*/

	
	/// <summary>
	/// Gets amazon url
	/// </summary>
	/// <param name='productID'>
	/// Product identifier.
	/// </param>
	/// <exception cref='ArgumentOutOfRangeException'>
	/// Is thrown when version is incorrect amazon national version name
	/// </exception>
	public static string GetUrl( string productID, string version )
	{
		// The name match is case-sensitive, and an unknown name makes Enum.Parse throw
		// ArgumentException before the range check.
		NationalVersion ver = (NationalVersion)Enum.Parse( typeof( NationalVersion ), version );

		if ( ver < NationalVersion._Last )
			return GetUrl( productID, ver );
		
		throw new ArgumentOutOfRangeException( "version", "Amazon National version must be specified!" );
    }
		
	public static string GetUrl( string productID, NationalVersion version )
	{
		return string.Format( AMAZON_LINK_FORMAT, productID, AMAZON_PARTNER_ID[(int)version], AMAZON_DOMAINS[(int)version] );
	}
}
