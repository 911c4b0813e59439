/*
 * Works as a skip button for the pyramid puzzle. While the stored token value differs from
 * master.valore and sC.noMiniSkip is off, a tap whose topmost collider is this object calls
 * giocoCompletato, which writes valore and marks the puzzle solved. The sprite flashes for 0.1
 * seconds. Handlers are added only when the puzzle is unsolved and removed in OnLeaveScene.
 */
using UnityEngine;
using System;

public class minigamePiramideSkip : MonoBehaviour 
{
	private minigamePiramide master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigamePiramideSkip hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		master = transform.parent.GetComponent<minigamePiramide>();
		rende = GetComponent<SpriteRenderer>();
		rende.enabled = false;
		
		if(UDEA.GameKeys.Value(master.token, "value")!=master.valore){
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
		
		// Chooses the hit with the highest sortingOrder among overlapping colliders.
		foreach(RaycastHit2D hitt in hit){
			if(hitt.collider.renderer.sortingOrder>hitter.collider.renderer.sortingOrder){
				hitter = hitt;
			}
		}
		hitMe = hitter.transform.GetComponent<minigamePiramideSkip>();
		
		if(hitMe is minigamePiramideSkip && hitMe.transform.GetInstanceID()==myinst && UDEA.GameKeys.Value(master.token, "value")!=master.valore){
			// nomore stays true because clicked does not clear it, so the skip fires only once;
			// after that the solved-state check also fails.
			nomore = true;
			master.giocoCompletato();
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
