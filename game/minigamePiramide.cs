/*
 * Runs a peg-swapping puzzle. Start saves each the_rotswap child's local position under the
 * "rswppos" key and copies the hole positions. Checking stays off until the first popUpIn call.
 * After that, swapDone counts moves, and after three it compares pegs with holes. On a match it
 * plays the particles and stores the token value; otherwise goHome moves every moved peg back,
 * clears the counters and turns checking on again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class minigamePiramide : MonoBehaviour 
{
	public List<ente>pioli = new List<ente>();
	public List<ente>buchi = new List<ente>();
	public ParticleSystem part;
	public string token;
	public string valore;
	private List<Vector3>buchiPos = new List<Vector3>();
	private List<ente>pioliAll = new List<ente>();
	private List<ente>mossi = new List<ente>();
	
	private ente[] arrayEnti;
	private bool noCheck;
	private int contaMosse;
	private int contaGiusti;
	private static Action<ente> lc;
	private bool firstRun = true;
	
	void Start () {
		arrayEnti = GetComponentsInChildren<ente>();
		foreach(ente ent in arrayEnti){
			if(ent.tipo==dt.tp.the_rotswap)pioliAll.Add(ent);
		}
		
		pioliAll.ForEach(delegate (ente piolo) {
			// Saves the position as text with ten decimals, so goHome can copy it back into
			// "opos".
			UDEA.GameKeys.Set(piolo.id, piolo.transform.localPosition.ToString("f10"), "rswppos");
		});
		
		buchiPos.Clear();
		buchi.ForEach(delegate (ente obj) {
			buchiPos.Add(obj.transform.localPosition);
		});
		
		mossi.Clear();
		noCheck = true;
		
		if(part!=null){
			part.renderer.sortingLayerName = "CLOSEUP";
			part.renderer.sortingOrder = 200;
		}
	}
	
	public void popUpIn(){
		if (!firstRun)return;
		firstRun = false;
		noCheck = false;
	}
	
	public void swapDone(ente[] ent){
		if(noCheck)return;
		// Collects each moved peg only once, so goHome moves it back once even if it was swapped
		// several times.
		foreach (ente item in ent)
		{
			if(!(mossi.Contains(item)))mossi.Add(item);
		}
		
		contaMosse++;
		// Example: the third swapDone sets noCheck and evaluates after 0.2 s. Swaps that arrive in
		// between are ignored.
		if(contaMosse==3){
			noCheck = true;
			Invoke("mosseCompletate",0.2f);	
		}
	}

	public void checkROTSWAP(ente ent)
	{
		// Snaps the peg to the position stored under its "opos" key.
		cmlData snode = UDEA.GameKeys.GetFirstNodeOfType(ent.id);
		ent.transform.localPosition = snode.Vector("opos");
	}
	
	private void mosseCompletate(){
		buchiPos.ForEach(delegate (Vector3 pos) {
			pioli.ForEach(delegate (ente obj) {
				// Tests every hole against every peg in pioli; only exactly three pairs closer
				// than 0.1 units count as solved.
				if(Vector3.Distance(obj.transform.localPosition,pos)<0.1f)contaGiusti++;
			});
		});
		
		if(contaGiusti!=3)StartCoroutine("goHome");
		else {
			if(part!=null)part.Play();
			Invoke("giocoCompletato",0.2f);
		}
		CancelInvoke("mosseCompletate");
	}
	
	public void giocoCompletato(){
		// Writes the result only when both token and valore are filled in.
		if(token!=string.Empty && valore!=string.Empty){
			UDEA.GameKeys.Set(token,valore);
		}
		CancelInvoke("giocoCompletato");
	}
	
	public void resetGame(){
		StartCoroutine("goHome");
	}
	
	IEnumerator goHome(){
		foreach(ente piolo in mossi){
			// Copies the peg's saved start position into "opos" before posBack, so the peg returns
			// there. Each peg waits one frame before the next.
			UDEA.GameKeys.Set(piolo.id, UDEA.GameKeys.Value(piolo.id, "rswppos"), "opos");
			piolo.posBack();
			yield return new WaitForEndOfFrame();
		}
		mossi.Clear();
		contaMosse = 0;
		contaGiusti = 0;
		yield return new WaitForEndOfFrame();
		// Checking resumes only after the list and counters are cleared and one more frame has
		// passed.
		noCheck = false;
		StopCoroutine("goHome");
	}
}
