/// <summary>
/// Where a product under the scene root comes from: a model cooked into the scene or the
/// resources, or the wrapper of a downloadable bundle.
/// </summary>
public enum E_ModelNature
{
	Unknown,
	CookedIn,
	Downloadable
}
