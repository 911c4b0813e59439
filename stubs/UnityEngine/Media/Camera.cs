// Stand-in for the Unity 4 engine's Camera (orthographic only; written for this project from the game's calls).
namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;

		// the first enabled camera on an active object tagged "MainCamera"
		public static Camera main {
			get {
				foreach(Camera c in Object.FindObjectsOfType<Camera>())
					if(c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToViewportPoint(Vector3 w) {
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		// a ray from the camera plane at that screen point along the view direction (+z)
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward); }
	}
}
