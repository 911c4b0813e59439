// Stand-in for the Unity 4 engine's PlayerPrefs: an in-memory store (written for this project from the game's calls).
using System.Collections.Generic;

namespace UnityEngine {
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
		public static void SetString(string key, string value) { store[key] = value; }
		public static int GetInt(string key, int def = 0) { return store.TryGetValue(key, out object v) && v is int i ? i : def; }
		public static float GetFloat(string key, float def = 0f) { return store.TryGetValue(key, out object v) && v is float f ? f : def; }
		public static string GetString(string key, string def = "") { return store.TryGetValue(key, out object v) && v is string s ? s : def; }
		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static void DeleteKey(string key) { store.Remove(key); }
		public static void DeleteAll() { store.Clear(); }
	}
}
