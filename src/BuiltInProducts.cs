using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The products shipped inside the game rather than downloaded: the prefab names under
/// Resources/BuiltInProducts/, as the scene lists them (the player can't list a Resources folder).
/// </summary>
public sealed class BuiltInProducts : SingletonMonoBehaviourPersistent<BuiltInProducts>
{
	[SerializeField]
	private List<string> m_ProductNames = new List<string>();

	public List<string> productNames { get { return m_ProductNames; } }

	/// <summary>
	/// Whether the product whose main asset (the prefab) has this name ships with the game.
	/// </summary>
	public bool ContainsModel(string mainAssetName)
	{
		return !string.IsNullOrEmpty(mainAssetName) && m_ProductNames.Contains(mainAssetName);
	}
}
