/*
 * Provides a skip button for the pouring minigame. A tap on this sprite makes the master fill to
 * the target mix and complete, and the sprite flashes briefly. Taps are ignored when sC.noMiniSkip
 * is set, and also when the master is inactive or its token key is already 1.
 */
using UnityEngine;

public class vinaiogameSkip : MonoBehaviour {
	public vinaiogamePuls master;
	int myinst;
	RaycastHit2D[] hit;
	RaycastHit2D hitter;
	vinaiogameSkip hitMe;
	bool nomore;
	SpriteRenderer rende;

	void Start () {
		rende = this.GetComponent<SpriteRenderer>();
		rende.enabled = false;
		if(UDEA.GameKeys.Valuei(master.token,"value") == 0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap (TapGesture gesture){
		if(nomore || !master.gameObject.activeInHierarchy || gC.overlayOps || gC.guiOps || sC.noInput || sC.noMiniSkip){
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
		hitMe = hitter.transform.GetComponent<vinaiogameSkip>();
		if(hitMe is vinaiogameSkip && hitMe.transform.GetInstanceID() == myinst && UDEA.GameKeys.Valuei(master.token,"value") == 0){
			// Unlike the reset button, clicked does not clear nomore, so this control accepts only
			// one tap.
			nomore = true;
			master.skipGame();
			rende.enabled = true;
			Invoke("clicked",0.1f);
		}
	}
	
	void clicked(){
		rende.enabled = false;
	}

	public void OnLeaveScene (object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
