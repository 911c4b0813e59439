/// <summary>
/// The game's own options in SRDebugger's options panel.
/// </summary>
public partial class SROptions {
	/// <summary>
	/// The scene's current zoom factor, written every frame by _debugMe.
	/// </summary>
	public float fattore_zoom { get; set; }
}
