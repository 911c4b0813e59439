/*
 * A reset button for the safe minigame: a tap on this object asks the master to reset the dials
 * and flashes the sprite for 0.1 s. It reacts only while the master's setup token value is 1 and
 * its token value is 0, and it ignores taps while the master component is disabled.
 */
using UnityEngine;
using static UDEA;

public class minigameCassaforteReset : MonoBehaviour {

	private minigameCassaforteMaster master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigameCassaforteReset hitMe;
	private bool nomore;
	private SpriteRenderer rende;

	void Start () {
		master = transform.parent.GetComponent<minigameCassaforteMaster>();
		rende = GetComponent<SpriteRenderer>();
		// The sprite is only a press highlight, hidden until tapped.
		rende.enabled = false;
		if(GameKeys.Valuei(master.token, "value") == 0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap(TapGesture gesture){
		if(nomore || !master.enabled || gC.overlayOps || gC.guiOps || sC.noInput) return;
		if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero)).Length > 0){ // ignora raiCastALL
			hitter = hit[0];
		}else{
			return;
		}
		foreach(RaycastHit2D h in hit){
			if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
		}
		hitMe = hitter.transform.GetComponent<minigameCassaforteReset>();
		if(hitMe is minigameCassaforteReset && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(master.setupToken, "value") == 1 && GameKeys.Valuei(master.token, "value") == 0){
			// nomore blocks repeated taps until clicked clears it 0.1 s later.
			nomore = true;
			master.resettali();
			rende.enabled = true;
			Invoke("clicked", 0.1f);
		}
	}

	private void clicked(){
		nomore = false;
		rende.enabled = false;
	}


	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
