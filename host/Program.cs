// The example host: starts the game at its title and plays it from typed commands (see README, "Start").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Program {
	static void Main(string[] args) {
		Scenes.Settings(args.Length > 0 ? args[0] : "./save", Scenes.DefaultResources);
		Scenes.Register();
		EngineHost.LevelLoaded += n => Console.WriteLine("[scene] " + n);
		EngineHost.Build(() => UnityEngine.Object.DontDestroyOnLoad(new GameObject("host", typeof(hostWatch))));
		Application.LoadLevel("title");
		EngineHost.Frame();
		string line;
		while((line = Console.ReadLine()) != null)
			if(!Commands.Run(line)) return;
		Commands.Run("quit");
	}
}

// Prints each game key that changes (the fields that changed) and each text the player sees as it shows.
public class hostWatch : MonoBehaviour {
	List<cmlData> table;
	readonly Dictionary<cmlData, Dictionary<string, string>> keys = new Dictionary<cmlData, Dictionary<string, string>>();
	readonly Dictionary<dfLabel, string> shown = new Dictionary<dfLabel, string>();

	void Awake() { CMLGameKeys.OnKeyEvent += OnKey; }

	// A table read anew (boot, resumed save) is taken as it is, before the game changes it.
	void Update() {
		if(UDEA.GameKeys == null || ReferenceEquals(UDEA.GameKeys.Elements, table)) return;
		table = UDEA.GameKeys.Elements;
		keys.Clear();
		foreach(cmlData d in table) keys[d] = Commands.Fields(d).ToDictionary(f => f.Key, f => f.Value);
	}

	void OnKey(object source, UDEAEvent e) {
		cmlData d = (cmlData)source;
		keys.TryGetValue(d, out Dictionary<string, string> old);
		Dictionary<string, string> now = Commands.Fields(d).ToDictionary(f => f.Key, f => f.Value);
		string changed = string.Join(" ", now.Where(f => old == null || !old.TryGetValue(f.Key, out string v) || v != f.Value).Select(f => f.Key + "=" + f.Value));
		if(changed != "") Console.WriteLine("[key] " + d.data_type + " " + changed);
		keys[d] = now;
	}

	void LateUpdate() {
		HashSet<dfLabel> seen = new HashSet<dfLabel>();
		foreach(dfLabel l in FindObjectsOfType<dfLabel>()) {
			seen.Add(l);
			string t = Visible(l) ? l.Text.Trim().Replace("\n", " ") : "";
			shown.TryGetValue(l, out string was);
			if(t != "" && t != was) Console.WriteLine("[text] " + l.name + ": " + t);
			shown[l] = t;
		}
		foreach(dfLabel l in shown.Keys.Where(k => !seen.Contains(k)).ToList()) shown.Remove(l);
	}

	static bool Visible(dfLabel l) {
		if(l.Opacity <= 0f) return false;
		for(dfControl c = l; c != null; c = c.Parent) if(!c.IsVisible) return false;
		return true;
	}
}
