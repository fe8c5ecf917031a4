using UnityEngine;

/// <summary>
/// Reading render textures back and colour maths.
/// </summary>
public static class RenderUtils
{
	/// <summary>
	/// The pixels of a block of the render texture, row by row from the bottom.
	/// </summary>
	public static Color[] GetPixels(RenderTexture texture, int x, int y, int width, int height, bool mipmap)
	{
		Texture2D copy = new Texture2D(width, height, TextureFormat.RGBA32, mipmap);
		ReadInto(texture, new Rect(x, y, width, height), copy);
		Color[] pixels = copy.GetPixels();
		Object.Destroy(copy);
		return pixels;
	}

	public static void RenderTextureToTexture2D(RenderTexture source, Texture2D destination)
	{
		ReadInto(source, new Rect(0, 0, source.width, source.height), destination);
	}

	public static byte[] RenderTextureToPngImage(RenderTexture texture)
	{
		Texture2D copy = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
		RenderTextureToTexture2D(texture, copy);
		byte[] bytes = copy.EncodeToPNG();
		Object.Destroy(copy);
		return bytes;
	}

	public static byte[] RenderTextureToJpegImage(RenderTexture texture, int quality)
	{
		Texture2D copy = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
		RenderTextureToTexture2D(texture, copy);
		byte[] bytes = copy.EncodeToJPG(quality);
		Object.Destroy(copy);
		return bytes;
	}

	/// <summary>
	/// Hue in degrees (0..360), saturation and lightness in 0..1.
	/// </summary>
	public static void RGBtoHSL(Color color, out float h, out float s, out float l)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;

		l = (max + min) * 0.5f;
		if (delta <= 0.0f)
		{
			h = 0.0f;
			s = 0.0f;
			return;
		}

		s = (l < 0.5f) ? delta / (max + min) : delta / (2.0f - max - min);

		if (max == color.r)
			h = (color.g - color.b) / delta + (color.g < color.b ? 6.0f : 0.0f);
		else if (max == color.g)
			h = (color.b - color.r) / delta + 2.0f;
		else
			h = (color.r - color.g) / delta + 4.0f;
		h *= 60.0f;
	}

	/// <summary>
	/// Copies the block of the source into the destination's lower left corner; the active render
	/// texture is put back afterwards.
	/// </summary>
	private static void ReadInto(RenderTexture source, Rect block, Texture2D destination)
	{
		RenderTexture active = RenderTexture.active;
		RenderTexture.active = source;
		destination.ReadPixels(block, 0, 0);
		destination.Apply();
		RenderTexture.active = active;
	}
}
