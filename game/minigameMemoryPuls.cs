/*
 * A single memory tile. A tap reveals it by fading its own sprite to transparent, exposing the
 * child sprite, and a second tap hides it again. Fades run as coroutines at the master's spd, and
 * the master is told only after a show or hide finishes, so it compares fully revealed tiles. Take
 * removes the tile from play, fading and enlarging the child; preparati restores everything for a
 * new round.
 */
using UnityEngine;
using System.Collections;
using static UDEA;

public class minigameMemoryPuls : MonoBehaviour {
	
	/// <summary>
	/// Tiles with equal id form a matching set.
	/// </summary>
	public int id;
		
	private int myinst;
	private SpriteRenderer rende;
	private SpriteRenderer crende; // child sr
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private minigameMemoryPuls hitMe;
	private minigameMemoryMaster master;
	private Transform trn;
	private Transform cTrn; // child trn
	private float ix; //generic counter
	/// <summary>
	/// Blocks taps while a show or hide fade is running.
	/// </summary>
	private bool notap;
	private bool taken;
	private bool isShown;
	
	private PolygonCollider2D colli;

	void Start () {
		master = transform.parent.GetComponent<minigameMemoryMaster>();
		if(GameKeys.Valuei(master.token, "value") == 0){
			trn = transform;
			myinst = trn.GetInstanceID();
			rende = GetComponent<SpriteRenderer>();
			cTrn = trn.GetChild(0);
			crende = cTrn.GetComponent<SpriteRenderer>();
			colli = GetComponent<PolygonCollider2D>();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			master.addMe(this);
		}
	}

	public void preparati(){
		StopAllCoroutines();
		notap = false;
		taken = false;
		isShown = false;
		rende.enabled = true;
		crende.enabled = true;
		rende.color = rende.color.Alpha(1);
		crende.color = crende.color.Alpha(1);
		cTrn.localScale = Vector3.one;
		colli.enabled = true;
	}

	public void OnTap(TapGesture gesture){
		// No further tile can be revealed while two are already shown.
		if(master.gameTiles.Count >= 2 || notap || taken || gC.overlayOps || gC.guiOps || sC.noInput) return;
		if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero)).Length > 0){ // ignora raiCastALL
			hitter = hit[0];
		}else{
			return;
		}
		foreach(RaycastHit2D h in hit){
			if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
		}
		hitMe = hitter.transform.GetComponent<minigameMemoryPuls>();
		if(hitMe is minigameMemoryPuls && hitMe.transform.GetInstanceID() == myinst){
			Clicked();
		}
	}

	private void Clicked(){
		// Tapping a revealed tile hides it at once, without the hide delay.
		if(!isShown) Show(); else Hide(true);
	}

	public void Take(){
		taken = true;
		master.take.slPlay();
		// The collider and cover sprite go away immediately, and the master is updated before the
		// animation runs.
		colli.enabled = false;
		rende.color = rende.color.ZeroAlpha();
		master.removeMe(this);
		StartCoroutine("doTake");
	}

	IEnumerator doTake(){ // pezzo scompare
		float fr = crende.color.a;
		// With spd 6 the fade lasts about 1/6 s, while the child grows to 1.5 times its size.
		for(ix = 0f; ix <= 1; ix += Time.deltaTime * master.spd){
			cTrn.localScale = Vector3.Lerp(Vector3.one, Vector3.one*1.5f, ix);
			crende.color = crende.color.Alpha(Mathf.Lerp(fr, 0f, ix));
			yield return new WaitForEndOfFrame();
		}
		cTrn.localScale = Vector3.one*1.5f;
		crende.color = crende.color.ZeroAlpha();
		crende.enabled = false;
		StopCoroutine("doTake");
	}
		
	public void Show(){ // pezzo mostrato
		if(isShown) return;
		isShown = true;
		notap = true;
		master.show.slPlay();
		// Stopping the opposite fade lets a show interrupt a hide midway, starting from the
		// current alpha.
		StopCoroutine("doHide");
		StartCoroutine("doShow");
	}

	IEnumerator doShow(){
		float fr = rende.color.a;
		for(ix = 0f; ix <= 1; ix += Time.deltaTime * master.spd){
			rende.color = rende.color.Alpha(Mathf.Lerp(fr, 0f, ix));
			yield return new WaitForEndOfFrame();
		}
		rende.color = rende.color.Alpha(0);
		notap = false;
		master.tileShown(this);
		StopCoroutine("doShow");
	}

	public void Hide(bool quick = false){
		if(!isShown) return;
		isShown = false;
		notap = true;
		master.hide.slPlay();
		StopCoroutine("doShow");
		StartCoroutine("doHide", quick);
	}


	IEnumerator doHide(bool quick = false){
		// Hides called without quick, as the master does, wait hideDelay so a mismatched pair
		// stays visible briefly.
		if(!quick) yield return new WaitForSeconds(master.hideDelay);
		float fr = rende.color.a;
		for(ix = 0f; ix <= 1; ix += Time.deltaTime * master.spd){
			rende.color = rende.color.Alpha(Mathf.Lerp(fr, 1f, ix));
			yield return new WaitForEndOfFrame();
		}
		rende.color = rende.color.Alpha(1);
		notap = false;
		master.tileHidden(this);
		StopCoroutine("doHide");
	}


	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
