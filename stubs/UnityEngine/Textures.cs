// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, WebCamTexture and their enums (the engine is not here): written from the game's callers; pixels are real arrays, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	// Colour conversions of the pixel arrays (8 bits per channel, like the formats the game uses).
	static class PixelMath {
		internal static byte ToByte(float v) {
			if (!(v > 0f)) return 0;
			if (v >= 1f) return 255;
			return (byte)Math.Round(v * 255f);
		}
		internal static Color32 ToColor32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
		internal static Color ToColor(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		// Copies src (sw x sh) into dst (dw x dh), scaled by nearest sampling; both bottom row first.
		internal static void CopyScaled(Color32[] src, int sw, int sh, Color32[] dst, int dw, int dh) {
			if (dw <= 0 || dh <= 0) return;
			for (int y = 0; y < dh; y++) {
				int sy = sh <= 0 ? 0 : Math.Min(sh - 1, (int)((y + 0.5f) * sh / dh));
				for (int x = 0; x < dw; x++) {
					if (src == null || sw <= 0 || sh <= 0) { dst[y * dw + x] = new Color32(0, 0, 0, 0); continue; }
					int sx = Math.Min(sw - 1, (int)((x + 0.5f) * sw / dw));
					dst[y * dw + x] = src[sy * sw + sx];
				}
			}
		}
	}

	public class Texture : Object {
		internal int m_Width, m_Height;

		public virtual int width { get { return m_Width; } set { throw new Exception("Texture.width can not be set on " + GetType().Name); } }
		public virtual int height { get { return m_Height; } set { throw new Exception("Texture.height can not be set on " + GetType().Name); } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

		// The pixels (bottom row first, width * height) that Graphics.Blit and ReadPixels copy; null when blank.
		internal virtual Color32[] PixelData { get { return null; } }
	}

	public sealed class Texture2D : Texture {
		internal Color32[] m_Pixels;
		TextureFormat m_Format;
		bool m_Mipmap;

		// A blank placeholder texture (Resources).
		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions can not be negative");
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_Mipmap = mipmap;
			m_Pixels = new Color32[width * height];
			if (!HasAlpha(format)) for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i].a = 255;
		}

		public TextureFormat format { get { return m_Format; } }
		internal override Color32[] PixelData { get { return m_Pixels; } }

		static bool HasAlpha(TextureFormat f) { return f != TextureFormat.RGB24 && f != TextureFormat.RGB565 && f != TextureFormat.DXT1; }
		Color32 Store(Color32 c) { if (!HasAlpha(m_Format)) c.a = 255; return c; }

		int Wrap(int v, int size) {
			if (size <= 0) return 0;
			if (wrapMode == TextureWrapMode.Clamp) return v < 0 ? 0 : (v >= size ? size - 1 : v);
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixel(int x, int y) {
			if (m_Width == 0 || m_Height == 0) return new Color(0, 0, 0, 0);
			return PixelMath.ToColor(m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]);
		}
		public void SetPixel(int x, int y, Color color) {
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = Store(PixelMath.ToColor32(color));
		}

		public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
		/// <summary>
		/// The mip level is ignored here, so every level gives the full-size pixels, where Unity
		/// returns the smaller pixel array of the requested level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] res = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					res[j * blockWidth + i] = PixelMath.ToColor(m_Pixels[(y + j) * m_Width + x + i]);
			return res;
		}
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		/// <summary>
		/// The mip level is ignored here too, so this gives the full-size copy, where Unity returns
		/// the pixels of the requested level.
		/// </summary>
		public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
		/// <summary>
		/// This writes the full-size pixels whatever mip level is asked for, where Unity writes
		/// only into the requested level.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					m_Pixels[(y + j) * m_Width + x + i] = Store(PixelMath.ToColor32(colors[j * blockWidth + i]));
		}
		public void SetPixels32(Color32[] colors) {
			if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(colors[i]);
		}

		void CheckBlock(int x, int y, int w, int h) {
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + ") in " + m_Width + "x" + m_Height);
		}

		// The pixels live on the CPU side only: nothing to upload.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// Both flags are ignored and the texture stays readable, where Unity drops the CPU copy on
		/// makeNoLongerReadable so that later GetPixels calls throw.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height) { return Resize(width, height, m_Format, m_Mipmap); }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) {
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_Mipmap = hasMipMap;
			m_Pixels = new Color32[width * height];
			if (!HasAlpha(format)) for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i].a = 255;
			return true;
		}

		// Reads a rectangle of the active render target (RenderTexture.active, or the screen) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
			RenderTexture rt = RenderTexture.active ?? RenderTexture.ScreenTarget;
			Color32[] src = rt.Pixels;
			int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int j = 0; j < h; j++) {
				int sy = sy0 + j, dy = destY + j;
				if (sy < 0 || sy >= rt.height || dy < 0 || dy >= m_Height) continue;
				for (int i = 0; i < w; i++) {
					int sx = sx0 + i, dx = destX + i;
					if (sx < 0 || sx >= rt.width || dx < 0 || dx >= m_Width) continue;
					m_Pixels[dy * m_Width + dx] = Store(src[sy * rt.width + sx]);
				}
			}
		}

		// Decodes a PNG or JPG: the texture takes the image's size (PNG as ARGB32, JPG as RGB24).
		public bool LoadImage(byte[] data) {
			StbImageSharp.ImageResult img = null;
			try {
				if (data != null && data.Length > 0) img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception) { img = null; }
			if (img == null) {
				// An undecodable image leaves a small red "?" texture, as the player does.
				Resize(8, 8, TextureFormat.ARGB32, false);
				for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 0, 0, 255);
				return false;
			}
			bool jpg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
			Resize(img.Width, img.Height, jpg ? TextureFormat.RGB24 : TextureFormat.ARGB32, m_Mipmap);
			for (int y = 0; y < img.Height; y++) {
				int row = (img.Height - 1 - y) * img.Width * 4;
				for (int x = 0; x < img.Width; x++) {
					int o = row + x * 4;
					m_Pixels[y * img.Width + x] = Store(new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]));
				}
			}
			return true;
		}

		byte[] TopDownBytes(int comps) {
			byte[] res = new byte[m_Width * m_Height * comps];
			for (int y = 0; y < m_Height; y++) {
				int row = (m_Height - 1 - y) * m_Width * comps;
				for (int x = 0; x < m_Width; x++) {
					Color32 c = m_Pixels[y * m_Width + x];
					int o = row + x * comps;
					res[o] = c.r; res[o + 1] = c.g; res[o + 2] = c.b;
					if (comps == 4) res[o + 3] = c.a;
				}
			}
			return res;
		}

		public byte[] EncodeToPNG() {
			bool alpha = HasAlpha(m_Format);
			using (MemoryStream ms = new MemoryStream()) {
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(alpha ? 4 : 3), m_Width, m_Height,
					alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
				return ms.ToArray();
			}
		}
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality) {
			using (MemoryStream ms = new MemoryStream()) {
				new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Math.Max(1, Math.Min(100, quality)));
				return ms.ToArray();
			}
		}

		protected internal override Object CloneObject() {
			Texture2D t = (Texture2D)base.CloneObject();
			t.m_Pixels = (Color32[])m_Pixels.Clone();
			return t;
		}
	}

	public sealed class RenderTexture : Texture {
		static RenderTexture s_Active;
		static RenderTexture s_Screen;
		static readonly List<RenderTexture> s_FreeTemporary = new List<RenderTexture>();

		Color32[] m_Pixels;
		int m_Depth;
		RenderTextureFormat m_Format;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
			m_Format = format;
		}

		public override int width { get { return m_Width; } set { if (value != m_Width) { m_Width = value; m_Pixels = null; } } }
		public override int height { get { return m_Height; } set { if (value != m_Height) { m_Height = value; m_Pixels = null; } } }
		public int depth { get { return m_Depth; } }
		public RenderTextureFormat format { get { return m_Format; } }

		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

		// The screen as a render target (what a camera without a target texture draws to), sized to Screen.width x Screen.height.
		internal static RenderTexture ScreenTarget {
			get {
				int w = Math.Max(1, UnityEngine.Screen.width), h = Math.Max(1, UnityEngine.Screen.height);
				if (s_Screen == null) s_Screen = new RenderTexture(w, h, 24) { name = "Screen" };
				s_Screen.width = w;
				s_Screen.height = h;
				return s_Screen;
			}
		}

		// The pixel buffer; a render target that is used while not created is created, as the player does.
		internal Color32[] Pixels {
			get {
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)];
				return m_Pixels;
			}
		}
		internal override Color32[] PixelData { get { return Pixels; } }

		internal void Clear(Color color) {
			Color32[] px = Pixels;
			Color32 c = PixelMath.ToColor32(color);
			for (int i = 0; i < px.Length; i++) px[i] = c;
		}

		public bool Create() { Color32[] px = Pixels; return true; }
		public void Release() { m_Pixels = null; }
		public bool IsCreated() { return m_Pixels != null; }

		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
			for (int i = 0; i < s_FreeTemporary.Count; i++) {
				RenderTexture rt = s_FreeTemporary[i];
				if (rt == null) { s_FreeTemporary.RemoveAt(i--); continue; }
				if (rt.m_Width == width && rt.m_Height == height && rt.m_Depth == depthBuffer && rt.m_Format == format) {
					s_FreeTemporary.RemoveAt(i);
					return rt;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
		}
		/// <summary>
		/// A released buffer waits in the free list until a matching GetTemporary or its
		/// destruction takes it. Unity also frees temporaries left unused for a few frames, which
		/// this stub never does.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) {
			if (temp != null && !s_FreeTemporary.Contains(temp)) s_FreeTemporary.Add(temp);
		}

		protected internal override Object CloneObject() {
			RenderTexture t = (RenderTexture)base.CloneObject();
			t.m_Pixels = null;
			return t;
		}

		protected internal override void OnEngineDestroy() {
			m_Pixels = null;
			if (s_Active == this) s_Active = null;
			s_FreeTemporary.Remove(this);
		}
	}

	public struct WebCamDevice {
		internal string m_Name;
		public string name { get { return m_Name; } }
	}

	// A desktop player with no camera attached: no devices; a texture made anyway stays blank.
	public sealed class WebCamTexture : Texture {
		bool m_Playing;

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) {
			this.requestedWidth = requestedWidth;
			this.requestedHeight = requestedHeight;
			m_Width = 16;
			m_Height = 16;
		}

		public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
		public int requestedWidth { get; set; }
		public int requestedHeight { get; set; }
		public bool isPlaying { get { return m_Playing; } }
		public bool didUpdateThisFrame { get { return false; } }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
	}
}
