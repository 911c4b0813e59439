// Stand-in for the Unity 4 engine's script attributes HideInInspector and ExecuteInEditMode (written for this project from the game's calls).
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}
}
