// Stand-in for the Unity engine's Texture2D: pixels kept in a real Color array (blank until set), JPEG
// encoding for real (through SkiaSharp); nothing is drawn. A placeholder for art that isn't here is one of these.
using System;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height);
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		public override int width
		{
			get { return base.width; }
			set { throw new NotSupportedException("Texture2D.width can't be set; make a new texture."); }
		}

		public override int height
		{
			get { return base.height; }
			set { throw new NotSupportedException("Texture2D.height can't be set; make a new texture."); }
		}

		void Allocate(int w, int h)
		{
			base.width = Math.Max(0, w);
			base.height = Math.Max(0, h);
			m_Pixels = new Color[base.width * base.height];
		}

		void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < base.width && y < base.height)
			{
				m_Pixels[y * base.width + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available.");
			}
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void Apply()
		{
		}

		// Nothing is ever drawn, so what is read from the screen or a render texture is black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					SetPixel(destX + i, destY + j, Color.black);
				}
			}
		}

		// Encoded by SkiaSharp; the pixels' rows run bottom up, an image's top down.
		public byte[] EncodeToJPG(int quality)
		{
			using (SKBitmap bitmap = new SKBitmap(base.width, base.height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
			{
				for (int y = 0; y < base.height; y++)
				{
					for (int x = 0; x < base.width; x++)
					{
						Color32 c = m_Pixels[(base.height - 1 - y) * base.width + x];
						bitmap.SetPixel(x, y, new SKColor(c.r, c.g, c.b, c.a));
					}
				}
				using (SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
				{
					return data.ToArray();
				}
			}
		}

		// The width and height a PNG or JPEG file's header gives, for a placeholder of that size.
		internal static bool ReadImageSize(string file, out int width, out int height)
		{
			width = height = 0;
			try
			{
				byte[] b = File.ReadAllBytes(file);
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47)
				{
					width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
					height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
					return width > 0 && height > 0;
				}
				if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
				{
					int i = 2;
					while (i + 9 < b.Length && b[i] == 0xFF)
					{
						byte marker = b[i + 1];
						int length = (b[i + 2] << 8) | b[i + 3];
						if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						{
							height = (b[i + 5] << 8) | b[i + 6];
							width = (b[i + 7] << 8) | b[i + 8];
							return width > 0 && height > 0;
						}
						i += 2 + length;
					}
				}
			}
			catch (IOException)
			{
			}
			return false;
		}
	}
}
