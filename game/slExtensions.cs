using UnityEngine;

/// <summary>
/// Shortcuts used all over the game: sounds at the player's SFX volume, colours with another alpha.
/// </summary>
public static class slExtensions {
	/// <summary>
	/// The SFX volume the player chose (key audioSFXvolume); before the keys exist the source keeps its own.
	/// </summary>
	static float sfx(AudioSource s) {
		return UDEA.GameKeys != null ? UDEA.GameKeys.Valuef("audioSFXvolume", "value") : s.volume;
	}

	public static void slPlay(this AudioSource s) {
		s.pitch = 1f;
		s.volume = sfx(s);
		s.Play();
	}

	/// <summary>
	/// Pitch picked at random between min and max, so repeated sounds do not all sound the same.
	/// </summary>
	public static void slPlay(this AudioSource s, float min, float max) {
		s.volume = sfx(s);
		s.pitch = Random.Range(min, max);
		s.Play();
	}

	public static void slPlayPlain(this AudioSource s, float volume) {
		s.volume = volume;
		s.Play();
	}

	public static void slStop(this AudioSource s) {
		s.Stop();
	}

	public static Color Alpha(this Color c, float a) {
		return new Color(c.r, c.g, c.b, a);
	}

	public static Color ZeroAlpha(this Color c) {
		return new Color(c.r, c.g, c.b, 0f);
	}
}
