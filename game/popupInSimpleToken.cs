/*
 * Writes valore into the campo field of the chiave game key when popUpIn is called.
 */
using UnityEngine;

public class popupInSimpleToken : MonoBehaviour 
{
	public string chiave;
	public string valore;
	public string campo = "value";

	public void popUpIn() 
	{
		UDEA.GameKeys.Set(chiave,valore,campo);
	}
}
