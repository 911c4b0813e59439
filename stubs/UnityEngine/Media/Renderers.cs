// Stand-in for the Unity 4 engine's renderers, sprites, materials and particle systems (written for this project from the game's calls).
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Component {
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Material : Object {
		internal int owner;
		public Color color = Color.white;
	}

	public class Sprite : Object {
		public Vector2 size { get; private set; }
		public static Sprite Create(string name, float width, float height) {
			Sprite s = new Sprite { size = new Vector2(width, height) };
			s.name = name;
			return s;
		}
	}

	public class Renderer : Component {
		static readonly List<string> layers = new List<string> { "Default" };
		Material mat;
		public bool enabled = true;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName {
			get { return sortingLayerID >= 0 && sortingLayerID < layers.Count ? layers[sortingLayerID] : ""; }
			set {
				int i = layers.IndexOf(value);
				if(i < 0) { i = layers.Count; layers.Add(value); }
				sortingLayerID = i;
			}
		}
		// one material per renderer (a renderer copied by Instantiate makes its own copy)
		public Material material {
			get {
				if(mat == null || mat.owner != GetInstanceID()) mat = new Material { owner = GetInstanceID(), color = mat != null ? mat.color : Color.white };
				return mat;
			}
		}
		protected virtual Vector2 localSize { get { return Vector2.zero; } }
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				Vector2 z = localSize;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(z.x * s.x), Mathf.Abs(z.y * s.y), 0f));
			}
		}
		public bool isVisible {
			get {
				Camera c = Camera.main;
				if(!enabled || !gameObject.activeInHierarchy || c == null) return false;
				Bounds b = bounds;
				Vector3 p = c.transform.position;
				float hh = c.orthographicSize, hw = hh * c.aspect;
				// This stub checks only Camera.main's orthographic rectangle against the bounds,
				// unlike Unity, where isVisible is true when any camera renders the object.
				return b.max.x >= p.x - hw && b.min.x <= p.x + hw && b.max.y >= p.y - hh && b.min.y <= p.y + hh;
			}
		}
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
		public Sprite sprite;
		protected override Vector2 localSize { get { return sprite != null ? sprite.size : Vector2.zero; } }
	}

	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[2];
		public void SetPosition(int index, Vector3 position) {
			if(index < 0 || index >= points.Length) { Debug.LogError("the line of '" + name + "' has no point " + index + "; it has " + points.Length); return; }
			points[index] = position;
		}
		/// <summary>
		/// Widths are ignored in this stub, unlike Unity, where SetWidth sets the line's start and
		/// end widths.
		/// </summary>
		public void SetWidth(float start, float end) { }
	}

	public class ParticleSystemRenderer : Renderer {
		public float velocityScale;
	}

	public class ParticleSystem : Component {
		public struct Particle {
			public float size;
		}
		public Color startColor = Color.white;
		public float startSize = 1f, gravityModifier;
		public int maxParticles = 1000;
		List<Particle> parts = new List<Particle>();
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) {
			foreach(ParticleSystem p in Group(withChildren)) { p.playing = true; p.Emit(); }
		}
		// particles here have no lifetime: a stopped system lets go of them at once
		public void Stop() { foreach(ParticleSystem p in Group(true)) { p.playing = false; p.parts.Clear(); } }
		public void Clear() { foreach(ParticleSystem p in Group(true)) p.parts.Clear(); }
		public int GetParticles(Particle[] particles) {
			int n = Mathf.Min(parts.Count, particles.Length);
			parts.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size) {
			parts.Clear();
			for(int i = 0; i < size && i < particles.Length && i < maxParticles; i++) parts.Add(particles[i]);
		}
		List<ParticleSystem> Group(bool withChildren) {
			List<ParticleSystem> g = new List<ParticleSystem> { this };
			if(withChildren) foreach(ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if(p != this) g.Add(p);
			return g;
		}
		void Emit() {
			while(parts.Count < maxParticles) parts.Add(new Particle { size = startSize });
		}
		/// <summary>
		/// A playing system is topped up to maxParticles on play and on each engine frame, unlike
		/// Unity, which emits at the system's rate over time.
		/// </summary>
		protected internal override void OnEngineFrame() { if(playing) Emit(); }
	}
}
