using UnityEngine;

//per settare token al caricamento della scena
public class multiToken : MonoBehaviour 
{
	public string[] nome;
	public string[] campo;
	public string[] valore;
	
	// Use this for initialization
	void Start () 
	{
		// The three arrays are paired by index; campo and valore need at least as many entries as
		// nome.
		for(int i=0;i<nome.Length;i++)
		{
			UDEA.GameKeys.Set(nome[i],valore[i],campo[i]);
		}
	}
}
