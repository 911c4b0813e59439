// Stand-in for the Unity 4 engine's Rect, Ray and Bounds (written for this project from the game's calls).
namespace UnityEngine {
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
	}

	public struct Ray {
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } }
		public Vector3 direction { get { return d; } }
		public Vector3 GetPoint(float distance) { return o + d * distance; }
	}

	public struct Bounds {
		Vector3 c, e;
		public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }
		public Vector3 extents { get { return e; } }
		public Vector3 min { get { return c - e; } }
		public Vector3 max { get { return c + e; } }
	}
}
