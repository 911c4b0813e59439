// The game's own options in SRDebugger's options panel.
public partial class SROptions {
	// The scene's current zoom factor, written every frame by _debugMe.
	public float fattore_zoom { get; set; }
}
