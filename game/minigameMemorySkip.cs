/*
 * Works as a skip button for the memory minigame. While the master token value is 0, a tap whose
 * topmost collider is this object calls master.complete() and flashes the sprite for 0.1 seconds.
 * Taps are also ignored while sC.noMiniSkip is set. The tap and scene-leave handlers are added
 * only when the game is unfinished, and OnLeaveScene removes both.
 */
using UnityEngine;
using System;

public class minigameMemorySkip : MonoBehaviour 
{
	private minigameMemoryMaster master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigameMemorySkip hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		master = transform.parent.GetComponent<minigameMemoryMaster>();
		rende = GetComponent<SpriteRenderer>();
		rende.enabled = false;
		
		if(UDEA.GameKeys.Valuei(master.token, "value")==0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}
	
	public void OnTap (TapGesture gesture)
	{
		if(nomore || !master.enabled || gC.overlayOps || gC.guiOps || sC.noInput || sC.noMiniSkip)return;
			
		hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
		if(hit.Length==0)return;
		hitter = hit[0];
		
		// Picks the hit whose renderer has the highest sortingOrder, so only the sprite drawn on
		// top counts as tapped.
		foreach(RaycastHit2D hitt in hit){
			if(hitt.collider.renderer.sortingOrder>hitter.collider.renderer.sortingOrder){
				hitter = hitt;
			}
		}
		hitMe = hitter.transform.GetComponent<minigameMemorySkip>();
		
		if(hitMe is minigameMemorySkip && hitMe.transform.GetInstanceID()==myinst && UDEA.GameKeys.Valuei(master.token, "value")==0){
			// nomore is set here and clicked does not clear it, so after this the handler returns
			// early on every later tap.
			nomore = true;
			master.complete();
			rende.enabled = true;
			Invoke("clicked",0.1f);	
		}
	}
	
	void clicked(){
		rende.enabled = false;
	}
	
	public void OnLeaveScene(System.Object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
