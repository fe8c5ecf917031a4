using UnityEngine;

/// <summary>
/// The product component of a bundle's prefab. A bundle holds no content of its own: its items are
/// the products listed in its BargainInfo, each downloaded as its own DLC.
/// </summary>
[DisallowMultipleComponent]
public class Bargain : ProductBase
{
	[SerializeField]
	private BargainInfo m_BargainInfo;

	public override ProductInfo ProductInfo { get { return m_BargainInfo; } }
}
