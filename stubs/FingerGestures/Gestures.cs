// Stand-in for the FingerGestures library's gestures, recognizers and finger event detectors (written for this project from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase { Started, Updated, Ended }

// A distance on the screen, as the library reports it.
public struct ScreenSpan {
	public ScreenSpan(float centimeters) { Centimeters = centimeters; }
	public float Centimeters { get; private set; }
}

public abstract class TouchGesture {
	public Vector2 Position, StartPosition;
	public List<FingerGestures.Finger> Fingers = new List<FingerGestures.Finger>();
}

public class TapGesture : TouchGesture {}

public abstract class PhasedGesture : TouchGesture {
	public ContinuousGesturePhase Phase;
}

public class DragGesture : PhasedGesture {
	public Vector2 DeltaMove;
}

public class PinchGesture : PhasedGesture {
	public ScreenSpan Delta;
}

/// <summary>
/// Unlike the library's recognizers, these read no input; gestures arrive only through Raise.
/// </summary>
public abstract class GestureSource<T> : MonoBehaviour where T : TouchGesture {
	public event Action<T> OnGesture;
	internal void Raise(T gesture) { if (OnGesture != null) OnGesture(gesture); }
}

public class TapRecognizer : GestureSource<TapGesture> {}
public class DragRecognizer : GestureSource<DragGesture> {}
public class PinchRecognizer : GestureSource<PinchGesture> {}

public abstract class FingerArgs {
	public Vector2 Position;
}
public class FingerDownEvent : FingerArgs {}
public class FingerUpEvent : FingerArgs {}

public class FingerDownDetector : MonoBehaviour {
	public event Action<FingerDownEvent> OnFingerDown;
	internal void Raise(FingerDownEvent e) { if (OnFingerDown != null) OnFingerDown(e); }
}

public class FingerUpDetector : MonoBehaviour {
	public event Action<FingerUpEvent> OnFingerUp;
	internal void Raise(FingerUpEvent e) { if (OnFingerUp != null) OnFingerUp(e); }
}
