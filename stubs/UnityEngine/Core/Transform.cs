// Stand-in for the Unity 4 engine's Transform (written for this project from the game's calls).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();
		internal Vector3 lpos;
		internal Quaternion lrot = Quaternion.identity;
		internal Vector3 lscale = new Vector3(1f, 1f, 1f);

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Transform parent { get { return par; } set { SetParent(value); } }
		// moves under p (null: to the root), keeping its place, turn and size in the world
		void SetParent(Transform p) {
			if(ReferenceEquals(p, par)) return;
			for(Transform t = p; t != null; t = t.par) if(ReferenceEquals(t, this)) { Debug.LogError("'" + name + "' can't hang under itself or one of its children; its parent stays"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			EngineHost.ChangeHierarchy(go, () => {
				if(par != null) par.kids.Remove(this);
				par = p;
				if(p != null) p.kids.Add(this);
			});
			position = wp;
			rotation = wr;
			lscale = p == null ? ws : Div(ws, p.lossyScale);
		}
		public Transform root { get { Transform t = this; while(t.par != null) t = t.par; return t; } }
		public Transform GetChild(int index) { return kids[index]; }
		public Transform Find(string name) {
			Transform t = this;
			foreach(string n in name.Split('/')) {
				t = t.kids.Find(k => k.name == n);
				if(t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Vector3 position {
			get { return par == null ? lpos : par.rotation * Vector3.Scale(par.lossyScale, lpos) + par.position; }
			set { lpos = par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale); }
		}
		public Quaternion rotation {
			get { return par == null ? lrot : par.rotation * lrot; }
			set { lrot = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		/// <summary>
		/// Multiplies scales axis by axis and ignores parent rotations; Unity's lossyScale also
		/// reflects rotated parents with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return par == null ? lscale : Vector3.Scale(par.lossyScale, lscale); } }
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}
}
