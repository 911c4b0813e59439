// The commands the host reads, one per line: what a player does with the pointer, waiting, and looking at the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands {
	sealed class Bad : Exception {}

	// Runs one command and then a frame; false on "quit" or when the game has quit.
	public static bool Run(string line) {
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(a.Length == 0 || a[0].StartsWith("#")) return !EngineHost.QuitRequested;
		string A(int i) { if(i < a.Length) return a[i]; throw new Bad(); }
		float F(int i) { if(float.TryParse(A(i), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f; throw new Bad(); }
		Vector2 P(int i) { return new Vector2(F(i), F(i + 1)); }
		try {
			switch(a[0]) {
				case "click":	// a pointer click on the control, which FingerGestures sees as a tap too
					dfControl c = GameObject.Find(A(1))?.GetComponent<dfControl>();
					if(c == null) { Console.Error.WriteLine("no control " + a[1]); break; }
					dfGUIManager.Click(c);
					FingerGestures.Tap(OnScreen(c));
					break;
				case "tap":	// a tap on the scene (a press on no control drops the GUI focus)
					dfGUIManager.ActiveControl = null;
					FingerGestures.Tap(P(1));
					break;
				case "drag":
					dfGUIManager.ActiveControl = null;
					Vector2 from = P(1), to = P(3);
					FingerGestures.DragStart(from);
					for(int i = 1; i <= 5; i++) {
						EngineHost.Frame();
						FingerGestures.DragMove(from + (to - from) * (i / 5f));
					}
					EngineHost.Frame();
					FingerGestures.DragEnd(to);
					break;
				case "pinch":
					FingerGestures.PinchStart(P(1), F(3));
					EngineHost.Frame();
					FingerGestures.PinchMove(P(1), F(3));
					EngineHost.Frame();
					FingerGestures.PinchEnd(P(1));
					break;
				case "down": FingerGestures.FingerDown(P(1)); break;
				case "up": FingerGestures.FingerUp(P(1)); break;
				case "wait": EngineHost.Run(F(1)); break;
				case "scene": Console.WriteLine("[scene] " + Application.loadedLevelName); break;
				case "key":
					cmlData d = UDEA.GameKeys?.GetFirstNodeOfType(A(1));
					Console.WriteLine("[key] " + a[1] + " " + (d == null ? "(none)" : a.Length > 2 ? a[2] + "=" + d.String(a[2])
						: string.Join(" ", Fields(d).Select(f => f.Key + "=" + f.Value))));
					break;
				case "quit":
					Application.Quit();
					return false;
				default: Console.Error.WriteLine("unknown command " + a[0]); break;
			}
		} catch(Bad) {
			Console.Error.WriteLine("bad command: " + line);
		} catch(Exception e) {	// thrown by a script the command reached: logged, as the engine does, and play goes on
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
		EngineHost.Frame();
		return !EngineHost.QuitRequested;
	}

	// The control's centre as a screen point (GUI y runs down from the top, screen y up from the bottom).
	static Vector2 OnScreen(dfControl c) {
		Vector3 p = new Vector3(c.Width, c.Height, 0f) * 0.5f;
		for(dfControl k = c; k != null; k = k.Parent) p += k.RelativePosition;
		dfGUIManager m = c.GetManager();
		float s = Screen.height / (float)(m != null ? m.FixedHeight : Screen.height);
		return new Vector2(p.x * s, Screen.height - p.y * s);
	}

	static readonly PropertyInfo fields = typeof(cmlData).GetProperty("Fields", BindingFlags.NonPublic | BindingFlags.Instance);
	internal static List<KeyValuePair<string, string>> Fields(cmlData d) {
		return ((IEnumerable<KeyValuePair<string, string>>)fields.GetValue(d)).ToList();
	}
}
