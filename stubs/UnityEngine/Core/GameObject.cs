// Stand-in for the Unity 4 engine's GameObject (written for this project from the game's calls).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public partial class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool selfActive = true, prefab, keep;
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name, params Type[] components) {
			this.name = name;
			EngineHost.objects.Add(this);
			transform = (Transform)EngineHost.AddComp(this, typeof(Transform));
			foreach(Type t in components) AddComponent(t);
		}

		public bool activeSelf { get { return selfActive; } }
		internal bool ActiveChain { get { return !destroyed && selfActive && (transform.par == null || transform.par.go.ActiveChain); } }
		public bool activeInHierarchy { get { return ActiveChain && !transform.root.go.prefab; } }
		public void SetActive(bool value) {
			if(selfActive != value) EngineHost.ChangeHierarchy(this, () => selfActive = value);
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineHost.AddComp(this, componentType); }
		public T GetComponent<T>() {
			foreach(Component c in comps) if(c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> l = new List<T>();
			Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> l, bool inactive) {
			if(!inactive && !g.ActiveChain) return;
			l.AddRange(g.comps.OfType<T>());
			foreach(Transform k in g.transform.kids) Collect(k.go, l, inactive);
		}
		public T GetComponentInParent<T>() {
			for(Transform t = transform; t != null; t = t.par) {
				T c = t.go.GetComponent<T>();
				if(c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 0); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, options, 0); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 1); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, 2); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, options, 2); }

		public static GameObject Find(string name) {
			string[] path = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach(GameObject g in EngineHost.objects) {
				if(!g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = path.Length - 1;
				for(; i >= (rooted ? 1 : 0) && t != null && t.name == path[i]; i--) t = t.par;
				if(i < (rooted ? 1 : 0) && (!rooted || t == null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}
}
