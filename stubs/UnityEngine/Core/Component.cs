// Stand-in for the Unity 4 engine's Component, Behaviour and MonoBehaviour (written for this project from the game's calls).
using System;
using System.Collections;

namespace UnityEngine {
	public partial class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.CompareTag(tag); }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }

		// engine hooks for the stand-in's own components (Media): once per frame while live, and when destroyed
		protected internal virtual void OnEngineFrame() { }
		protected internal virtual void OnEngineDestroy() { }
	}

	public class Behaviour : Component {
		internal bool on = true;
		public bool enabled {
			get { return on; }
			set {
				if(on == value) return;
				on = value;
				if(this is MonoBehaviour m) {
					if(value) EngineHost.Activate(m);
					else EngineHost.Deactivate(m, false);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabled, deferred;
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvokes(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCo(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null) { return EngineHost.StartCoNamed(this, methodName, value); }
		public void StopCoroutine(string methodName) { EngineHost.StopCos(this, methodName); }
		public void StopAllCoroutines() { EngineHost.StopCos(this, null); }
	}
}
