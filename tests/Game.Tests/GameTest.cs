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
		EngineHost.Reset();
		ResetStatics();
		SaveDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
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
