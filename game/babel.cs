/*
 * Holds a shared translation table and looks up text codes in it. Traduzione must be set before
 * trd is called.
 */
using UnityEngine;

public class babel : MonoBehaviour {

    static CML _traduzione;
    public static CML Traduzione {
        get {
            return _traduzione;
        }
        set {
            _traduzione = value;
        }
    }

	/// <summary>
	/// Takes the first node typed as the code and returns its field for sC.sysLang, falling back to
	/// sC.defaultLang when that is empty. An unknown code gives an empty string.
	/// </summary>
	public static string trd(string codice)
    {
        cmlData dato = Traduzione.GetFirstNodeOfType(codice);
        if (dato != null)
        {
            string rispo = dato.String(sC.sysLang);
            if (rispo == string.Empty) rispo = dato.String (sC.defaultLang);
            return rispo;
        }
		return string.Empty;
    }
}
