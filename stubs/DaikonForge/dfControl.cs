// Stand-in for the Daikon Forge GUI library's dfControl and its event arguments (written for this project from the game's calls).
using System;
using System.Reflection;
using UnityEngine;

public class ControlArgs {
	public bool Used { get; internal set; }
	public void Use() { Used = true; }
}

public class dfMouseEventArgs : ControlArgs {}

public enum dfDragDropState { None, Dragging, Dropped, Cancelled }

public class dfDragEventArgs : ControlArgs {
	public dfDragDropState State;
	public object Data;
}

public class dfControl : MonoBehaviour {
	public event Action<dfControl, dfMouseEventArgs> Click;
	public event Action<dfControl, dfDragEventArgs> DragStart, DragDrop, DragEnd;
	public Color Color = new Color(1f, 1f, 1f, 1f);
	public int ZOrder;
	public float Width, Height;
	public Vector3 RelativePosition;
	bool isVisible = true, isEnabled = true;
	float opacity = 1f;

	public float Opacity { get { return opacity; } set { opacity = Math.Max(0f, Math.Min(1f, value)); } }
	public bool IsVisible { get { return isVisible; } set { isVisible = value; if (!value) Unfocus(); } }
	public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; if (!value) Unfocus(); } }
	public Vector2 Size { get { return new Vector2(Width, Height); } set { Width = value.x; Height = value.y; } }
	// Position is the relative position with the y axis pointing up, RelativePosition has it pointing down.
	public Vector3 Position { get { return new Vector3(RelativePosition.x, -RelativePosition.y, RelativePosition.z); } set { RelativePosition = new Vector3(value.x, -value.y, value.z); } }

	public dfControl Parent { get {
		for (Transform t = transform.parent; t != null; t = t.parent) {
			dfControl c = t.GetComponent<dfControl>();
			if (c != null) return c;
		}
		return null;
	} }

	// Takes input only when it, and every control above it, is visible and enabled on an active object.
	public bool CanReceiveInput { get {
		if (!gameObject.activeInHierarchy) return false;
		for (dfControl c = this; c != null; c = c.Parent) if (!c.enabled || !c.isVisible || !c.isEnabled) return false;
		return true;
	} }

	public void Enable() { IsEnabled = true; }
	public void Disable() { IsEnabled = false; }
	public void Show() { IsVisible = true; }
	public void Hide() { IsVisible = false; }
	public void Focus() { if (CanReceiveInput) dfGUIManager.ActiveControl = this; }
	public void Unfocus() { if (dfGUIManager.ActiveControl == this) dfGUIManager.ActiveControl = null; }

	public void BringToFront() {
		int top = ZOrder;
		foreach (dfControl c in Siblings()) if (c != this && c.ZOrder >= top) top = c.ZOrder + 1;
		ZOrder = top;
	}

	dfControl[] Siblings() {
		Transform p = transform.parent;
		dfControl[] all = p != null ? p.GetComponentsInChildren<dfControl>() : UnityEngine.Object.FindObjectsOfType<dfControl>();
		return Array.FindAll(all, c => c.transform.parent == p);
	}

	public dfGUIManager GetManager() {
		dfGUIManager m = GetComponentInParent<dfGUIManager>();
		return m != null ? m : UnityEngine.Object.FindObjectOfType<dfGUIManager>();
	}

	// A click at the pointer: raised on this control, then on each control above it until a handler uses it.
	public void DoClick() {
		if (!CanReceiveInput) return;
		dfMouseEventArgs args = new dfMouseEventArgs();
		for (dfControl c = this; c != null && !args.Used; c = c.Parent) if (c.Click != null) c.Click(c, args);
	}

	// A drag from this control dropped on target (null: dropped on nothing). DragStart and DragDrop go up
	// the controls until a handler uses them (on each control: its object's scripts' OnDragStart or OnDragDrop
	// methods first, then the event's handlers); DragStart must set the state Dragging, and a DragDrop that is
	// not used, or leaves the state Dragging, cancels the drop. DragEnd is raised on this control.
	internal dfDragEventArgs RunDragDrop(dfControl target) {
		dfDragEventArgs args = new dfDragEventArgs();
		if (!CanReceiveInput) return args;
		for (dfControl c = this; c != null && !args.Used; c = c.Parent) Raise(c, "OnDragStart", c.DragStart, args);
		if (args.State != dfDragDropState.Dragging) return args;
		args.Used = false;
		if (target != null && target.CanReceiveInput)
			for (dfControl c = target; c != null && !args.Used; c = c.Parent) Raise(c, "OnDragDrop", c.DragDrop, args);
		if (!args.Used || args.State == dfDragDropState.Dragging) args.State = dfDragDropState.Cancelled;
		args.Used = false;
		if (DragEnd != null) DragEnd(this, args);
		return args;
	}

	// A script whose method is among the event's handlers too is called once, as a handler.
	static void Raise(dfControl c, string method, Action<dfControl, dfDragEventArgs> handlers, dfDragEventArgs args) {
		Type[] sig = { typeof(dfControl), typeof(dfDragEventArgs) };
		foreach (MonoBehaviour m in c.GetComponents<MonoBehaviour>()) {
			if (args.Used) return;
			MethodInfo mi = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, sig, null);
			if (mi != null && (handlers == null || !Array.Exists(handlers.GetInvocationList(), d => d.Target == (object)m && d.Method == mi))) mi.Invoke(m, new object[] { c, args });
		}
		if (!args.Used && handlers != null) handlers(c, args);
	}
}
