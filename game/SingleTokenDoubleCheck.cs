/*
 * On start, sets one game key field to valore when two other key fields already hold their
 * required values.
 */
using UnityEngine;

public class SingleTokenDoubleCheck : MonoBehaviour {

	public string require1Chiave;
	public string require1Campo;
	public string require1Valore;
	

	public string require2Chiave;
	public string require2Campo;
	public string require2Valore;
	

	public string chiave;
	public string campo;
	public string valore;

	// Use this for initialization
	void Start () {
				// The third condition skips the write when the target already holds valore.
				if (UDEA.GameKeys.Value (require1Chiave, require1Campo) == require1Valore &&
			UDEA.GameKeys.Value (require2Chiave, require2Campo) == require2Valore &&
			UDEA.GameKeys.Value (chiave, campo) != valore) {
						UDEA.GameKeys.Set (chiave, valore, campo);
				}
	}

}
