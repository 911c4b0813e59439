// Stand-in for the Unity 4 engine's RuntimePlatform and SystemLanguage enums (written for this project from the game's calls).
namespace UnityEngine {
	// the platforms the game tells apart
	public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXPlayer, OSXEditor, WindowsWebPlayer, OSXWebPlayer, Android, IPhonePlayer }

	// the languages the game offers (it matches them by name), English first
	public enum SystemLanguage { English, Italian, French, Spanish, German, Russian }
}
