/*
 * At Start, writes valore into field campo of the game key chiave.
 */
using UnityEngine;

public class singleToken : MonoBehaviour {
	public string chiave;
	public string campo;
	public string valore;
	void Start(){
		UDEA.GameKeys.Set(chiave, valore, campo);
	}
}
