using UnityEngine;

public static class TransformExtension
{
	/// <summary>
	/// The first descendant of that name, depth first in child order; null when there is none.
	/// </summary>
	public static Transform FindChildByName(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = child.FindChildByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
