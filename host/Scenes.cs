// The host's scenes: the stand-in's settings, the scenes registered by name and build index, and what each holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes {
	public static void Settings(string saveFolder, string resourceFolder, int width = 1024, int height = 768) {
		string save = Path.GetFullPath(saveFolder);
		Directory.CreateDirectory(save);
		Application.platform = RuntimePlatform.OSXPlayer;
		Application.dataPath = Application.persistentDataPath = save;
		Resources.folder = resourceFolder;
		Screen.width = width;
		Screen.height = height;
		Screen.currentResolution = new Resolution { width = width, height = height, refreshRate = 60 };
		Screen.fullScreen = true;
	}

	// game/Resources, looked for from the executable's folder upwards, then from the current folder and the sources' folder.
	public static string DefaultResources { get {
		string src = typeof(Scenes).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "SourceRoot")?.Value;
		foreach(string from in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), src ?? "." })
			for(DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent) {
				string p = Path.Combine(d.FullName, "game", "Resources");
				if(Directory.Exists(p)) return p;
			}
		return Path.GetFullPath(Path.Combine("game", "Resources"));
	} }

	public static void Register() {
		EngineHost.RegisterScene("title", 0, Title);
		EngineHost.RegisterScene("loader", 1, Loader);
		string[] levels = { "Due_Canti_01", "Antiquario_ho1", "Antiquario_01", "Orologiaio_01", "Sagrato_giorno_02", "Biblioteca_01" };
		for(int i = 0; i < levels.Length; i++) {
			string n = levels[i];
			EngineHost.RegisterScene(n, i + 2, () => Plane(n));
		}
		EngineHost.RegisterScene("vuota", 9, () => { Plane("vuota"); new GameObject("loadavuoto", typeof(loadavuoto)); });
		EngineHost.RegisterScene("tunnel", 10, () => {
			Plane("tunnel");
			new GameObject("newCamera", typeof(Camera), typeof(AudioListener));
			passaggio p = new GameObject("tunnel").AddComponent<passaggio>();
			p.durata = 2f;
			p.chiave = "tunneldest";
		});
		EngineHost.RegisterScene("testa", 77, () => { Plane("testa"); new GameObject("intro", typeof(passaggio)); });
		EngineHost.RegisterScene("coda", 78, () => Plane("coda"));
	}

	// The scene's background, fitted by sC; the scene's objects go under it. Its collider of its size, below every
	// object, takes the taps and drops that meet nothing else.
	public static Transform Plane(string scene) {
		GameObject p = new GameObject("plane") { tag = "plane" };
		SpriteRenderer r = p.AddComponent<SpriteRenderer>();
		r.sprite = Sprite.Create(scene, 20f, 15f);
		r.sortingOrder = -1;
		p.AddComponent<BoxCollider2D>().size = r.sprite.size;
		return p.transform;
	}

	static T Ctl<T>(string name, Transform parent) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		return g.AddComponent<T>();
	}

	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false); }

	static void Tw<T>(ValueTween<T> t, Component target, string member, T from = default(T), T to = default(T), float length = 0.5f) {
		t.Target = new DrivenMember(target, member);
		t.StartValue = from;
		t.EndValue = to;
		t.Length = length;
	}

	// Fills c's empty public fields of object types with new objects named after the field: GUI controls (and plain
	// GameObjects) under gui, or under their parent as "parent: child child ..." lines of tree say (a parent that is
	// no field is a dfPanel group); tweens, sounds (with a one-second clip), particles and transforms under c's own
	// object; textures new. Fields already set are kept (and may be parents).
	static void Wire(Component c, Transform gui, params string[] tree) {
		Dictionary<string, string> up = new Dictionary<string, string>();
		foreach(string line in tree) {
			string[] p = line.Split(':');
			foreach(string k in p[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)) up[k] = p[0];
		}
		Dictionary<string, Transform> made = new Dictionary<string, Transform>();
		Transform Make(string name) {
			if(made.TryGetValue(name, out Transform t)) return t;
			FieldInfo f = c.GetType().GetField(name);
			object v = f?.GetValue(c);
			if(v is Component vc) return made[name] = vc.transform;
			if(v is GameObject vg) return made[name] = vg.transform;
			Type ft = f != null ? f.FieldType : typeof(dfPanel);
			bool inGui = typeof(dfControl).IsAssignableFrom(ft) || ft == typeof(GameObject);
			Transform parent = up.TryGetValue(name, out string pn) ? Make(pn) : inGui ? gui : c.transform;
			GameObject g = new GameObject(name);
			g.transform.parent = parent;
			object o = ft == typeof(GameObject) ? g : g.AddComponent(ft);
			if(o is AudioSource a) a.clip = Clip(name, 1f);
			if(o is ParticleSystem) g.AddComponent<ParticleSystemRenderer>();
			f?.SetValue(c, o);
			return made[name] = g.transform;
		}
		foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type ft = f.FieldType;
			if(f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) != null) continue;
			if(ft == typeof(Texture2D)) f.SetValue(c, new Texture2D(4, 4) { name = f.Name });
			else if(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) Make(f.Name);
		}
	}
}

// The intro and tunnel scenes' own content (not among the game's scripts): after its run it goes on to the loader
// (the intro), or to the scene that the game key chiave names (the tunnel: "tunneldest").
public class passaggio : MonoBehaviour {
	public float durata = 5f;
	public string chiave;
	void Start() { Invoke("fine", durata); }
	void fine() { Application.LoadLevel(chiave == null ? "loader" : UDEA.GameKeys.Value(chiave)); }
}
