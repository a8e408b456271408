// Stand-in for the Unity engine's WWW and WWWForm: the request runs to completion inside the
// constructor (GET, or POST with the given headers); file:// URLs read local files.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public byte[] bytes { get; private set; } = new byte[0];
		/// <summary>Null on success; the message of a failed connection or HTTP error status.</summary>
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		/// <summary>POSTs postData (form-encoded unless the headers give a Content-Type).</summary>
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else
					Send(url, postData, headers);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}

		void Send(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString();
					if (request.Content != null && key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(key);
						request.Content.Headers.TryAddWithoutValidation(key, Convert.ToString(h.Value));
					}
					else
						request.Headers.TryAddWithoutValidation(key, Convert.ToString(h.Value));
				}
			using (HttpResponseMessage response = client.Send(request))
			using (MemoryStream body = new MemoryStream())
			{
				response.Content.ReadAsStream().CopyTo(body);
				bytes = body.ToArray();
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}

		public string text
		{
			get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); }
		}

		/// <summary>A new texture decoded from the response.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		public void Dispose()
		{
		}

		/// <summary>URL-encodes s; spaces become '+'.</summary>
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}

	public sealed class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0)
				fields.Append('&');
			fields.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		/// <summary>The fields as application/x-www-form-urlencoded.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(fields.ToString()); }
		}

		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
