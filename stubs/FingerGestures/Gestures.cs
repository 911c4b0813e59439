// Stand-in for the FingerGestures library's gestures, recognizers and finger event detectors (written for this project from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

// A distance on the screen, as the library reports it.
public struct ScreenDistance {
	public ScreenDistance(float centimeters) { Centimeters = centimeters; }
	public float Centimeters { get; private set; }
}

public abstract class Gesture {
	public Vector2 Position, StartPosition;
	public List<FingerGestures.Finger> Fingers = new List<FingerGestures.Finger>();
}

public class TapGesture : Gesture {}

public abstract class ContinuousGesture : Gesture {
	public ContinuousGesturePhase Phase;
}

public class DragGesture : ContinuousGesture {
	public Vector2 DeltaMove;
}

public class PinchGesture : ContinuousGesture {
	public ScreenDistance Delta;
}

public abstract class GestureRecognizerTS<T> : MonoBehaviour where T : Gesture {
	public event Action<T> OnGesture;
	internal void Raise(T gesture) { if (OnGesture != null) OnGesture(gesture); }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture> {}
public class DragRecognizer : GestureRecognizerTS<DragGesture> {}
public class PinchRecognizer : GestureRecognizerTS<PinchGesture> {}

public abstract class FingerEvent {
	public Vector2 Position;
}
public class FingerDownEvent : FingerEvent {}
public class FingerUpEvent : FingerEvent {}

public class FingerDownDetector : MonoBehaviour {
	public event Action<FingerDownEvent> OnFingerDown;
	internal void Raise(FingerDownEvent e) { if (OnFingerDown != null) OnFingerDown(e); }
}

public class FingerUpDetector : MonoBehaviour {
	public event Action<FingerUpEvent> OnFingerUp;
	internal void Raise(FingerUpEvent e) { if (OnFingerUp != null) OnFingerUp(e); }
}
