// Stand-in for the Unity 4 engine's player loop (lifecycle, frames, invokes, coroutines, messages, copies, level loads), driven by the host (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		class Scene { public string name; public int index; public Action build; }
		class Handler { public MethodInfo mi; public Type arg; }
		class Invocation { public MonoBehaviour mb; public string name; public Handler h; public double at; public float rate; public bool dead; }

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Scene> scenes = new Dictionary<string, Scene>();
		static readonly Dictionary<(Type, string), Handler[]> handlers = new Dictionary<(Type, string), Handler[]>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>(), deferred = new List<MonoBehaviour>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static int defer;
		static bool endOfFrame;
		static Scene toLoad;

		public static bool QuitRequested { get; private set; }
		public static event Action<string> LevelLoaded;

		// ---- host API ----
		public static void RegisterScene(string name, int buildIndex, Action build) { scenes[name] = new Scene { name = name, index = buildIndex, build = build }; }

		public static void Build(Action build) {
			defer++;
			try { build(); } catch(Exception e) { Log(e); } finally { defer--; }
			if(defer > 0) return;
			MonoBehaviour[] list = deferred.ToArray();
			deferred.Clear();
			foreach(MonoBehaviour m in list) m.deferred = false;
			foreach(MonoBehaviour m in list) Activate(m);
		}

		public static void MakePrefab(GameObject go) {
			go.transform.parent = null;
			ChangeHierarchy(go, () => go.prefab = true);
		}

		public static void Frame(float deltaTime = 1f / 30f) {
			Time.Advance(deltaTime);
			foreach(MonoBehaviour m in scripts.ToArray()) if(Runnable(m) && !m.started) Begin(m);
			// FixedUpdate runs exactly once per Frame whatever deltaTime is, unlike Unity, which
			// runs it zero or more times per frame on its own fixed time step.
			Phase("FixedUpdate", false);
			Phase("Update", true);
			foreach(Invocation iv in invokes.ToArray()) RunInvoke(iv, deltaTime);
			invokes.RemoveAll(iv => iv.dead);
			Resume(false);
			foreach(Component c in comps.ToArray())
				if(!c.destroyed && (!(c is Behaviour b) || b.on) && c.go.activeInHierarchy)
					try { c.OnEngineFrame(); } catch(Exception e) { Log(e); }
			Phase("LateUpdate", false);
			endOfFrame = true;
			Resume(true);
			endOfFrame = false;
			// Queued destruction happens here, after the end-of-frame coroutines, whereas Unity
			// destroys before rendering and so before WaitForEndOfFrame resumes; an end-of-frame
			// coroutine here still finds an object destroyed this frame alive.
			foreach(Object o in doomed.ToArray()) { doomed.Remove(o); DestroyNow(o); }
			if(toLoad != null) Load();
		}

		public static void Run(float seconds, float deltaTime = 1f / 30f) {
			for(int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4); n > 0; n--) Frame(deltaTime);
		}

		public static void Reset() {
			foreach(GameObject g in objects.ToArray()) if(g.transform.par == null) DestroyNow(g);
			objects.Clear(); comps.Clear(); scripts.Clear(); deferred.Clear();
			invokes.Clear(); coroutines.Clear(); doomed.Clear();
			defer = 0; toLoad = null; endOfFrame = false; QuitRequested = false;
			Time.Reset();
			Application.loadedLevelName = "";
		}

		// ---- lifecycle ----
		static void Log(Exception e) {
			if(e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static bool Runnable(MonoBehaviour m) { return !m.destroyed && m.awoken && m.on && !m.deferred && m.go.activeInHierarchy; }
		static bool Live(MonoBehaviour m) { return !m.destroyed && m.awoken && m.go.activeInHierarchy; }

		static void Begin(MonoBehaviour m) {
			m.started = true;
			Call(m, "Start");
		}

		static void Phase(string name, bool starts) {
			foreach(MonoBehaviour m in scripts.ToArray()) {
				if(!Runnable(m) || (!m.started && !starts)) continue;
				if(!m.started) { Begin(m); if(!Runnable(m)) continue; }
				Call(m, name);
			}
		}

		internal static Component AddComp(GameObject go, Type t) {
			if(t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) {
				Debug.LogError("can't add " + (t == null ? "nothing" : t.Name) + " to '" + go.name + "': not a kind of component");
				return null;
			}
			if(t == typeof(Transform) && go.transform != null) return go.transform;
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = go;
			go.comps.Add(c);
			comps.Add(c);
			if(c is MonoBehaviour m) {
				scripts.Add(m);
				if(defer > 0) { m.deferred = true; deferred.Add(m); }
				else Activate(m);
			}
			return c;
		}

		internal static void Activate(MonoBehaviour m) {
			if(m.deferred || m.destroyed || !m.go.activeInHierarchy) return;
			if(!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if(m.on && !m.onEnabled && !m.destroyed && m.go.activeInHierarchy) { m.onEnabled = true; Call(m, "OnEnable"); }
		}

		internal static void Deactivate(MonoBehaviour m, bool stopCoroutines) {
			if(m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
			if(stopCoroutines) StopCos(m, null);
		}

		internal static void ChangeHierarchy(GameObject g, Action change) {
			bool was = g.activeInHierarchy;
			change();
			if(g.activeInHierarchy != was) Propagate(g, !was);
		}

		static void Propagate(GameObject g, bool on) {
			foreach(Component c in g.comps.ToArray()) {
				if(c is MonoBehaviour m) {
					if(on) Activate(m);
					else Deactivate(m, true);
				}
			}
			foreach(Transform k in g.transform.kids.ToArray()) if(k.go.selfActive) Propagate(k.go, on);
		}

		// ---- reflection calls (private methods too, along the base chain) ----
		static Handler[] Handlers(Type type, string name) {
			if(handlers.TryGetValue((type, name), out Handler[] hs)) return hs;
			List<Handler> l = new List<Handler>();
			for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach(MethodInfo mi in t.GetMethods(Declared)) {
					if(mi.Name != name || mi.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if(ps.Length <= 1) l.Add(new Handler { mi = mi, arg = ps.Length == 1 ? ps[0].ParameterType : null });
				}
			return handlers[(type, name)] = l.ToArray();
		}

		static Handler Choose(Handler[] hs, object arg) {
			if(arg != null) foreach(Handler h in hs) if(h.arg != null && h.arg.IsInstanceOfType(arg)) return h;
			foreach(Handler h in hs) if(h.arg == null) return h;
			if(arg == null) foreach(Handler h in hs) return h;
			return null;
		}

		static object Invoke(MonoBehaviour m, Handler h, object arg, bool startIterator = true) {
			try {
				object r = h.mi.Invoke(m, h.arg == null ? null : new[] { arg ?? (h.arg.IsValueType ? Activator.CreateInstance(h.arg) : null) });
				if(startIterator && r is IEnumerator e) StartCo(m, e, h.mi.Name);
				return r;
			} catch(Exception e) { Log(e); }
			return null;
		}

		static bool Call(MonoBehaviour m, string name, object arg = null) {
			Handler h = Choose(Handlers(m.GetType(), name), arg);
			if(h == null) return false;
			Invoke(m, h, arg);
			return true;
		}

		// Whether a script of g receives the message, and the parameter type of its first receiver (null: none).
		internal static bool Receiver(GameObject g, string name, out Type arg) {
			foreach(MonoBehaviour m in g.GetComponents<MonoBehaviour>()) {
				Handler[] hs = Handlers(m.GetType(), name);
				if(hs.Length > 0) { arg = hs[0].arg; return true; }
			}
			arg = null;
			return false;
		}

		internal static void Send(GameObject g, string name, object arg, SendMessageOptions options, int mode) {
			List<GameObject> targets = new List<GameObject> { g };
			if(mode == 1) for(Transform t = g.transform.par; t != null; t = t.par) targets.Add(t.go);
			if(mode == 2) for(int i = 0; i < targets.Count; i++) targets.AddRange(targets[i].transform.kids.Select(k => k.go));
			bool got = false;
			foreach(GameObject t in targets)
				if(t.activeInHierarchy) foreach(MonoBehaviour m in t.GetComponents<MonoBehaviour>()) got |= Call(m, name, arg);
			if(!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("message " + name + " from '" + g.name + "' found no script with that method");
		}

		// ---- invokes ----
		internal static void AddInvoke(MonoBehaviour m, string name, float time, float rate) {
			Handler h = Handlers(m.GetType(), name).FirstOrDefault(x => x.arg == null);
			if(h == null) { Debug.LogError("no timed call: " + m.GetType().Name + " has no method " + name + " without parameters"); return; }
			invokes.Add(new Invocation { mb = m, name = name, h = h, at = Time.clock + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour m, string name) {
			foreach(Invocation iv in invokes) if(ReferenceEquals(iv.mb, m) && (name == null || iv.name == name)) iv.dead = true;
		}

		static void RunInvoke(Invocation iv, float dt) {
			if(iv.mb.destroyed) iv.dead = true;
			if(iv.dead || iv.at > Time.clock + 1e-6 || !iv.mb.go.activeInHierarchy) return;
			for(int n = iv.rate > 0f ? (int)(dt / iv.rate) + 1 : 1; n > 0 && !iv.dead && iv.at <= Time.clock + 1e-6; n--) {
				if(iv.rate < 0f) iv.dead = true;
				else iv.at = iv.rate > 0f ? iv.at + iv.rate : Time.clock;
				Invoke(iv.mb, iv.h, null);
				if(iv.rate == 0f) break;
			}
			if(!iv.dead && iv.at <= Time.clock) iv.at = Time.clock + iv.rate;
		}

		// ---- coroutines ----
		internal static Coroutine StartCo(MonoBehaviour m, IEnumerator routine, string name) {
			if(routine == null) { Debug.LogError("'" + m.name + "' was given no routine to run"); return null; }
			if(m.destroyed || !m.go.activeInHierarchy) {
				Debug.LogError("'" + m.name + "' is switched off or gone, so its routine does not run");
				return null;
			}
			Coroutine c = new Coroutine { owner = m, routine = routine, method = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine StartCoNamed(MonoBehaviour m, string name, object arg) {
			Handler h = Choose(Handlers(m.GetType(), name), arg);
			if(h == null || !typeof(IEnumerator).IsAssignableFrom(h.mi.ReturnType)) {
				Debug.LogError(m.GetType().Name + " has no routine method " + name + " to run");
				return null;
			}
			return StartCo(m, Invoke(m, h, arg, false) as IEnumerator, name);
		}

		internal static void StopCos(MonoBehaviour m, string name) {
			foreach(Coroutine c in coroutines) if(ReferenceEquals(c.owner, m) && (name == null || c.method == name)) c.done = true;
		}

		static void Step(Coroutine c) {
			c.wait = null;
			c.endOfFrame = false;
			bool more = false;
			try { more = c.routine.MoveNext(); } catch(Exception e) { Log(e); }
			if(!more || c.done) {
				c.done = true;
				if(more) return;
				foreach(Coroutine p in coroutines.ToArray())	// a coroutine waiting for this one goes on at once
					if(!p.done && ReferenceEquals(p.wait, c) && !p.owner.destroyed && p.owner.go.activeInHierarchy) Step(p);
				return;
			}
			object y = c.wait = c.routine.Current;
			c.endOfFrame = y is WaitForEndOfFrame;
			c.frame = Time.frameCount + (c.endOfFrame && !endOfFrame ? 0 : 1);
			if(y is WaitForSeconds w) c.until = Time.clock + w.seconds;
		}

		static bool Ready(Coroutine c) {
			if(c.frame > Time.frameCount) return false;
			if(c.wait is WaitForSeconds) return Time.clock + 1e-6 >= c.until;
			if(c.wait is Coroutine k) return k.done;
			if(c.wait is YieldInstruction y) {
				try { return !y.keepWaiting; } catch(Exception e) { Log(e); return true; }
			}
			return true;
		}

		static void Resume(bool atEndOfFrame) {
			foreach(Coroutine c in coroutines.ToArray()) {
				if(c.done || c.endOfFrame != atEndOfFrame) continue;
				if(c.owner.destroyed || !c.owner.go.activeInHierarchy) c.done = true;
				else if(Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destruction ----
		// at the end of the frame
		internal static void QueueDestroy(Object o) {
			if(o is null || o.destroyed) return;
			if(o is Transform) { Debug.LogError("the Transform of '" + o.name + "' goes only with its object; it stays"); return; }
			doomed.Add(o);
		}

		static void DestroyNow(Object o) {
			if(o is null || o.destroyed) return;
			if(o is GameObject g) {
				if(g.activeInHierarchy) Propagate(g, false);
				if(g.transform.par != null) g.transform.par.kids.Remove(g.transform);
				Kill(g);
			} else if(o is Component c) {
				Kill(c);
				c.go.comps.Remove(c);
			} else o.destroyed = true;
		}

		static void Kill(GameObject g) {
			foreach(Component c in g.comps.ToArray()) if(!(c is Transform)) Kill(c);
			foreach(Transform k in g.transform.kids.ToArray()) Kill(k.go);
			Kill(g.transform);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void Kill(Component c) {
			if(c.destroyed) return;
			if(c is MonoBehaviour m) {
				Deactivate(m, true);
				if(m.awoken) Call(m, "OnDestroy");
				CancelInvokes(m, null);
				scripts.Remove(m);
			}
			try { c.OnEngineDestroy(); } catch(Exception e) { Log(e); }
			c.destroyed = true;
			comps.Remove(c);
		}

		// ---- copies (Object.Instantiate) ----
		internal static Object Clone(Object original) {
			if(original is null || original.destroyed) throw new ArgumentException("nothing to copy: the original is missing or destroyed");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if(src == null) return original.Copy();
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = null;
			Build(() => {
				copy = CopyTree(src, null, map);
				copy.name = src.name + "(Clone)";
				copy.transform.position = src.transform.position;
				copy.transform.rotation = src.transform.rotation;
				foreach(KeyValuePair<object, object> kv in map.ToArray())
					if(kv.Key is Component a && !(a is Transform)) CopyFields(a, (Component)kv.Value, map);
			});
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map) {
			GameObject d = new GameObject(s.name) { tag = s.tag };
			d.selfActive = s.selfActive;
			Transform st = s.transform, dt = d.transform;
			map[s] = d;
			map[st] = dt;
			if(parent != null) { dt.par = parent; parent.kids.Add(dt); }
			dt.lpos = st.lpos; dt.lrot = st.lrot; dt.lscale = st.lscale;
			foreach(Component c in s.comps) if(!(c is Transform)) map[c] = AddComp(d, c.GetType());
			foreach(Transform k in st.kids) CopyTree(k.go, dt, map);
			return d;
		}

		/// <summary>
		/// Copies every field declared below Component, private and non-serialized ones included,
		/// skipping only delegates, whereas Unity's Instantiate copies only serialized fields;
		/// Remap redirects references to copied objects.
		/// </summary>
		static void CopyFields(Component a, Component b, Dictionary<object, object> map) {
			for(Type t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(Declared))
					if(!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(b, Remap(f.GetValue(a), map));
			if(a is Behaviour ba) ((Behaviour)b).on = ba.on;
		}

		/// <summary>
		/// Only lists, dictionaries and one-dimensional arrays get new containers; any other class
		/// instance stays shared between original and copy, where Unity gives a serializable class
		/// field its own copy.
		/// </summary>
		static object Remap(object v, Dictionary<object, object> map) {
			if(v is Object o) return map.TryGetValue(o, out object r) ? r : o;
			if(v is Array arr && arr.Rank == 1) {
				Array c = (Array)arr.Clone();
				if(!arr.GetType().GetElementType().IsValueType) for(int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
				return c;
			}
			Type vt = v?.GetType();
			if(vt != null && vt.IsGenericType && (vt.GetGenericTypeDefinition() == typeof(List<>) || vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))) {
				if(v is IDictionary dict) {
					IDictionary nd = (IDictionary)Activator.CreateInstance(vt);
					foreach(DictionaryEntry e in dict) nd[Remap(e.Key, map)] = Remap(e.Value, map);
					return nd;
				}
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach(object x in (IList)v) nl.Add(Remap(x, map));
				return nl;
			}
			return v;
		}

		// ---- level loads and quit ----
		internal static void RequestLoad(string name) {
			if(name == null || !scenes.TryGetValue(name, out Scene s)) { Debug.LogError("no scene called '" + name + "' is registered; nothing loads"); return; }
			toLoad = s;
		}

		static void Load() {
			Scene s = toLoad;
			toLoad = null;
			foreach(GameObject g in objects.ToArray()) if(!g.destroyed && g.transform.par == null && !g.keep && !g.prefab) DestroyNow(g);
			Application.loadedLevelName = s.name;
			Build(s.build);
			foreach(MonoBehaviour m in scripts.ToArray()) if(Live(m)) Call(m, "OnLevelWasLoaded", s.index);
			LevelLoaded?.Invoke(s.name);
		}

		internal static void Quit() {
			if(QuitRequested) return;
			// Quit only sets the flag and sends OnApplicationQuit once; unlike Unity nothing
			// stops, so frames go on for as long as the host calls Frame.
			QuitRequested = true;
			foreach(MonoBehaviour m in scripts.ToArray()) if(Live(m)) Call(m, "OnApplicationQuit");
		}
	}
}
