/*
 * Runs a pouring minigame on one vessel. Each tap pours a tenth of one of three colours, chosen by
 * the vessel's horizontal position. The fill line rises and takes the colour mix weighted by the
 * share of each pour. When the level reaches 1, the shares are compared with percA, percB and
 * percC: a match completes the game and sets the token key to 1; a mismatch drains the vessel.
 * notap and myente.draggable are locked during animations. The reset and skip controls drive
 * doSvuota and skipGame.
 */
using UnityEngine;
using System.Collections;
using System;

public class vinaiogamePuls : MonoBehaviour {
	public string token;
	public Transform flusso;
	public Transform spina;
	public Transform livello;
	public Transform fondo;
	public Transform cima;
	public Transform riemp;
	public Transform bordoLivelloSX;
	public Transform bordoLivelloDX;
	public ParticleSystem part;
	public ParticleSystem partCompletato;
	public Color colorA;
	public Color colorB;
	public Color colorC;
	public float percA;
	public float percB;
	public float percC;
	public SpriteRenderer spinaA;
	public SpriteRenderer spinaB;
	public SpriteRenderer spinaC;

	public AudioSource suonoA;
	public AudioSource suonoB;
	public AudioSource suonoC;
	public AudioSource suonoComplete;

	public int livelloFlusso;
	public int livelloRiempimento;
	public int livelloParticellare;
	public int livelloParticellareCompletato;
	int myinst;
	Transform partTrn;
	Transform trn;
	SpriteRenderer rende;
	RaycastHit2D hitter;
	RaycastHit2D[] hit;
	vinaiogamePuls hitMe;
	LineRenderer riempiLine;
	LineRenderer flussoLine;
	float ix;
	float vel = 4;
	float incr = 0.1f;
	float percLivello;
	float valA;
	float valB;
	float valC;
	float aPercA;
	float aPercB;
	float aPercC;
	float largRiempi;
	ente myente;
	bool notap;
	bool indrag;
	Color oldColor;
	Color newColor;
	
	void Start () {
		// Setup and gesture subscriptions happen only while the token key reads 0, so a finished
		// game stays inert.
		if(UDEA.GameKeys.Valuei(token,"value") == 0){
			notap = false;
			myente = this.GetComponent<ente>();
			myinst = transform.GetInstanceID();
			trn = this.transform;
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			sC.cameraMain.GetComponent<DragRecognizer>().OnGesture += OnDrag;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			rende = this.GetComponent<SpriteRenderer>();
			flussoLine = flusso.GetComponent<LineRenderer>();
			// The lines and particles take the sprite's sorting layer and use the configured
			// orders so they draw relative to the vessel.
			flussoLine.sortingLayerID = rende.sortingLayerID;
			flussoLine.sortingOrder = livelloFlusso;
			riempiLine = riemp.GetComponent<LineRenderer>();
			riempiLine.sortingLayerID = rende.sortingLayerID;
			riempiLine.sortingOrder = livelloRiempimento;
			partTrn = part.transform;
			part.renderer.sortingLayerID = rende.sortingLayerID;
			part.renderer.sortingOrder = livelloParticellare;
			partCompletato.renderer.sortingLayerID = rende.sortingLayerID;
			partCompletato.renderer.sortingOrder = livelloParticellareCompletato;
			percLivello = 0;
			valA = 0;
			valB = 0;
			valC = 0;
			aPercA = 0;
			aPercB = 0;
			aPercC = 0;
			indrag = false;
		}
	}
	
	public void OnDrag(DragGesture gesture){
		if(gC.overlayOps || sC.noInput || gC.guiOps){
			return;
		}
		// indrag stays true from a drag's first phase until its Ended phase.
		if(gesture.Phase != ContinuousGesturePhase.Ended){
			indrag = true;
		}else{
			indrag = false;
		}
		if(riempiLine){
			riempiLine.SetPosition(0,fondo.localPosition);
			riempiLine.SetPosition(1,livello.localPosition);
			riempiLine.sortingLayerID = rende.sortingLayerID;
			riempiLine.sortingOrder = livelloRiempimento;
		}
	}
	
