/*
 * If the vuotadest key has a value, loads the scene it names after a quarter of a second.
 */
using UnityEngine;

public class loadavuoto : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		if(UDEA.GameKeys.Value("vuotadest","value") != string.Empty)
		{
			Invoke("carica",0.25f);
		}
	}
	
	void carica()
	{
		Application.LoadLevel(UDEA.GameKeys.Value("vuotadest","value"));
	}
}
