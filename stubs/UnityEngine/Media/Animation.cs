// Stand-in for the Unity 4 engine's legacy Animation, AnimationClip and AnimationEvent (written for this project from the game's calls).
using System.Collections.Generic;

namespace UnityEngine {
	public class AnimationEvent {
		public float time;
		public string functionName, stringParameter;
		public int intParameter;
	}

	public class AnimationClip : Object {
		readonly List<AnimationEvent> evs = new List<AnimationEvent>();
		public float length;
		public AnimationEvent[] events { get { return evs.ToArray(); } }
		public void AddEvent(AnimationEvent evt) {
			evs.Add(evt);
			evs.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
		int next;
		AnimationClip cur;
		float t;

		public bool isPlaying { get { return cur != null; } }
		public int GetClipCount() { return clips.Count; }
		// adds a clip under a name; the first clip added becomes the default clip if there is none
		public void AddClip(AnimationClip c, string newName) {
			clips.RemoveAll(p => p.Key == newName);
			clips.Add(new KeyValuePair<string, AnimationClip>(newName, c));
			if(clip == null) clip = c;
		}
		public bool Play() { return Begin(clip); }
		public bool Play(string animation) { return Begin(clips.Find(p => p.Key == animation).Value); }
		public void Stop() { cur = null; t = 0f; }
		bool Begin(AnimationClip c) {
			if(c == null) return false;
			cur = c; t = 0f; next = 0;
			return true;
		}

		// advances the playing clip, sending each event whose time is reached; stops at the end
		protected internal override void OnEngineFrame() {
			AnimationClip c = cur;
			if(c == null) return;
			AnimationEvent[] ev = c.events;
			float end = t + Time.deltaTime, stop = Mathf.Min(end, c.length);
			while(next < ev.Length && ev[next].time <= stop && cur == c) Fire(ev[next++]);
			if(cur != c) return;
			if(end < c.length) t = end;
			else { cur = null; t = 0f; }
		}
		void Fire(AnimationEvent e) {
			System.Type p;
			if(!EngineHost.Receiver(gameObject, e.functionName, out p)) { Debug.LogError("animation of '" + name + "' calls " + e.functionName + ", which no script there has"); return; }
			object arg = p == typeof(string) ? (object)e.stringParameter : p == typeof(int) ? e.intParameter : p != null && p.IsEnum ? System.Enum.ToObject(p, e.intParameter) : null;
			SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
