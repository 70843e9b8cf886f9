// Stand-in for the Unity engine's WWW: a real request through .NET's HttpClient (a file:// address is
// read from disk, and a file: address with a relative path, as "file:S3/x", from beside the program, where
// Resources/ is), started when the WWW is made and finished on a worker thread; a coroutine that yields it
// waits until isDone. A POST when there is data to send, else a GET; the headers given are sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient();

		volatile bool m_IsDone;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
			: this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public override bool keepWaiting
		{
			get { return !m_IsDone; }
		}

		// What came back (empty until done).
		public byte[] bytes
		{
			get { return m_IsDone ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		// Null when the request succeeded; else what went wrong, as "404 Not Found" for an HTTP status.
		public string error
		{
			get { return m_IsDone ? m_Error : null; }
		}

		async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (address.StartsWith("file:") && !address.StartsWith("file:/"))
				{
					string path = address.Substring(5).Split('?')[0];
					m_Bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, path));
					return;
				}
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(header.Key);
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!response.IsSuccessStatusCode)
						{
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_Error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				m_IsDone = true;
			}
		}
	}
}
