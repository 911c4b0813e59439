// Stand-in for the FingerGestures library's entry class; the host delivers its touches through it (written for this project from the game's calls).
using UnityEngine;

public static class FingerGestures {
	public class Finger {
		public int Index;
		public Finger(int index) { Index = index; }
	}

	static Vector2 dragStart, dragLast, pinchStart;

	// Host: each raises its event on every enabled recognizer or detector of an active object, with the pointer there.
	public static void Tap(Vector2 pos) {
		Send<TapRecognizer, TapGesture>(With(new TapGesture(), pos, pos, 1));
	}

	public static void DragStart(Vector2 pos) {
		dragStart = dragLast = pos;
		Drag(pos, ContinuousGesturePhase.Started);
	}
	public static void DragMove(Vector2 pos) { Drag(pos, ContinuousGesturePhase.Updated); }
	public static void DragEnd(Vector2 pos) { Drag(pos, ContinuousGesturePhase.Ended); }

	static void Drag(Vector2 pos, ContinuousGesturePhase phase) {
		DragGesture g = With(new DragGesture { Phase = phase }, pos, dragStart, 1);
		g.DeltaMove = new Vector2(pos.x - dragLast.x, pos.y - dragLast.y);
		dragLast = pos;
		Send<DragRecognizer, DragGesture>(g);
	}

	public static void PinchStart(Vector2 center, float deltaCm) {
		pinchStart = center;
		Pinch(center, deltaCm, ContinuousGesturePhase.Started);
	}
	public static void PinchMove(Vector2 center, float deltaCm) { Pinch(center, deltaCm, ContinuousGesturePhase.Updated); }
	public static void PinchEnd(Vector2 center) { Pinch(center, 0f, ContinuousGesturePhase.Ended); }

	static void Pinch(Vector2 center, float deltaCm, ContinuousGesturePhase phase) {
		Send<PinchRecognizer, PinchGesture>(With(new PinchGesture { Phase = phase, Delta = new ScreenSpan(deltaCm) }, center, pinchStart, 2));
	}

	public static void FingerDown(Vector2 pos) {
		Input.mousePosition = pos;
		foreach (FingerDownDetector d in Live<FingerDownDetector>()) if (Alive(d)) d.Raise(new FingerDownEvent { Position = pos });
	}

	public static void FingerUp(Vector2 pos) {
		Input.mousePosition = pos;
		foreach (FingerUpDetector d in Live<FingerUpDetector>()) if (Alive(d)) d.Raise(new FingerUpEvent { Position = pos });
	}

	static T With<T>(T g, Vector2 pos, Vector2 start, int fingers) where T : TouchGesture {
		g.Position = pos;
		g.StartPosition = start;
		for (int i = 0; i < fingers; i++) g.Fingers.Add(new Finger(i));
		return g;
	}

	static void Send<R, T>(T gesture) where R : GestureSource<T> where T : TouchGesture {
		Input.mousePosition = gesture.Position;
		foreach (R r in Live<R>()) if (Alive(r)) r.Raise(gesture);
	}

	static T[] Live<T>() where T : MonoBehaviour { return UnityEngine.Object.FindObjectsOfType<T>(); }

	// Checked again before each delivery: an earlier handler may have switched it off or destroyed it.
	static bool Alive(MonoBehaviour b) { return b != null && b.enabled && b.gameObject.activeInHierarchy; }
}
