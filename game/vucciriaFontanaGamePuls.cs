/*
 * Implements one two-state piece of the fountain puzzle. The state is stored in the game keys
 * under this piece's id, and the sprite and stato are refreshed from that key. A tap on the
 * topmost collider that belongs to this instance toggles the key, then asks the master to recheck
 * every line. Setup runs only while the master's token key reads 0.
 */
using UnityEngine;

public class vucciriaFontanaGamePuls : MonoBehaviour {
	public vucciriaFontanaGameMaster master;
	public string id;
	public Sprite falseState;
	public Sprite trueState;
	public bool stato;
	int myinst;
	SpriteRenderer rende;
	RaycastHit2D hitter;
	RaycastHit2D[] hit;
	vucciriaFontanaGamePuls hitMe;
	
	void Start () {
		if(UDEA.GameKeys.Valuei(master.token,"value") == 0){
			rende = this.GetComponent<SpriteRenderer>();
			setState();
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
	}
	
	void setState(){
		// The flip sound plays with a pitch range of 0.9 to 1.1. It runs on every refresh,
		// including the first one from Start.
		master.suonoFlip.slPlay(0.9f,1.1f);
		if(UDEA.GameKeys.Valuei(id,"value") == 0){
			rende.sprite = falseState;
			stato = false;
		}else{
			rende.sprite = trueState;
			stato = true;
		}
	}
	
	void switchState(){
		// The stored key is the source of truth. Toggling writes it first, then setState reads it
		// back, so stato always mirrors the saved value.
		if(UDEA.GameKeys.Valuei(id,"value") == 0){
			UDEA.GameKeys.Seti(id,1);
		}else{
			UDEA.GameKeys.Seti(id,0);
		}
		setState();
	}
	
	public void OnTap (TapGesture gesture){
		// master.noclick is true while a check runs and stays true once the puzzle is solved.
		if(master.noclick || gC.overlayOps || gC.guiOps || sC.noInput){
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
		hitMe = hitter.transform.GetComponent<vucciriaFontanaGamePuls>();
		if(hitMe is vucciriaFontanaGamePuls && hitMe.transform.GetInstanceID() == myinst){
			switchState();
			master.checkState();
		}
	}

	public void OnLeaveScene (object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
