/*
 * Groups child pieces into lines and judges the puzzle. Each string in linee lists piece ids
 * separated by commas or spaces. After every flip, the puzzle counts as solved when no line has
 * minVal equal states in a row; the token key is then set to 1.
 */
using UnityEngine;

public class vucciriaFontanaGameMaster : MonoBehaviour {
	//------------------------------------ Variabili editabili dall'editor sono public
	public int minVal = 3;
	public string token;
	[HideInInspector]
	public bool noclick;
	public string[] linee;

	public AudioSource suonoFlip;

	vucciriaFontanaGamePuls[][] elementi;
	bool completo;
	int contatore;
	int ix;
	int jx;
	int ex;
	int kx;
	vucciriaFontanaGamePuls[] tutti;

	void Start () {
		if(UDEA.GameKeys.Valuei(token,"value") == 0){
			tutti = transform.GetComponentsInChildren<vucciriaFontanaGamePuls>();
			elementi = new vucciriaFontanaGamePuls[linee.Length][];
			for(ix=0;ix<linee.Length;ix++){
				string[] ids = linee[ix].Split(new char[]{',',' '},System.StringSplitOptions.RemoveEmptyEntries);
				elementi[ix] = new vucciriaFontanaGamePuls[ids.Length];
				for(ex=0;ex<ids.Length;ex++){
					for(jx=0;jx<tutti.Length;jx++){
						// The first child with a matching id fills the slot. An id with no match
						// leaves a null entry.
						if(ids[ex] == tutti[jx].id){
							elementi[ix][ex] = tutti[jx];
							break;
						}
					}
				}
				ids = null;
			}
			tutti = null;
		}
	}
	
	public void checkState(){
		noclick = true;
		completo = true;
		for(ix=0;ix<elementi.Length;ix++){
			// This counts runs of equal states. For example, with minVal 3, states T,T,F,F,F make
			// a run of three and fail the check.
			contatore = 1;
			for(jx=1;jx<elementi[ix].Length;jx++){
				if(elementi[ix][jx].stato != elementi[ix][jx-1].stato){
					contatore = 1;
				}else{
					contatore++;
					if(contatore == minVal){
						completo = false;
						break;
					}
				}
			}
			if(!completo){
				break;
			}
		}
		// On success noclick stays true, so every piece ignores further taps.
		if(completo){
			UDEA.GameKeys.Seti(token,1);
		}else{
			noclick = false;
		}
	}
}
