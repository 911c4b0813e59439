/*
 * A combination dial for a safe minigame. Tapping turns the number ring one of twelve positions.
 * Dragging the handle along one axis past a threshold enters the current number. Three entries are
 * compared in order with the solution: a match shows the open state and reports to the master two
 * levels up, and a mismatch clears the entries. Taps and drags share the busy flag, so input is
 * ignored while a rotation, snap-back or entry animation runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static UDEA;

public class minigameCassafortePuls : MonoBehaviour {

	public bool isVertical;
	public Transform escurz;
	public Transform numeri;
	public Transform confine;
	/// <summary>
	/// statoStep holds one indicator per entered number; Immissione reads soluzione at indices 0 to
	/// 2 as the expected numbers in entry order.
	/// </summary>
	public GameObject[] statoStep = new GameObject[3];
	public GameObject statoLock;
	public GameObject statoOpen;
	public int[] soluzione = new int[3];

	/// <summary>
	/// Turning direction, +1 or -1. Each tap moves the value and the angle one step this way, and
	/// it flips after every committed entry, so consecutive numbers are dialed in alternating
	/// directions.
	/// </summary>
	private float verso = 1;

	private minigameCassaforteMaster master;
	private Transform trn;
	private int ix;
	private int dragFingerIndex; // Finger index used for dragging
	private int myinst;
	/// <summary>
	/// Currently selected dial number, kept in 1..12 and starting at 12.
	/// </summary>
	private int valore;
	private RaycastHit2D hitter;
	private RaycastHit2D [] hit;
	private minigameCassafortePuls hitMe;
	private Vector3 offset;
	private Vector3 newPos;
	private Vector3 startPos;
	private Vector3 movePos;
	private bool noTap;
	private bool busy;
	private bool commit;
	private bool completato;
	private bool nomore;
	private List<int> immesso = new List<int>();
	private float jx;
	/// <summary>
	/// Target ring angle in degrees, 30 per step so twelve steps make a full turn.
	/// </summary>
	private float angolo;
	private float aAngolo;
	
	void Start(){
		trn = transform;
		master = trn.parent.parent.GetComponent<minigameCassaforteMaster>();
		// Input is wired up only while the master's token value is 0; otherwise this component
		// stays passive.
		if(GameKeys.Valuei(master.token, "value") == 0){
			nomore = false;
			immesso.Clear();
			valore = 12;
			angolo = 0;
			noTap = false;
			myinst = trn.GetInstanceID();
			condizione(0);
			master.addMe(this);
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			sC.cameraMain.GetComponent<DragRecognizer>().OnGesture += OnDrag;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
	}

	public void gameComplete(){
		master.suonoStart.slPlay();
		immesso.Clear();
		condizione(4);
		nomore = true;
		master.completed(this);
		print("rotella completa");
	}

	/// <summary>
	/// Maps progress to the indicator sprites: 0 is locked with no steps lit, 4 is open, and 1 to 3
	/// keep the lock and light the first val steps, e.g. val 2 lights statoStep[0] and
	/// statoStep[1].
	/// </summary>
	private void condizione(int val){
		if(val > 4) return;
		switch(val){
			case 0:{
				statoLock.SetActive(true);
				statoOpen.SetActive(false);
				for(ix = 0; ix < statoStep.Length; ix++){
					statoStep[ix].SetActive(false);
				}
			}break;
			case 4:{
				statoLock.SetActive(false);
				statoOpen.SetActive(true);
				for(ix = 0; ix < statoStep.Length; ix++){
					statoStep[ix].SetActive(false);
				}
			}break;
			default:{
				statoLock.SetActive(true);
				statoOpen.SetActive(false);
				for(ix = 0; ix < statoStep.Length; ix++){
					if(ix <= val -1){
						statoStep[ix].SetActive(true);
					}else{
						statoStep[ix].SetActive(false);
					}
				}
			}break;
		}
	}

	public void OnDrag(DragGesture gesture){
		if(nomore || busy || !master.enabled || gC.overlayOps || gC.guiOps || sC.noInput) return; 
		var fingerDrag = gesture.Fingers[0]; // Selects finger only depending in the drag
		if(gesture.Phase == ContinuousGesturePhase.Started){
			dragFingerIndex = fingerDrag.Index;
			hitMe = null;
			// The hit with the highest renderer sortingOrder decides what was touched, so a drag
			// starts on this instance only when nothing drawn above it caught the point and the
			// master's setup token value is 1.
			if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.StartPosition), Vector2.zero)).Length > 0){ // ignora raiCastALL
				hitter = hit[0];
				foreach(RaycastHit2D h in hit){
					if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
				}
				hitMe = hitter.transform.GetComponent<minigameCassafortePuls>();
				if(hitMe is minigameCassafortePuls && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(master.setupToken, "value") == 1){
					sC.minigameDrag = true;
					noTap = true;
					startPos = trn.position;
					movePos = trn.position;
					newPos = trn.position;
					master.suonoLoop.slStop();
					master.suonoStart.slPlay();
					// The offset between handle and touch point keeps the handle from jumping to
					// the finger.
					offset = trn.position - sC.cameraMain.ScreenToWorldPoint(gesture.Position);
				}
			}
		}else if(fingerDrag.Index == dragFingerIndex){
			if(hitMe is minigameCassafortePuls && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(master.setupToken, "value") == 1){
				if(gesture.Phase == ContinuousGesturePhase.Updated) { // update pos
					// The loop sound plays while the finger moves and stops while it rests.
					if(gesture.DeltaMove.sqrMagnitude != 0){
						if(!master.suonoLoop.isPlaying){
							master.suonoLoop.slPlay(0.9f, 1.1f);
						}
					}else{
						master.suonoLoop.slStop();
					}
					movePos = offset + sC.cameraMain.ScreenToWorldPoint(gesture.Position);
					// isVertical locks the other axis to its start value, then Clamp keeps each
					// coordinate between the start position and escurz, so the handle travels only
					// along its track.
					newPos = new Vector3(isVertical ? startPos.x : movePos.x, !isVertical ? startPos.y : movePos.y, movePos.z);
					trn.position = new Vector3(Mathf.Clamp(newPos.x, startPos.x, escurz.position.x),
					                               Mathf.Clamp( newPos.y, startPos.y, escurz.position.y),
					                               newPos.z);
				}else if(gesture.Phase == ContinuousGesturePhase.Ended){ // back pos >> valuta se premuto
					master.suonoLoop.slStop();
					commit = false;
					// An entry counts only when the handle is released at least as far from its
					// start as the confine marker is.
					if(Vector3.Distance(startPos, trn.position) >= Vector3.Distance(startPos, confine.position)){
						commit = true;
					}
					// After snapping back, doBackPos runs Immissione if commit is set and plays
					// the bad sound otherwise.
					StartCoroutine("doBackPos");
					sC.minigameDrag = false;
					dragFingerIndex = -1;
					noTap = false;
				}
			}
		}
	}

	/// <summary>
	/// Records the value and lights one more step indicator. On the third entry it checks all three
	/// against soluzione in order, then pauses 0.5 s before clearing or completing.
	/// </summary>
	IEnumerator Immissione(){
		busy = true;
		immesso.Add(valore);
		master.suonoStart.slPlay();
		condizione(immesso.Count);
		if(immesso.Count == 3){
			completato = true;
			for(ix = 0; ix < 3; ix ++){
				if(immesso[ix] != soluzione[ix]){
					completato = false;
					break;
				}
			}
			yield return new WaitForSeconds(0.5f);
			if(!completato){
				master.suonoStart.slPlay();
				immesso.Clear();
				condizione(0);
			}else{
				gameComplete();
			}
		}
		busy = false;
		verso *= -1f;
		StopCoroutine("Immissione");
	}
	
	IEnumerator doBackPos(){
		busy = true;
		Vector3 cuPos = trn.position;
		// The Lerp factor rises by 8 per second, so the handle returns in about 0.125 s.
		for(jx = 0f; jx <= 1f; jx += Time.deltaTime * 8f){
			trn.position = Vector3.Lerp(cuPos, startPos, jx);
			yield return new WaitForEndOfFrame();
		}
		trn.position = startPos;
		busy = false;
		if(commit){
			StartCoroutine("Immissione");
		}else{
			master.suonoBad.slPlay();
		}
		StopCoroutine("doBackPos");
	}

	public void OnTap(TapGesture gesture){
		// noTap stays set during a drag so the same touch cannot also turn the ring.
		if(nomore || noTap || busy || gC.overlayOps || gC.guiOps || sC.noInput) return;
		if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero)).Length > 0){ // ignora raiCastALL
			hitter = hit[0];
		}else{
			return;
		}
		foreach(RaycastHit2D h in hit){
			if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
		}
		hitMe = hitter.transform.GetComponent<minigameCassafortePuls>();
		if(hitMe is minigameCassafortePuls && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(master.setupToken, "value") == 1){
			Ruota();
		}
	}

	private void Ruota(){
		busy = true;
		// Wraps around: from 12 turning +1 gives 1, from 1 turning -1 gives 12.
		valore += (int) verso;
		if(valore > 12){
			valore = 1;
		}else if(valore < 1){
			valore = 12;
		}
		master.suonoLoop.slPlay();
		angolo += (verso *30f);
		StartCoroutine("doRuota");
	}

	/// <summary>
	/// Returns the dial to its starting state: value 12, angle 0, direction +1, no entries, locked.
	/// </summary>
	public void Resetta(){
		busy = true;
		master.suonoStart.slPlay();
		verso = 1f;
		valore = 12;
		angolo = 0f;
		immesso.Clear();
		condizione(0);
		StartCoroutine("doRuota");
	}

	IEnumerator doRuota(){
		aAngolo = numeri.eulerAngles.z;
		// jx is both the loop counter and the most degrees MoveTowardsAngle may turn per frame,
		// growing at 5 per second until it passes 2. The rotation is then set exactly to angolo,
		// so the ring ends on the target however far the loop got.
		for(jx = 0f; jx <= 2f; jx += Time.deltaTime*5f){
			numeri.eulerAngles = new Vector3(0f, 0f, Mathf.MoveTowardsAngle(numeri.eulerAngles.z, angolo, jx));
			yield return new WaitForEndOfFrame();
		}
		master.suonoLoop.slStop();
		master.suonoStart.slPlay();
		numeri.rotation = Quaternion.AngleAxis(angolo, Vector3.forward);
		busy = false;
		StopCoroutine("doRuota");
	}

	/// <summary>
	/// Removes the handlers added in Start when the scene is left.
	/// </summary>
	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		sC.cameraMain.GetComponent<DragRecognizer>().OnGesture -= OnDrag;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
