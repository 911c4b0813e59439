using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine, the game's statics as they were at start-up, and its own save folder.
public abstract class GameTest : IDisposable {
	static List<KeyValuePair<FieldInfo, object>> initial;
	protected readonly string SaveDir;

	protected GameTest() {
		SaveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Restart();
	}

	// A new start of the program: a fresh engine and the game's statics as at start-up.
	protected void Restart() {
		EngineHost.Reset();
		ResetStatics();
		Scenes.Settings(SaveDir, Scenes.DefaultResources);
		Scenes.Register();
	}

	public virtual void Dispose() {
		EngineHost.Reset();
		try { Directory.Delete(SaveDir, true); } catch (IOException) { }
	}

	static void ResetStatics() {
		if (initial == null) {
			initial = new List<KeyValuePair<FieldInfo, object>>();
			Assembly[] own = { typeof(gC).Assembly, typeof(CML).Assembly, typeof(dfControl).Assembly, typeof(FingerGestures).Assembly, typeof(UnityEngine.Object).Assembly };
			foreach (Type t in own.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute)))) {
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral)
						initial.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			}
		}
		foreach (var p in initial) {
			object now = p.Key.GetValue(null);
			if (p.Key.IsInitOnly) {
				if (now is Array arr) Array.Copy((Array)p.Value, arr, arr.Length);
				else if (now is IList l) { l.Clear(); foreach (object o in (IList)p.Value) l.Add(o); }
				else if (now is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in (IDictionary)p.Value) d.Add(e.Key, e.Value); }
			} else p.Key.SetValue(null, Copy(p.Value));
		}
	}

	static object Copy(object v) {
		if (v is Array a) return a.Clone();
		if (v is IList || v is IDictionary) return Activator.CreateInstance(v.GetType(), v);
		return v;
	}

	// A copy of the game's data in the test's folder, used from then on; returns its folder, for the test to change.
	protected string CopyResources() {
		string res = Scenes.DefaultResources, dir = Path.Combine(SaveDir, "res");
		foreach (string f in Directory.GetFiles(res, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(dir, Path.GetRelativePath(res, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Scenes.Settings(SaveDir, dir);
		return dir;
	}

	protected const string Key = "REPLACE_WITH_32_CHAR_SAVE_KEY_00";

	protected void Saveme() { saveme.SetKey(Key); saveme.SetFileExtension(".dat"); saveme.SetPath(SaveDir + "/"); saveme.ClearAll(); }

	// The player's prefs as the title writes them.
	protected void Prefs(float music = 0.5f, float sfx = 1f, int tut = 1, int diff = 0, string lang = "English", bool options = true, bool intro = true) {
		Saveme();
		saveme.AddData<float>(music, "musicvolume", 0);
		saveme.AddData<float>(sfx, "sfxvolume", 0);
		saveme.AddData<int>(tut, "playtutorial", 0);
		saveme.AddData<int>(diff, "difficulty", 0);
		saveme.AddData<string>(lang, "language", 0);
		saveme.AddData<bool>(options, "options", 0);
		saveme.AddData<bool>(intro, "introvista", 0);
		saveme.SaveFile("userprefsurvey", true);
	}

	// Boots as the player does: the title until its music has begun, then the loader into the start scene.
	protected static void Boot() {
		Application.LoadLevel("title");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<musicManager>()?.hasBegun == true, 20));
		Application.LoadLevel("loader");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Due_Canti_01" && sC.started, 20));
		EngineHost.Run(1);
	}

	// A tap on the scene at the object (a press on no control drops the GUI focus), and a frame.
	protected static void Tap(Component c) {
		dfGUIManager.ActiveControl = null;
		FingerGestures.Tap(sC.cameraMain.WorldToScreenPoint(c.transform.position));
		EngineHost.Frame();
	}

	// Runs act with the scene's background collider ("plane") off, so that what lies beside the objects meets no collider.
	protected static void NoPlane(Action act) {
		Collider2D c = GameObject.Find("plane").GetComponent<Collider2D>();
		c.enabled = false;
		act();
		c.enabled = true;
	}

	// A tap on the screen's corner where no collider is, and a frame.
	protected static void TapNothing() {
		NoPlane(() => { dfGUIManager.ActiveControl = null; FingerGestures.Tap(Vector2.zero); EngineHost.Frame(); });
	}

	// Runs frames until the condition holds or the stand-in clock has run `seconds` more.
	protected static bool RunUntil(Func<bool> done, float seconds = 30f) {
		float end = Time.time + seconds;
		while (!done()) {
			if (Time.time > end) return false;
			EngineHost.Frame();
		}
		return true;
	}
}
