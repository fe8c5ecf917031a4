using UnityEngine;

/// <summary>
/// One sticker as an entry of the stickers list: its thumbnail is a rectangle (GuiMapping) of an
/// atlas texture (GuiTexture). GuiMaterial is the material the list renderers make for the atlas
/// once and keep here.
/// </summary>
public class ItemSticker
{
	public ItemSticker(Texture guiTexture, Rect guiMapping, int nameId, bool showSeparator)
	{
		GuiTexture = guiTexture;
		GuiMapping = guiMapping;
		NameId = nameId;
		ShowSeparator = showSeparator;
	}

	public Texture GuiTexture { get; private set; }

	public Material GuiMaterial { get; set; }

	public Rect GuiMapping { get; private set; }

	public int NameId { get; private set; }

	public bool ShowSeparator { get; private set; }
}
