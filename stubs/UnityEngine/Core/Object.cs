// Stand-in for the Unity 4 engine's Object, yield instructions and SendMessageOptions (written for this project from the game's calls).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class YieldInstruction {
		protected internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator routine;
		internal object wait;
		internal bool done, endOfFrame;
		internal int frame;
		internal double until;
		internal Coroutine() { }
	}

	public class Object {
		static int lastId;
		internal int id = System.Threading.Interlocked.Increment(ref lastId);
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return destroyed ? "(destroyed " + GetType().Name + ")" : name + " [" + GetType().Name + "]"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		internal Object Copy() {
			Object o = (Object)MemberwiseClone();
			o.id = System.Threading.Interlocked.Increment(ref lastId);
			o.name = name + "(Clone)";
			return o;
		}

		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject g = target as GameObject ?? (target as Component)?.go;
			// every object of the hierarchy is marked, so one later detached from it (to the root) is kept too
			if(g != null) foreach(Transform t in g.transform.root.GetComponentsInChildren<Transform>(true)) t.gameObject.keep = true;
		}
		public static Object Instantiate(Object original) { return EngineHost.Clone(original); }
		public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) {
			Object[] found = EngineHost.objects.Cast<Object>().Concat(EngineHost.comps)
				.Where(o => type.IsInstanceOfType(o) && (o as GameObject ?? ((Component)o).go).activeInHierarchy).ToArray();
			Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Length);
			Array.Copy(found, a, found.Length);
			return (Object[])a;
		}
	}
}
