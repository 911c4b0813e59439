// Stand-in for the saveme.php web server the saveme library posts to: a small HTTP server on this machine that stores
// what is posted to /saveme.php (action=save, filename, data, with the right privateKey) and serves it back at /<filename>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class SavemeServer : IDisposable {
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, string> files = new Dictionary<string, string>();
	readonly string privateKey;
	public string Url { get; private set; }

	public SavemeServer(int port, string privateKey) {
		this.privateKey = privateKey;
		Url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve() {
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { return; }
			int status = 200;
			string body = "";
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			if (ctx.Request.HttpMethod == "POST" && path == "saveme.php") {
				Dictionary<string, string> form = ReadForm(ctx.Request);
				if (Field(form, "privateKey") != privateKey) status = 403;
				else if (Field(form, "action") != "save" || Field(form, "filename") == "") status = 400;
				else lock (files) files[form["filename"]] = Field(form, "data");
			} else {
				lock (files) if (!files.TryGetValue(Uri.UnescapeDataString(path), out body)) { status = 404; body = ""; }
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	static string Field(Dictionary<string, string> form, string name) {
		string v;
		return form.TryGetValue(name, out v) ? v : "";
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest req) {
		var form = new Dictionary<string, string>();
		string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
		string type = req.ContentType ?? "";
		if (type.StartsWith("multipart/form-data")) {
			string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
			foreach (string part in text.Split(boundary)) {
				int nameAt = part.IndexOf("name=\"");
				int bodyAt = part.IndexOf("\r\n\r\n");
				if (nameAt < 0 || bodyAt < 0) continue;
				string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
				string value = part.Substring(bodyAt + 4);
				form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
		} else {
			foreach (string pair in text.Split('&')) {
				int eq = pair.IndexOf('=');
				if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		return form;
	}

	public void Dispose() {
		listener.Stop();
		listener.Close();
	}
}
