/// <summary>
/// The shop and download errors that GuiFrontendTelrotro.ShowError puts up; None shows nothing.
/// </summary>
public enum E_Error
{
	None,
	BundleNotCompatible,
	BuyIapFailed,
	HostNotResovled,
	ShopNotInitializedYet,
	FileNotFound,
	Undefined
}
