// Stand-in for the Unity engine's WWWForm: a real multipart/form-data body built from the parts added.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class WWWForm
	{
		readonly string m_Boundary = "----form-" + System.Guid.NewGuid().ToString("N");
		readonly List<byte[]> m_Parts = new List<byte[]>();

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			StringBuilder head = new StringBuilder();
			head.Append("--").Append(m_Boundary).Append("\r\n");
			head.Append("Content-Disposition: form-data; name=\"").Append(fieldName).Append("\"; filename=\"").Append(fileName ?? fieldName).Append("\"\r\n");
			head.Append("Content-Type: ").Append(mimeType ?? "application/octet-stream").Append("\r\n\r\n");
			using (MemoryStream part = new MemoryStream())
			{
				byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
				part.Write(headBytes, 0, headBytes.Length);
				part.Write(contents ?? new byte[0], 0, contents != null ? contents.Length : 0);
				part.Write(new byte[] { 13, 10 }, 0, 2);
				m_Parts.Add(part.ToArray());
			}
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				// With no part added the header still names multipart/form-data, unlike Unity,
				// which sends application/x-www-form-urlencoded for a form that holds no binary
				// data.
				result["Content-Type"] = "multipart/form-data; boundary=\"" + m_Boundary + "\"";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				using (MemoryStream body = new MemoryStream())
				{
					foreach (byte[] part in m_Parts)
					{
						body.Write(part, 0, part.Length);
					}
					byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
					body.Write(end, 0, end.Length);
					return body.ToArray();
				}
			}
		}
	}
}
