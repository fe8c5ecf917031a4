/// <summary>
/// The names of the scenes the game loads.
/// </summary>
public static class SceneEnum
{
	// The main menu with the box of the current model, the shop and the collection.
	public const string hub = "hub";
	// The workbench, where a model kit is assembled, painted and photographed.
	public const string dlc = "dlc";
	// A model kit to play with opens on the workbench.
	public const string playground = dlc;
	public const string shelf = "shelf";
}
