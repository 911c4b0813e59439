// Stand-in for the CML data library's tables (CML) and nodes (cmlData) (written for this project from the game's calls).
// Text format, one node per line (blank lines and lines starting with "//" are skipped):
//   [id]<type>; name=value; name=value
// "[id]" is optional: ToString(true) writes it, ParseFile puts the node back at that index (ids are always the node's index).
// A node's type is its key; fields keep their order; a value runs from the first '=' to the next unescaped ';' (or the
// line's end) and is kept whole, spaces, '=', ',', '>', '@', '#' included. Escapes with '\': "\\" backslash, "\;" ';',
// "\n" newline, "\r" carriage return, "\=" '=' (in names), "\>" '>' (in types); any other "\c" is c.
// Tables loaded from data files start with the node "<CML Header>", which the loader waits for and removes;
// ToString writes the nodes the table holds, in order, and adds none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class CML : IEnumerable<cmlData> {
	protected List<cmlData> nodes = new List<cmlData>();
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public CML() {}
	// The game passes string.Empty: an empty table; other text is parsed as ParseFile does.
	public CML(string text) { ParseFile(text); }

	public int Count { get { return nodes.Count; } }
	public cmlData this[int i] { get { return nodes[i]; } }
	public List<cmlData> Elements { get { return nodes; } }

	public IEnumerator<cmlData> GetEnumerator() {
		for (int i = 0; i < nodes.Count; i++) yield return nodes[i];
	}
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	// Reads the named text resource; the data files are plain text, so `encrypted` changes nothing.
	public bool LoadFile(string resourceName, bool encrypted) {
		TextAsset ta = Resources.Load(resourceName) as TextAsset;
		if (ta == null) {
			Debug.LogError("no data file " + resourceName + " among the resources");
			return false;
		}
		ParseFile(ta.text);
		return true;
	}

	// Replaces the table's content with the nodes written in text.
	public void ParseFile(string text) {
		var read = new List<KeyValuePair<int, cmlData>>();
		if (text != null) {
			foreach (string raw in text.Split('\n')) {
				string line = raw.TrimEnd('\r').TrimStart('\uFEFF', ' ', '\t');
				if (line.Length == 0 || line.StartsWith("//")) continue;
				int id = read.Count;
				if (line[0] == '[') {
					int close = line.IndexOf(']');
					if (close > 0 && int.TryParse(line.Substring(1, close - 1), NumberStyles.Integer, inv, out id)) line = line.Substring(close + 1).TrimStart();
					else id = read.Count;
				}
				cmlData d = ParseLine(line);
				if (d != null) read.Add(new KeyValuePair<int, cmlData>(id, d));
			}
		}
		nodes = read.OrderBy(p => p.Key).Select(p => p.Value).ToList();
		Renumber(0);
	}

	static cmlData ParseLine(string line) {
		if (line.Length == 0 || line[0] != '<') return null;
		int end = FindUnescaped(line, '>', 1);
		if (end < 0) return null;
		cmlData d = new cmlData(0);
		d.data_type = Unescape(line.Substring(1, end - 1));
		int pos = end + 1;
		while (pos < line.Length) {
			int semi = FindUnescaped(line, ';', pos);
			if (semi < 0) semi = line.Length;
			string part = line.Substring(pos, semi - pos);
			pos = semi + 1;
			if (part.Trim().Length == 0) continue;
			int eq = FindUnescaped(part, '=', 0);
			if (eq < 0) d.Set(Unescape(part).Trim(), string.Empty);
			else d.Set(Unescape(part.Substring(0, eq)).Trim(), Unescape(part.Substring(eq + 1)));
		}
		return d;
	}

	static int FindUnescaped(string s, char c, int from) {
		for (int i = from; i < s.Length; i++) {
			if (s[i] == '\\') i++;
			else if (s[i] == c) return i;
		}
		return -1;
	}

	static string Unescape(string s) {
		if (s.IndexOf('\\') < 0) return s;
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) {
				c = s[++i];
				if (c == 'n') c = '\n';
				else if (c == 'r') c = '\r';
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	static string Escape(string s, string special) {
		StringBuilder sb = new StringBuilder(s.Length + 8);
		foreach (char c in s) {
			if (c == '\n') sb.Append("\\n");
			else if (c == '\r') sb.Append("\\r");
			else if (c == '\\' || c == ';' || special.IndexOf(c) >= 0) sb.Append('\\').Append(c);
			else sb.Append(c);
		}
		return sb.ToString();
	}

	// keepIds writes each node's id as "[id]" so that ParseFile puts it back at the same index.
	public string ToString(bool keepIds) {
		StringBuilder sb = new StringBuilder();
		foreach (cmlData d in nodes) {
			if (keepIds) sb.Append('[').Append(d.ID.ToString(inv)).Append(']');
			sb.Append('<').Append(Escape(d.data_type ?? string.Empty, ">")).Append('>');
			foreach (KeyValuePair<string, string> f in d.Fields) sb.Append("; ").Append(Escape(f.Key, "=")).Append('=').Append(Escape(f.Value, string.Empty));
			sb.Append('\n');
		}
		return sb.ToString();
	}

	// Every node whose field equals value; the game always asks for an exact match, so `exact` changes nothing.
	public List<cmlData> DataWithField(string field, string value) { return DataWithField(field, value, true); }
	public List<cmlData> DataWithField(string field, string value, bool exact) {
		List<cmlData> res = new List<cmlData>();
		foreach (cmlData d in nodes) if (d.String(field) == value) res.Add(d);
		return res;
	}

	public cmlData GetFirstNodeOfType(string type) {
		int i = GetFirstNodeOfTypei(type);
		return i < 0 ? null : nodes[i];
	}
	public int GetFirstNodeOfTypei(string type) {
		for (int i = 0; i < nodes.Count; i++) if (nodes[i].data_type == type) return i;
		return -1;
	}
	public bool ContainsANodeOfType(string type) { return GetFirstNodeOfTypei(type) >= 0; }

	// Removes the node at index; an index out of range (such as -1 for a missing node) removes nothing.
	public bool RemoveNode(int index) {
		if (index < 0 || index >= nodes.Count) return false;
		nodes.RemoveAt(index);
		Renumber(index);
		return true;
	}

	protected cmlData AddNode(string type) {
		cmlData d = new cmlData(nodes.Count);
		d.data_type = type;
		nodes.Add(d);
		return d;
	}

	void Renumber(int from) {
		for (int i = from; i < nodes.Count; i++) nodes[i].ID = i;
	}
}

