// Stand-in for the CML data library's game-key store (UDEA, UDEAEvent, CMLGameKeys) (written for this project from the game's calls).
// A key names the first node whose type is that key; the forms without a field use the field "value". Writing a missing key
// appends a node for it; reading a missing key or field gives "" (or 0). Every write fires OnKeyEvent with the changed node.
// Numbers are written with the invariant culture. DoesHave(key, n) holds when the key's number is at least n,
// DoesNotHave is its negation, HasExactly(key, n) holds when the number equals n.
using System.Globalization;

public static class UDEA {
	public static CMLGameKeys GameKeys { get; set; }
}

public class UDEAEvent : System.EventArgs {}

public class CMLGameKeys : CML {
	public delegate void GameKeysEventHandler(object source, UDEAEvent e);
	public static event GameKeysEventHandler OnKeyEvent;
	const string V = "value";
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public CMLGameKeys() {}

	void Write(string key, string field, string value) {
		cmlData d = GetFirstNodeOfType(key) ?? AddNode(key);
		d.Set(field, value);
		GameKeysEventHandler h = OnKeyEvent;
		if (h != null) h(d, new UDEAEvent());
	}

	public void Set(string key, string value) { Write(key, V, value); }
	public void Set(string key, string value, string field) { Write(key, field, value); }
	public void Seti(string key, int value) { Seti(key, value, V); }
	public void Seti(string key, int value, string field) { Write(key, field, value.ToString(inv)); }
	public void Setf(string key, float value) { Setf(key, value, V); }
	public void Setf(string key, float value, string field) { Write(key, field, value.ToString(inv)); }
	public void Add(string key, float amount) { Add(key, amount, V); }
	public void Add(string key, float amount, string field) { Setf(key, Valuef(key, field) + amount, field); }
	public void Subtract(string key, float amount) { Subtract(key, amount, V); }
	public void Subtract(string key, float amount, string field) { Setf(key, Valuef(key, field) - amount, field); }

	public string Value(string key) { return Value(key, V); }
	public string Value(string key, string field) {
		cmlData d = GetFirstNodeOfType(key);
		return d == null ? string.Empty : d.String(field);
	}
	public int Valuei(string key) { return Valuei(key, V); }
	public int Valuei(string key, string field) {
		cmlData d = GetFirstNodeOfType(key);
		return d == null ? 0 : d.Int(field);
	}
	public float Valuef(string key, string field) {
		cmlData d = GetFirstNodeOfType(key);
		return d == null ? 0f : d.Float(field);
	}

	public bool isStringEmpty(string key, string field) { return Value(key, field) == string.Empty; }
	public bool DoesHave(string key, int amount, string field) { return Valuef(key, field) >= amount; }
	public bool DoesNotHave(string key, int amount) { return !DoesHave(key, amount, V); }
	public bool DoesNotHave(string key, int amount, string field) { return !DoesHave(key, amount, field); }
	public bool HasExactly(string key, float amount) { return HasExactly(key, amount, V); }
	public bool HasExactly(string key, float amount, string field) { return Valuef(key, field) == amount; }
}
