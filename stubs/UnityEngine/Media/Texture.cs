// Stand-in for the Unity 4 engine's Texture, Texture2D, TextureFormat and Cursor (written for this project from the game's calls).
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	// the two formats the game names; ARGB32 comes first, so a format never set reads as ARGB32
	public enum TextureFormat { ARGB32, RGBA32 }

	public class Texture : Object {
		protected int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// pixels as 8-bit colours, row 0 at the bottom as in Unity
	public class Texture2D : Texture {
		Color[] px;
		bool dirty;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.format = format;
			Reset(width, height);
		}
		void Reset(int width, int height) {
			w = Mathf.Max(width, 1); h = Mathf.Max(height, 1);
			px = new Color[w * h];
			for(int i = 0; i < px.Length; i++) px[i] = Fix(new Color(0f, 0f, 0f, 0f));
		}
		static float Q(float v) { return B(v) / 255f; }
		static Color Fix(Color c) { return new Color(Q(c.r), Q(c.g), Q(c.b), Q(c.a)); }

		public Color GetPixel(int x, int y) { return px[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
		public Color[] GetPixels(int miplevel = 0) { return (Color[])px.Clone(); }
		public void SetPixels(Color[] colors, int miplevel = 0) {
			if(colors == null || colors.Length != px.Length) throw new System.ArgumentException("SetPixels: the array must hold width*height colours");
			for(int i = 0; i < px.Length; i++) px[i] = Fix(colors[i]);
			dirty = true;
		}
		// bilinear filtering between texel centres, clamped at the edges
		public Color GetPixelBilinear(float u, float v) {
			float x = u * w - 0.5f, y = v * h - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color lo = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color hi = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(lo, hi, fy);
		}
		public void Apply() { dirty = false; }

		public byte[] EncodeToPNG() {
			byte[] raw = new byte[w * h * 4];
			for(int y = 0; y < h; y++)
				for(int x = 0; x < w; x++) {
					Color c = px[(h - 1 - y) * w + x];
					int i = (y * w + x) * 4;
					raw[i] = B(c.r); raw[i + 1] = B(c.g); raw[i + 2] = B(c.b); raw[i + 3] = B(c.a);
				}
			using(MemoryStream ms = new MemoryStream()) {
				new ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
		static byte B(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }

		// loads PNG or JPG data, resizing the texture to the image
		public bool LoadImage(byte[] data) {
			ImageResult img;
			try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch(System.Exception) { return false; }
			if(img == null) return false;
			Reset(img.Width, img.Height);
			for(int y = 0; y < h; y++)
				for(int x = 0; x < w; x++) {
					int i = (y * w + x) * 4;
					byte[] d = img.Data;
					px[(h - 1 - y) * w + x] = Fix(new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f));
				}
			dirty = true;
			return true;
		}
	}

	public enum CursorMode { Auto }

	public static class Cursor {
		public static Texture2D current { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
	}
}
