// Types of the game's entities (tp) and the notes of the note game (nota).
namespace dt {
	public enum tp {
		the_alenabled, the_neutral, the_pass, the_lock, the_hitem, the_venabls, the_rotswap, the_openscene,
		the_kinsat, the_cpopup, the_closeup, the_sloted, the_container, zz_felem, zz_dropper, zz_pila,
		menuTrn, slot, persistente, oggetto, trigger, button, firestarter, standalone, puzzle, portagioco
	}

	/// <summary>
	/// Notes 0-16 are semitones up from Do and are cast from ints; Stop and Play are commands, outside that range.
	/// </summary>
	public enum nota {
		Play = -2, Stop = -1,
		Do = 0, DoD, Re, ReD, Mi, Fa, FaD, Sol, SolD, La, LaD, Si, Do2, DoD2, Re2, ReD2, Mi2
	}
}
