using UnityEngine;

/// <summary>
/// One photo effect as an entry of the effects list. m_Material is the list image's material made
/// for this entry (it shows the effect's icon render).
/// </summary>
public class ItemPhotoEffect
{
	public Material m_Material = null;

	public ItemPhotoEffect(PhotoEffectBase photoEffect)
	{
		this.photoEffect = photoEffect;
	}

	public PhotoEffectBase photoEffect { get; private set; }
}
