// Stand-in for the Daikon Forge GUI library's controls and dfGUIManager (written for this project from the game's calls).
using System;
using UnityEngine;

public class dfButton : dfControl {
	public string BackgroundSprite, HoverSprite;
}

public class dfLabel : dfControl {
	public string Text = "";
	public bool AutoSize;
}

public class dfSprite : dfControl {
	public string SpriteName;
	float fill = 1f;
	public float FillAmount { get { return fill; } set { fill = Math.Max(0f, Math.Min(1f, value)); } }
}

public class dfTextureSprite : dfControl {
	public Texture Texture;
}

public class dfPanel : dfControl {
	public string BackgroundSprite;
}

public class dfScrollPanel : dfControl {
	public Vector2 ScrollPosition;
}

public class dfGUIManager : MonoBehaviour {
	static dfControl active;
	// Height of the GUI's own coordinate space; the screen is scaled to it.
	public int FixedHeight = 768;
	Camera renderCamera;

	// The control with the input focus (Focus/Unfocus); a control that is gone, hidden or disabled loses it.
	public static dfControl ActiveControl {
		get { if (active != null && !active.CanReceiveInput) active = null; return active; }
		set { active = value; }
	}

	public Camera RenderCamera {
		get {
			if (renderCamera != null) return renderCamera;
			Camera own = GetComponent<Camera>();
			return own != null ? own : Camera.main;
		}
		set { renderCamera = value; }
	}

	// A point of the scene in GUI coordinates: pixels of the GUI space from its top-left corner.
	public Vector2 WorldPointToGUI(Vector3 worldPoint) {
		Camera cam = Camera.main != null ? Camera.main : RenderCamera;
		Vector3 s = cam.WorldToScreenPoint(worldPoint);
		float k = (float)FixedHeight / Screen.height;
		return new Vector2(s.x * k, (Screen.height - s.y) * k);
	}

	// Host: what a click of the pointer on the control does: it takes the focus and raises its Click.
	public static void Click(dfControl control) {
		if (!control.CanReceiveInput) return;
		control.Focus();
		control.DoClick();
	}

	// Host: drags source and drops it on target (null: on nothing); returns the drag's final arguments.
	public static dfDragEventArgs DoDragDrop(dfControl source, dfControl target) {
		return source.RunDragDrop(target);
	}
}
