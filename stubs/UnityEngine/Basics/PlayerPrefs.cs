// Stand-in for the Unity 4 engine's PlayerPrefs (written for this project from the game's calls).
namespace UnityEngine {
	public static class PlayerPrefs {
		// nothing is ever stored here, so there is nothing to delete
		public static void DeleteAll() { }
	}
}
