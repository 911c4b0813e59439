/*
 * Keeps its GameObject across scene loads when attivo is set before Awake.
 */
using UnityEngine;

public class noDestrpy : MonoBehaviour 
{
	public bool attivo = true;
	
	void Awake()
	{
		if(attivo)
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}
}
