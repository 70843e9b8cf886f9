// Stand-in helper (no Unity name): a baseline JPEG encoder for Texture2D.EncodeToJPG. YCbCr at full
// resolution, the usual quantization tables scaled by quality, and fixed-length Huffman codes (each
// table written into the file, so any decoder reads it).
using System;
using System.IO;

namespace UnityEngine
{
	internal static class JpegEncoder
	{
		static readonly int[] k_LumaQuant =
		{
			16, 11, 10, 16, 24, 40, 51, 61,
			12, 12, 14, 19, 26, 58, 60, 55,
			14, 13, 16, 24, 40, 57, 69, 56,
			14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77,
			24, 35, 55, 64, 81, 104, 113, 92,
			49, 64, 78, 87, 103, 121, 120, 101,
			72, 92, 95, 98, 112, 100, 103, 99
		};

		static readonly int[] k_ChromaQuant =
		{
			17, 18, 24, 47, 99, 99, 99, 99,
			18, 21, 26, 66, 99, 99, 99, 99,
			24, 26, 56, 99, 99, 99, 99, 99,
			47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99
		};

		// Position in the 8x8 block (row * 8 + column) of each zigzag index.
		static readonly int[] k_ZigZag = MakeZigZag();

		static int[] MakeZigZag()
		{
			int[] order = new int[64];
			int i = 0;
			for (int s = 0; s < 15; s++)
			{
				for (int k = 0; k <= s; k++)
				{
					int row = s % 2 == 0 ? s - k : k;
					int col = s - row;
					if (row < 8 && col < 8)
					{
						order[i++] = row * 8 + col;
					}
				}
			}
			return order;
		}

		// Fixed-length codes: DC symbols (sizes 0-11) in 4 bits, AC symbols (EOB, ZRL and every
		// run/size pair) in 8 bits.
		static readonly byte[] k_DcSymbols = MakeDcSymbols();
		static readonly byte[] k_AcSymbols = MakeAcSymbols();
		const int k_DcCodeLength = 4;
		const int k_AcCodeLength = 8;

		static byte[] MakeDcSymbols()
		{
			byte[] symbols = new byte[12];
			for (int i = 0; i < 12; i++)
			{
				symbols[i] = (byte)i;
			}
			return symbols;
		}

		static byte[] MakeAcSymbols()
		{
			byte[] symbols = new byte[162];
			int n = 0;
			symbols[n++] = 0x00;
			symbols[n++] = 0xF0;
			for (int run = 0; run < 16; run++)
			{
				for (int size = 1; size <= 10; size++)
				{
					symbols[n++] = (byte)((run << 4) | size);
				}
			}
			return symbols;
		}

