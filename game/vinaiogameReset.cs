/*
 * Provides a reset button for the pouring minigame. A tap on this sprite drains the master vessel
 * and flashes the sprite for 0.1 seconds. Taps are handled only while the master's token key reads
 * 0 and the master is active in the hierarchy.
 */
using UnityEngine;

public class vinaiogameReset : MonoBehaviour {
	public vinaiogamePuls master;
	int myinst;
	RaycastHit2D[] hit;
	RaycastHit2D hitter;
	vinaiogameReset hitMe;
	bool nomore;
	SpriteRenderer rende;

	void Start () {
		rende = this.GetComponent<SpriteRenderer>();
		// The sprite is hidden at start even when the game is already finished, since it serves
		// only as tap feedback.
		rende.enabled = false;
		if(UDEA.GameKeys.Valuei(master.token,"value") == 0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap (TapGesture gesture){
		if(nomore || !master.gameObject.activeInHierarchy || gC.overlayOps || gC.guiOps || sC.noInput){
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
		hitMe = hitter.transform.GetComponent<vinaiogameReset>();
		// The token is checked again here, so a game finished after Start ignores the button.
		if(hitMe is vinaiogameReset && hitMe.transform.GetInstanceID() == myinst && UDEA.GameKeys.Valuei(master.token,"value") == 0){
			// nomore blocks repeat taps until clicked runs and hides the sprite again.
			nomore = true;
			master.doSvuota();
			rende.enabled = true;
			Invoke("clicked",0.1f);
		}
	}
	
	void clicked(){
		nomore = false;
		rende.enabled = false;
	}
	
	public void OnLeaveScene (object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
