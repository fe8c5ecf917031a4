using UnityEngine;

/// <summary>
/// One photo frame as an entry of the frames list. m_Material is the list image's material made
/// for this entry by its renderer (it shows the frame's icon render).
/// </summary>
public class ItemPhotoBorder
{
	public Material m_Material = null;

	public ItemPhotoBorder(PhotoBorderBase photoBorder)
	{
		this.photoBorder = photoBorder;
	}

	public PhotoBorderBase photoBorder { get; private set; }
}