		public static byte[] Encode(Color[] pixels, int width, int height, int quality)
		{
			quality = Math.Max(1, Math.Min(100, quality));
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[] lumaQ = Scale(k_LumaQuant, scale);
			int[] chromaQ = Scale(k_ChromaQuant, scale);
			int[] dcCode = new int[256];
			int[] acCode = new int[256];
			for (int i = 0; i < k_DcSymbols.Length; i++)
			{
				dcCode[k_DcSymbols[i]] = i;
			}
			for (int i = 0; i < k_AcSymbols.Length; i++)
			{
				acCode[k_AcSymbols[i]] = i;
			}

			using (MemoryStream ms = new MemoryStream())
			{
				Marker(ms, 0xD8);
				Segment(ms, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
				byte[] dqt = new byte[130];
				dqt[0] = 0;
				dqt[65] = 1;
				for (int i = 0; i < 64; i++)
				{
					dqt[1 + i] = (byte)lumaQ[k_ZigZag[i]];
					dqt[66 + i] = (byte)chromaQ[k_ZigZag[i]];
				}
				Segment(ms, 0xDB, dqt);
				Segment(ms, 0xC0, new byte[]
				{
					8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
					1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1
				});
				using (MemoryStream dht = new MemoryStream())
				{
					HuffmanTable(dht, 0x00, k_DcSymbols, k_DcCodeLength);
					HuffmanTable(dht, 0x10, k_AcSymbols, k_AcCodeLength);
					HuffmanTable(dht, 0x01, k_DcSymbols, k_DcCodeLength);
					HuffmanTable(dht, 0x11, k_AcSymbols, k_AcCodeLength);
					Segment(ms, 0xC4, dht.ToArray());
				}
				Segment(ms, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

				BitWriter bits = new BitWriter(ms);
				int[] previousDc = new int[3];
				float[] block = new float[64];
				int[] quantized = new int[64];
				for (int by = 0; by < height; by += 8)
				{
					for (int bx = 0; bx < width; bx += 8)
					{
						for (int component = 0; component < 3; component++)
						{
							for (int y = 0; y < 8; y++)
							{
								for (int x = 0; x < 8; x++)
								{
									// Rows run top to bottom in a JPEG; a texture's first row is its bottom.
									int px = Math.Min(bx + x, width - 1);
									int py = Math.Min(by + y, height - 1);
									Color c = pixels[(height - 1 - py) * width + px];
									float r = Clamp255(c.r), g = Clamp255(c.g), b = Clamp255(c.b);
									float v;
									if (component == 0)
									{
										v = 0.299f * r + 0.587f * g + 0.114f * b;
									}
									else if (component == 1)
									{
										v = -0.168736f * r - 0.331264f * g + 0.5f * b + 128f;
									}
									else
									{
										v = 0.5f * r - 0.418688f * g - 0.081312f * b + 128f;
									}
									block[y * 8 + x] = v - 128f;
								}
							}
							Quantize(block, component == 0 ? lumaQ : chromaQ, quantized);
							WriteBlock(bits, quantized, ref previousDc[component], dcCode, acCode);
						}
					}
				}
				bits.Flush();
				Marker(ms, 0xD9);
				return ms.ToArray();
			}
		}

		static float Clamp255(float f)
		{
			return Math.Max(0f, Math.Min(1f, f)) * 255f;
		}

		static int[] Scale(int[] table, int scale)
		{
			int[] result = new int[64];
			for (int i = 0; i < 64; i++)
			{
				result[i] = Math.Max(1, Math.Min(255, (table[i] * scale + 50) / 100));
			}
			return result;
		}

		// The 2-D DCT of the block, divided by the quantization table and rounded.
		static void Quantize(float[] block, int[] table, int[] output)
		{
			for (int v = 0; v < 8; v++)
			{
				for (int u = 0; u < 8; u++)
				{
					double sum = 0.0;
					for (int y = 0; y < 8; y++)
					{
						for (int x = 0; x < 8; x++)
						{
							sum += block[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16) * Math.Cos((2 * y + 1) * v * Math.PI / 16);
						}
					}
					double cu = u == 0 ? Math.Sqrt(0.5) : 1.0;
					double cv = v == 0 ? Math.Sqrt(0.5) : 1.0;
					double coefficient = 0.25 * cu * cv * sum;
					output[v * 8 + u] = (int)Math.Round(coefficient / table[v * 8 + u]);
				}
			}
		}

		static void WriteBlock(BitWriter bits, int[] q, ref int previousDc, int[] dcCode, int[] acCode)
		{
			int dc = q[0];
			int diff = dc - previousDc;
			previousDc = dc;
			int size = BitSize(diff);
			bits.Write(dcCode[size], k_DcCodeLength);
			bits.Write(Amplitude(diff, size), size);

			int run = 0;
			for (int i = 1; i < 64; i++)
			{
				int value = Math.Max(-1023, Math.Min(1023, q[k_ZigZag[i]]));
				if (value == 0)
				{
					run++;
					continue;
				}
				while (run > 15)
				{
					bits.Write(acCode[0xF0], k_AcCodeLength);
					run -= 16;
				}
				int s = BitSize(value);
				bits.Write(acCode[(run << 4) | s], k_AcCodeLength);
				bits.Write(Amplitude(value, s), s);
				run = 0;
			}
			if (run > 0)
			{
				bits.Write(acCode[0x00], k_AcCodeLength);
			}
		}

		static int BitSize(int value)
		{
			int a = Math.Abs(value);
			int size = 0;
			while (a > 0)
			{
				size++;
				a >>= 1;
			}
			return size;
		}

		// A value's bits as JPEG stores them: negatives as value - 1 in the low bits.
		static int Amplitude(int value, int size)
		{
			return value >= 0 ? value : value + (1 << size) - 1;
		}

		static void HuffmanTable(Stream s, byte classAndId, byte[] symbols, int codeLength)
		{
			s.WriteByte(classAndId);
			for (int length = 1; length <= 16; length++)
			{
				s.WriteByte(length == codeLength ? (byte)symbols.Length : (byte)0);
			}
			s.Write(symbols, 0, symbols.Length);
		}

		static void Marker(Stream s, byte marker)
		{
			s.WriteByte(0xFF);
			s.WriteByte(marker);
		}

		static void Segment(Stream s, byte marker, byte[] body)
		{
			Marker(s, marker);
			int length = body.Length + 2;
			s.WriteByte((byte)(length >> 8));
			s.WriteByte((byte)length);
			s.Write(body, 0, body.Length);
		}

		sealed class BitWriter
		{
			readonly Stream m_Stream;
			int m_Buffer;
			int m_Count;

			public BitWriter(Stream stream)
			{
				m_Stream = stream;
			}

			public void Write(int value, int count)
			{
				for (int i = count - 1; i >= 0; i--)
				{
					m_Buffer = (m_Buffer << 1) | ((value >> i) & 1);
					m_Count++;
					if (m_Count == 8)
					{
						Emit();
					}
				}
			}

			void Emit()
			{
				m_Stream.WriteByte((byte)m_Buffer);
				if (m_Buffer == 0xFF)
				{
					m_Stream.WriteByte(0);
				}
				m_Buffer = 0;
				m_Count = 0;
			}

			// Pads the last byte with ones.
			public void Flush()
			{
				while (m_Count != 0)
				{
					Write(1, 1);
				}
			}
		}
	}
}