	public void OnTap (TapGesture gesture){
		if(notap || gC.overlayOps || gC.guiOps || sC.noInput){
			return;
		}
		// A tap that arrives while a drag is flagged is consumed, so moving the vessel does not
		// also pour.
		if(indrag){
			indrag = false;
			return;
		}
		hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position),Vector2.zero);
		if(hit.Length > 0){
			hitter = hit[0];
		}
		else return;
		foreach(RaycastHit2D rh2 in hit){
			if(rh2.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder){
				hitter = rh2;
			}
		}
		hitMe = hitter.transform.GetComponent<vinaiogamePuls>();
		if(hitMe is vinaiogamePuls && hitMe.transform.GetInstanceID() == myinst){
			// percLivello is rounded to two decimals after each pour, so after nine pours 0.9 plus
			// 0.1 still passes this test and allows a tenth pour.
			if((percLivello+incr) <= 1){
				StartCoroutine("mesci");
			}else{
				StartCoroutine("svuota");
			}
		}
	}
	
	void LateUpdate(){
		if(riempiLine == null){
			return;
		}
		// The fill width is recomputed every frame from the two border transforms, so it follows
		// any scaling of the vessel.
		largRiempi = Mathf.Abs(Vector3.Distance(bordoLivelloSX.position,bordoLivelloDX.position));
		riempiLine.SetWidth(largRiempi,largRiempi);
	}
	
	public void doSvuota(){
		StopAllCoroutines();
		StartCoroutine("svuota");
	}
	
	/// <summary>
	/// Drains at twice the pour speed and zeroes all level and colour accumulators, so the next
	/// pour starts from an empty vessel.
	/// </summary>
	IEnumerator svuota(){
		notap = true;
		myente.draggable = false;
		suonoA.slStop();
		suonoB.slStop();
		suonoC.slPlay();
		Vector3 oldLivelloPos = livello.localPosition;
		Vector3 newLivelloPos = fondo.localPosition;
		riempiLine.SetPosition(0,fondo.localPosition);
		ix = 0;
		while(ix<=1){
			livello.localPosition = Vector3.Lerp(oldLivelloPos,newLivelloPos,ix);
			riempiLine.SetPosition(1,livello.localPosition);
			yield return new WaitForEndOfFrame();
			ix = ix + (Time.deltaTime*vel*2);
		}
		livello.localPosition = fondo.localPosition;
		riempiLine.SetPosition(0,fondo.localPosition);
		riempiLine.SetPosition(1,fondo.localPosition);
		percLivello = 0;
		valA = 0;
		valB = 0;
		valC = 0;
		aPercA = 0;
		aPercB = 0;
		aPercC = 0;
		notap = false;
		myente.draggable = true;
		StopCoroutine("svuota");
	}
	
	IEnumerator mesci(){
		notap = true;
		myente.draggable = false;
		suonoB.slStop();
		suonoA.slPlay();
		// The colour is chosen by local x: at or below -1 gives A, at or above 1 gives C, anything
		// between gives B.
		if(trn.localPosition.x <= -1){
			flussoLine.material.color = colorA;
			valA = valA + incr;
			spinaA.enabled = true;
		}else if(trn.localPosition.x >= 1){
			flussoLine.material.color = colorC;
			valC = valC + incr;
			spinaC.enabled = true;
		}else{
			flussoLine.material.color = colorB;
			valB = valB + incr;
			spinaB.enabled = true;
		}
		flussoLine.SetPosition(0,spina.localPosition);
		ix = 0;
		while(ix<=1){
			flussoLine.SetPosition(1,Vector3.Lerp(spina.localPosition,livello.localPosition,ix));
			yield return new WaitForEndOfFrame();
			// The stream travels faster as the vessel fills: at level 0.5 its speed is 1.5 times
			// vel.
			ix = ix + (Time.deltaTime*(vel + (percLivello*vel)));
		}
		flussoLine.SetPosition(1,livello.localPosition);
		disableAllSpine();
		percLivello = percLivello + incr;
		// Each share is its colour's poured amount divided by the total, rounded to two places.
		// For example, 3 pours of A and 7 of B give 0.3 and 0.7.
		aPercA = valA / percLivello;
		aPercA = (float)Math.Round(aPercA,2);
		aPercB = valB / percLivello;
		aPercB = (float)Math.Round(aPercB,2);
		aPercC = valC / percLivello;
		aPercC = (float)Math.Round(aPercC,2);
		oldColor = riempiLine.material.color;
		newColor = aPercA*colorA + aPercB*colorB + aPercC*colorC;
		// On the first pour there is no earlier mix to fade from, so the colour starts directly at
		// the new one.
		if(percLivello <= incr){
			oldColor = newColor;
		}
		percLivello = (float)Math.Round(percLivello,2);
		Vector3 oldLivelloPos = livello.localPosition;
		// The surface position is interpolated between the bottom and the top by the fill
		// fraction.
		Vector3 newLivelloPos = Vector3.Lerp(fondo.localPosition,cima.localPosition,percLivello);
		part.Clear();
		partTrn.localPosition = livello.localPosition;
		part.startColor = oldColor;
		part.Play();
		riempiLine.SetPosition(0,fondo.localPosition);
		ix = 0;
		while(ix<=1){
			livello.localPosition = Vector3.Lerp(oldLivelloPos,newLivelloPos,ix);
			part.startColor = Color.Lerp(oldColor,newColor,ix);
			flussoLine.SetPosition(0,Vector3.Lerp(spina.localPosition,livello.localPosition,ix));
			flussoLine.SetPosition(1,livello.localPosition);
			riempiLine.material.color = Color.Lerp(oldColor,newColor,ix);
			riempiLine.SetPosition(1,livello.localPosition);
			partTrn.localPosition = livello.localPosition;
			yield return new WaitForEndOfFrame();
			ix = ix + (Time.deltaTime*vel);
		}
		suonoA.slStop();
		suonoB.slPlay();
		part.startColor = newColor;
		riempiLine.material.color = newColor;
		livello.localPosition = newLivelloPos;
		partTrn.localPosition = livello.localPosition;
		part.Stop();
		flussoLine.SetPosition(0,livello.localPosition);
		flussoLine.SetPosition(1,livello.localPosition);
		riempiLine.SetPosition(0,fondo.localPosition);
		riempiLine.SetPosition(1,livello.localPosition);
		StopCoroutine ("mesci");
		// Only a full vessel is judged. Before that, taps and dragging are unlocked again.
		if(percLivello == 1){
			// Shares are compared exactly, which relies on the two-place rounding above matching
			// the inspector targets.
			if(aPercA == percA && aPercB == percB && aPercC == percC){
				complete();
			}else{
				StartCoroutine("svuota");
			}
		}else{
			notap = false;
			myente.draggable = true;
		}
	}
	
	public void complete(){
		// Stopping every coroutine first keeps a running drain or pour from undoing the finished
		// state.
		StopAllCoroutines();
		suonoComplete.slPlay();
		partCompletato.Play(true);
		UDEA.GameKeys.Seti(token,1);
		myente.tipo = dt.tp.portagioco;
	}
	
	public void skipGame(){
		StopAllCoroutines();
		notap = true;
		disableAllSpine();
		part.Stop();
		flussoLine.enabled = false;
		oldColor = riempiLine.material.color;
		// Skipping fades straight to the target mix given by the configured shares, then fills to
		// the top.
		newColor = percA*colorA + percB*colorB + percC*colorC;
		StartCoroutine("doSkipGame");
	}
	
	IEnumerator doSkipGame(){
		Vector3 oldLivelloPos = livello.localPosition;
		Vector3 newLivelloPos = cima.localPosition;
		riempiLine.SetPosition(0,fondo.localPosition);
		ix = 0;
		while(ix<=1){
			livello.localPosition = Vector3.Lerp(oldLivelloPos,newLivelloPos,ix);
			riempiLine.material.color = Color.Lerp(oldColor,newColor,ix);
			riempiLine.SetPosition(1,livello.localPosition);
			partTrn.localPosition = livello.localPosition;
			yield return new WaitForEndOfFrame();
			ix = ix + (Time.deltaTime*vel);
		}
		suonoA.slStop();
		suonoB.slPlay();
		complete();
		StopCoroutine("doSkipGame");
	}
	
	/// <summary>
	/// The spout sprites are hidden whenever the component is enabled or disabled, so none stays
	/// lit between pours.
	/// </summary>
	public void OnEnable(){
		spinaA.enabled = false;
		spinaB.enabled = false;
		spinaC.enabled = false;
	}

	public void OnDisable(){
		spinaA.enabled = false;
		spinaB.enabled = false;
		spinaC.enabled = false;
	}

	void disableAllSpine(){
		spinaA.enabled = false;
		spinaB.enabled = false;
		spinaC.enabled = false;
	}

	public void OnLeaveScene (object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		sC.cameraMain.GetComponent<DragRecognizer>().OnGesture -= OnDrag;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
