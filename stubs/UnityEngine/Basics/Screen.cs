// Stand-in for the Unity 4 engine's Screen, Resolution, SleepTimeout and Input (written for this project from the game's calls).
namespace UnityEngine {
	public struct Resolution {
		public int width, height, refreshRate;
	}

	// the game also writes -1 itself for "never sleep"
	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	// width, height and currentResolution are set by the host; the game sets the rest.
	public static class Screen {
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get; set; } = new Resolution { width = 1024, height = 768, refreshRate = 60 };
	}

	// The pointer position in screen pixels (origin bottom left), set by the host or the gesture stand-in.
	public static class Input {
		public static Vector3 mousePosition { get; set; }
	}
}
