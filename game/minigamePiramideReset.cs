/*
 * Works as a reset button for the pyramid puzzle. While the master token value differs from
 * master.valore, a tap whose topmost collider is this object calls resetGame on the parent
 * minigamePiramide, which starts goHome. The sprite shows for 0.1 seconds, during which further
 * taps are blocked. Handlers are added only when the puzzle is unsolved, and OnLeaveScene removes
 * them.
 */
using UnityEngine;
using System;

public class minigamePiramideReset : MonoBehaviour 
{
	private minigamePiramide master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigamePiramideReset hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		master = transform.parent.GetComponent<minigamePiramide>();
		rende = GetComponent<SpriteRenderer>();
		rende.enabled = false;
		
		// Listens only while the stored value differs from valore, meaning the puzzle is not yet
		// marked solved.
		if(UDEA.GameKeys.Value(master.token, "value")!=master.valore){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap (TapGesture gesture)
	{
		if(nomore || !master.enabled || gC.overlayOps || gC.guiOps || sC.noInput)return;
			
		hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
		if(hit.Length==0)return;
		hitter = hit[0];
		
		// Keeps the hit with the highest sortingOrder, so the sprite drawn on top decides which
		// button was tapped.
		foreach(RaycastHit2D hitt in hit){
			if(hitt.collider.renderer.sortingOrder>hitter.collider.renderer.sortingOrder){
				hitter = hitt;
			}
		}
		hitMe = hitter.transform.GetComponent<minigamePiramideReset>();
		
		// Rechecks the solved state, because the puzzle may have been solved after Start
		// subscribed.
		if(hitMe is minigamePiramideReset && hitMe.transform.GetInstanceID()==myinst && UDEA.GameKeys.Value(master.token, "value")!=master.valore){
			nomore = true;
			master.resetGame();
			rende.enabled = true;
			Invoke("clicked",0.1f);	
		}
	}
	
	void clicked(){
		nomore = false;
		rende.enabled = false;
	}
	
	public void OnLeaveScene(System.Object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
