using UnityEngine;

//al caricamento della scena aggiunge periodo solo se rispettata condizione
public class multiTokenConCheck : MonoBehaviour 
{
	public string requireChiave;
	public string requireCampo;
	public string requireValore;
	
	public string[] nome;
	public string[] campo;
	public string[] valore;
	

	
	// Use this for initialization
	void Start () 
	{
		// The tokens are written only when the required key's field equals the required value
		// exactly, as a string.
		if(UDEA.GameKeys.Value(requireChiave,requireCampo) == requireValore)
		{
			for(int i=0;i<nome.Length;i++)
			{
				UDEA.GameKeys.Set(nome[i],valore[i],campo[i]);
			}
		}
	}
}
