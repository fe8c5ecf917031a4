/*
 * Base component for any product that can report its ProductInfo.
 */
using UnityEngine;

public abstract class ProductBase : MonoBehaviour, IProductInfoProvider
{
	public abstract ProductInfo ProductInfo { get; } 
}
