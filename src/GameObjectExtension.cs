using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// The first T on the object itself or, going up, on its nearest ancestor; null when there is
	/// none.
	/// </summary>
	public static T GetFirstComponentUpward<T>(this GameObject gameObject) where T : Component
	{
		for (Transform transform = gameObject.transform; transform != null; transform = transform.parent)
		{
			T component = transform.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}
