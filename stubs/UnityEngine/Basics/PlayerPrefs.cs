// Stand-in for the Unity 4 engine's PlayerPrefs: an in-memory store (written for this project from the game's calls).
using System.Collections.Generic;

namespace UnityEngine {
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		public static void DeleteAll() { store.Clear(); }
	}
}
