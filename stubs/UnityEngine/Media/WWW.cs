// Stand-in for the Unity 4 engine's WWW and WWWForm: real HTTP (or file://) on a background task (written for this project from the game's calls).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public byte[] data {
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => System.Uri.EscapeDataString(f.Key) + "=" + System.Uri.EscapeDataString(f.Value)))); }
		}
		public Dictionary<string, string> headers {
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	// `yield return www` waits until the request is done
	public class WWW : YieldInstruction {
		static readonly HttpClient client = new HttpClient();
		public readonly string url;
		volatile bool done;
		byte[] body;
		string err;
		long got, total = -1;

		public WWW(string url) : this(url, null, null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}
		WWW(string url, byte[] post, Dictionary<string, string> headers) {
			this.url = url;
			Task.Run(async () => {
				try {
					if(url.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase)) {
						byte[] b = File.ReadAllBytes(new System.Uri(url).LocalPath);
						total = got = b.Length;
						body = b;
					}
					else await Fetch(post, headers);
				}
				catch(System.Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
				done = true;
			});
		}
		async Task Fetch(byte[] post, Dictionary<string, string> headers) {
			HttpRequestMessage req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, url);
			if(post != null) {
				req.Content = new ByteArrayContent(post);
				foreach(var hd in headers) req.Content.Headers.TryAddWithoutValidation(hd.Key, hd.Value);
			}
			using(HttpResponseMessage resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
			using(Stream s = await resp.Content.ReadAsStreamAsync()) {
				total = resp.Content.Headers.ContentLength ?? -1;
				MemoryStream ms = new MemoryStream();
				byte[] buf = new byte[16384];
				int n;
				while((n = await s.ReadAsync(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); got += n; }
				body = ms.ToArray();
				if(!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
		}

		public float progress { get { return done ? 1f : total > 0 ? (float)got / total : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }
		public string text {
			get {
				using(StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd();
			}
		}
		protected internal override bool keepWaiting { get { return !done; } }
	}
}
