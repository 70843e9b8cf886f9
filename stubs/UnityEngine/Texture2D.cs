// Stand-in for the Unity engine's Texture2D: pixels kept in a real Color array (blank until set), PNG
// encoding for real; nothing is drawn. A placeholder for art that isn't here is one of these.
using System;
using System.IO;
using System.IO.Compression;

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
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public override int width
		{
			get { return base.width; }
			set { throw new NotSupportedException("Texture2D.width can't be set; use Resize."); }
		}

		public override int height
		{
			get { return base.height; }
			set { throw new NotSupportedException("Texture2D.height can't be set; use Resize."); }
		}

		void Allocate(int w, int h)
		{
			base.width = Math.Max(0, w);
			base.height = Math.Max(0, h);
			m_Pixels = new Color[base.width * base.height];
		}

		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0)
			{
				return Color.clear;
			}
			x = Wrap(x, base.width);
			y = Wrap(y, base.height);
			return m_Pixels[y * base.width + x];
		}

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				v %= size;
				return v < 0 ? v + size : v;
			}
			return v < 0 ? 0 : v >= size ? size - 1 : v;
		}

		public void SetPixel(int x, int y, Color color)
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

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available.");
			}
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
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

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public byte[] EncodeToPNG()
		{
			int w = base.width, h = base.height;
			byte[] raw = new byte[h * (w * 4 + 1)];
			int o = 0;
			for (int y = h - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color c = m_Pixels[y * w + x];
					raw[o++] = ToByte(c.r);
					raw[o++] = ToByte(c.g);
					raw[o++] = ToByte(c.b);
					raw[o++] = ToByte(c.a);
				}
			}
			byte[] compressed;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
				{
					z.Write(raw, 0, raw.Length);
				}
				compressed = ms.ToArray();
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				byte[] header = new byte[13];
				PutInt(header, 0, w);
				PutInt(header, 4, h);
				header[8] = 8;
				header[9] = 6;
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		// The stand-in has no JPEG encoder: the picture comes out as a PNG, whatever the quality asked.
		public byte[] EncodeToJPG(int quality)
		{
			return EncodeToPNG();
		}

		public byte[] EncodeToJPG()
		{
			return EncodeToPNG();
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
		}

		static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++)
			{
				crc = Crc(crc, head[i]);
			}
			foreach (byte b in data)
			{
				crc = Crc(crc, b);
			}
			crc ^= 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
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
