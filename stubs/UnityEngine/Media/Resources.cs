// Stand-in for the Unity 4 engine's Resources and TextAsset: assets read from a folder on disk (written for this project from the game's calls).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public string text {
			get {
				using(StreamReader r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd();
			}
		}
	}

	public static class Resources {
		// the resource folder (set by the host); Load("a/b") reads <folder>/a/b.<ext>
		public static string folder = Path.GetFullPath("Resources");
		static string[] exts = { ".txt", ".bytes", ".xml", ".json", ".csv", ".png", ".jpg" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) {
			foreach(string ext in exts) {
				bool image = ext == ".png" || ext == ".jpg";
				string f = Find(Path.Combine(folder, path + ext));
				if(f == null) continue;
				Object o;
				if(cache.TryGetValue(f, out o) && o != null) return o;
				byte[] b = File.ReadAllBytes(f);
				if(image) {
					Texture2D t = new Texture2D(2, 2);
					if(!t.LoadImage(b)) continue;
					o = t;
				}
				else o = new TextAsset(b);
				o.name = Path.GetFileNameWithoutExtension(f);
				return cache[f] = o;
			}
			return null;
		}
		// the file, or one whose name differs only in case
		static string Find(string f) {
			if(File.Exists(f)) return f;
			string d = Path.GetDirectoryName(f), n = Path.GetFileName(f);
			if(!Directory.Exists(d)) return null;
			foreach(string c in Directory.EnumerateFiles(d))
				if(string.Equals(Path.GetFileName(c), n, System.StringComparison.OrdinalIgnoreCase)) return c;
			return null;
		}
		public static void UnloadAsset(Object assetToUnload) {
			List<string> keys = new List<string>();
			foreach(var kv in cache) if(ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
			foreach(string k in keys) cache.Remove(k);
		}
		public static void UnloadUnusedAssets() { cache.Clear(); }
	}
}
