// Stand-in for the Unity engine's TextAsset: a data file's text and bytes, as Resources loads it.
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes ?? new byte[0];
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		// The text, read as UTF-8 with any byte order mark dropped.
		public string text
		{
			get
			{
				int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
