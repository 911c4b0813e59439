/*
 * Writes valore into field campo of key chiave; with tokenCheck set it writes only once, marking
 * tokenCheck's value "1".
 */
using UnityEngine;

public class simpleToken : MonoBehaviour {
	public string chiave;
	public string campo;
	public string valore;
	public string tokenCheck;
	private void tokenSet(){
		if(tokenCheck == string.Empty){
			UDEA.GameKeys.Set(chiave, valore, campo);
		}
		else{
			if(UDEA.GameKeys.Value(tokenCheck, "value") != "1"){
				UDEA.GameKeys.Set(chiave, valore, campo);
				UDEA.GameKeys.Set(tokenCheck, "1", "value");
			}
		}
		
	}
}
