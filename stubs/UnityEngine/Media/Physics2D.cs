// Stand-in for the Unity 4 engine's 2D colliders, Physics2D.RaycastAll and 2D trigger messages (written for this project from the game's calls).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// every collider is box-shaped: `size` (settable) at transform.position + offset, scaled by lossyScale
	public class Collider2D : Behaviour {
		public Vector2 size = new Vector2(1f, 1f), offset;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static int lastFrame = -1;
		static float lastTime = -1f;

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale, p = transform.position;
				return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z),
					new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
		internal static List<Collider2D> Live() {
			return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
		}

		// once a frame: OnTriggerEnter2D to both colliders of each pair that starts to overlap
		protected internal override void OnEngineFrame() {
			if(Time.frameCount == lastFrame && Time.time == lastTime) return;
			lastFrame = Time.frameCount; lastTime = Time.time;
			List<Collider2D> all = Live();
			Bounds[] b = all.Select(c => c.bounds).ToArray();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collider2D)> enter = new List<(Collider2D, Collider2D)>();
			for(int i = 0; i < all.Count; i++)
				for(int j = i + 1; j < all.Count; j++) {
					if(b[i].max.x < b[j].min.x || b[j].max.x < b[i].min.x || b[i].max.y < b[j].min.y || b[j].max.y < b[i].min.y) continue;
					var k = all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]);
					now.Add(k);
					if(!touching.Contains(k)) enter.Add(k);
				}
			touching = now;
			foreach(var (a, c) in enter) {
				if(a) a.SendMessage("OnTriggerEnter2D", c, SendMessageOptions.DontRequireReceiver);
				if(c) c.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class BoxCollider2D : Collider2D {
	}

	public class PolygonCollider2D : Collider2D {
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D {
		// every enabled collider on an active object that the ray meets; a zero direction tests the point only.
		// Sorted by distance along the ray, then front to back (z ascending).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) {
			List<(float d, float z, RaycastHit2D h)> hits = new List<(float, float, RaycastHit2D)>();
			foreach(Collider2D c in Collider2D.Live()) {
				Bounds b = c.bounds;
				float t0 = 0f, t1 = float.PositiveInfinity;
				if(!Slab(origin.x, direction.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, direction.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
				hits.Add((t0, c.transform.position.z, new RaycastHit2D { collider = c, point = new Vector2(origin.x + direction.x * t0, origin.y + direction.y * t0) }));
			}
			return hits.OrderBy(h => h.d).ThenBy(h => h.z).Select(h => h.h).ToArray();
		}
		static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1) {
			if(d == 0f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			if(a > b) { float x = a; a = b; b = x; }
			t0 = Mathf.Max(t0, a); t1 = Mathf.Min(t1, b);
			return t0 <= t1;
		}
	}
}
