// Stand-in for the Unity 4 engine's Debug (written for this project from the game's calls).
using System;

namespace UnityEngine {
	public static class Debug {
		static string Text(object m) { return m == null ? "(nothing)" : m.ToString(); }
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("[error] " + Text(message)); }
	}
}
