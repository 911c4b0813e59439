// Stand-in for SRDebugger's options container: one shared instance; the game's options are its own part of the class.
public partial class SROptions {
	static readonly SROptions current = new SROptions();
	public static SROptions Current { get { return current; } }
}