public class cmlData {
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	readonly OrderedDictionary<string, string> fields = new OrderedDictionary<string, string>();
	public string data_type = string.Empty;

	public cmlData(int id) { ID = id; }

	public int ID { get; internal set; }
	internal IEnumerable<KeyValuePair<string, string>> Fields { get { return fields; } }

	public string String(string field) {
		string v;
		return field != null && fields.TryGetValue(field, out v) ? v : string.Empty;
	}

	public int Int(string field) {
		string s = String(field).Trim();
		int i;
		if (int.TryParse(s, NumberStyles.Integer, inv, out i)) return i;
		float f;
		return float.TryParse(s, NumberStyles.Float, inv, out f) ? (int)f : 0;
	}

	public float Float(string field) {
		float f;
		return float.TryParse(String(field).Trim(), NumberStyles.Float, inv, out f) ? f : 0f;
	}

	// Reads "(x, y, z)" as written by Vector3.ToString("f10"); missing parts are 0.
	public Vector3 Vector(string field) {
		string[] p = String(field).Trim().TrimStart('(').TrimEnd(')').Split(',');
		float[] c = new float[3];
		for (int i = 0; i < 3 && i < p.Length; i++) float.TryParse(p[i].Trim(), NumberStyles.Float, inv, out c[i]);
		return new Vector3(c[0], c[1], c[2]);
	}

	public void Set(string field, string value) { fields[field] = value ?? string.Empty; }
}
