// Stand-in for the Daikon Forge GUI library's tweens and dfSpriteAnimation (written for this project from the game's calls).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The member of a component that a tween or an animation drives (a property or a field, by name).
public class DrivenMember {
	public Component Component;
	public string MemberName;
	public DrivenMember(Component component, string memberName) { Component = component; MemberName = memberName; }

	public void SetValue(object value) {
		if (Component == null) return;
		const BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		Type t = Component.GetType();
		PropertyInfo p = t.GetProperty(MemberName, f);
		if (p != null) { p.SetValue(Component, value); return; }
		FieldInfo fi = t.GetField(MemberName, f);
		if (fi == null) throw new MissingMemberException(t.Name, MemberName);
		fi.SetValue(Component, value);
	}
}

// Plays over Length seconds of stand-in time, advanced once a frame while its object is active.
public abstract class TimedPlay : MonoBehaviour {
	public float Length = 1f;
	float elapsed, length;
	bool playing;
	public bool IsPlaying { get { return playing; } }

	// A play runs with the Length and values it started with; changes made meanwhile are for the next play.
	public void Play() { elapsed = 0f; length = Length; playing = true; Begin(); Apply(0f); }
	protected virtual void Begin() {}
	public void Stop() { playing = false; }

	protected override void OnEngineFrame() {
		if (!playing) return;
		elapsed += Time.deltaTime;
		float t = length > 0f ? Math.Min(1f, elapsed / length) : 1f;
		Apply(t);
		if (t >= 1f) { playing = false; Completed(); }
	}
	protected abstract void Apply(float t);
	protected abstract void Completed();
}

public abstract class ValueTween<T> : TimedPlay {
	public DrivenMember Target;
	public T StartValue, EndValue;
	public event Action TweenCompleted;
	T from, to;

	// Stops and puts the target back to StartValue.
	public void Reset() { Stop(); if (Target != null) Target.SetValue(StartValue); }
	protected override void Begin() { from = StartValue; to = EndValue; }
	protected override void Apply(float t) { if (Target != null) Target.SetValue(t >= 1f ? to : Lerp(from, to, t)); }
	protected override void Completed() { if (TweenCompleted != null) TweenCompleted(); }
	protected abstract T Lerp(T a, T b, float t);
}

public class dfTweenFloat : ValueTween<float> {
	protected override float Lerp(float a, float b, float t) { return a + (b - a) * t; }
}

public class dfTweenVector2 : ValueTween<Vector2> {
	protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
}

public class dfTweenVector3 : ValueTween<Vector3> {
	protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) {
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}
}

// Shows Frames (sprite names) one after the other on Target (e.g. a dfSprite's SpriteName), in Direction.
public class dfSpriteAnimation : TimedPlay {
	public enum PlayDirection { Forward, Reverse }
	public PlayDirection Direction;
	public DrivenMember Target;
	public List<string> Frames = new List<string>();
	public event Action AnimationCompleted;

	protected override void Apply(float t) {
		if (Target == null || Frames.Count == 0) return;
		int i = Math.Min((int)(t * Frames.Count), Frames.Count - 1);
		Target.SetValue(Frames[Direction == PlayDirection.Forward ? i : Frames.Count - 1 - i]);
	}
	protected override void Completed() { if (AnimationCompleted != null) AnimationCompleted(); }
}
