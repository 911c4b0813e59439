/*
 * Handles taps on the safe's skip button: when the topmost hit under the tap is this object, it
 * asks the master to complete the safe and shows the pressed sprite for a tenth of a second. The
 * tap handler is attached only if the puzzle token is 0 at start, and detached on leaving the
 * scene.
 */
using UnityEngine;
using static UDEA;

/// <summary>
/// Skip button of the safe; ignored while sC.noMiniSkip is set.
/// </summary>
public class minigameCassaforteSkip : MonoBehaviour {

	private minigameCassaforteMaster master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigameCassaforteSkip hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		master = transform.parent.GetComponent<minigameCassaforteMaster>();
		rende = GetComponent<SpriteRenderer>();
		// The sprite is the pressed look, hidden until a tap is accepted.
		rende.enabled = false;
		if(GameKeys.Valuei(master.token, "value") == 0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap(TapGesture gesture){
		if(nomore || !master.enabled || gC.overlayOps || gC.guiOps || sC.noInput || sC.noMiniSkip) return;
		if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero)).Length > 0){ // ignora raiCastALL
			hitter = hit[0];
		}else{
			return;
		}
		// Only the hit with the highest sortingOrder counts, so a sprite drawn above blocks the
		// button.
		foreach(RaycastHit2D h in hit){
			if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
		}
		hitMe = hitter.transform.GetComponent<minigameCassaforteSkip>();
		// Accepted only while the setup token is 1 and the puzzle token is still 0.
		if(hitMe is minigameCassaforteSkip && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(master.setupToken, "value") == 1 && GameKeys.Valuei(master.token, "value") == 0){
			// clicked does not clear nomore, so the skip can be pressed only once per scene load.
			nomore = true;
			master.completali();
			rende.enabled = true;
			Invoke("clicked", 0.1f);
		}
	}
	
	private void clicked(){
		rende.enabled = false;
	}
	
	
	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
