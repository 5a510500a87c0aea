// Stand-in for the game engine's WWW and WWWForm (UnityEngine): http and https through HttpClient,
// file:// from disk, in the background while the frames go on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient http = new HttpClient();
		readonly Task task;
		byte[] data;
		string failure;
		long received, length = -1;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) { task = Task.Run(() => Fetch(url, form)); }

		async Task Fetch(string url, WWWForm form) {
			try {
				if (url.StartsWith("file://")) { data = File.ReadAllBytes(url.Substring(7)); return; }
				var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) request.Content = form.Content();
				using HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
				if (!response.IsSuccessStatusCode) { failure = (int)response.StatusCode + " " + response.ReasonPhrase; return; }
				length = response.Content.Headers.ContentLength ?? -1;
				using Stream stream = await response.Content.ReadAsStreamAsync();
				var buffer = new MemoryStream();
				var chunk = new byte[16384];
				for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0; received += n) buffer.Write(chunk, 0, n);
				data = buffer.ToArray();
			} catch (HttpRequestException e) {
				failure = "Cannot connect to destination host: " + e.Message;
			} catch (Exception e) {
				failure = e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1 : length > 0 ? (float)received / length : 0; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Always a new 2 by 2 texture that only holds the undecoded bytes, through the stub's
		/// LoadImage; Unity's textureNonReadable decodes the downloaded image.
		/// </summary>
		public Texture2D textureNonReadable { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
	}

	public class WWWForm {
		readonly List<Tuple<string, byte[], string, string>> parts = new List<Tuple<string, byte[], string, string>>();
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) {
			parts.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
		}
		internal HttpContent Content() {
			var form = new MultipartFormDataContent();
			foreach (var p in parts) {
				var c = new ByteArrayContent(p.Item2 ?? new byte[0]);
				c.Headers.ContentType = MediaTypeHeaderValue.Parse(p.Item4);
				form.Add(c, p.Item1, p.Item3);
			}
			return form;
		}
	}
}
