// Stand-in for the Unity 4 engine's Time and Application (written for this project from the game's calls).
using System.IO;

namespace UnityEngine {
	public static class Time {
		internal static double clock;
		public static float time { get { return (float)clock; } }
		/// <summary>
		/// Same value as time in this stub; Unity's fixedTime advances in steps of fixedDeltaTime.
		/// </summary>
		public static float fixedTime { get { return (float)clock; } }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt) {
			frameCount++;
			deltaTime = dt;
			clock += dt;
		}
		internal static void Reset() {
			clock = 0; deltaTime = 0f; frameCount = 0;
		}
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "Data");
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
		public static int targetFrameRate { get; set; }

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
		public static void Quit() { EngineHost.Quit(); }
		/// <summary>
		/// Only logs the link here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[url] would open " + url); }
	}
}
