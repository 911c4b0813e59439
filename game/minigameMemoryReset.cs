/*
 * Works as a tap button inside a memory minigame. While the parent master's token value is 0, it
 * listens for taps and finds the topmost collider under the finger. If that collider is this
 * object, it calls master.popped() and shows its sprite for 0.1 seconds. The tap and scene-leave
 * handlers are added only in that case, and OnLeaveScene removes both.
 */
using UnityEngine;
using System;

public class minigameMemoryReset : MonoBehaviour 
{
	private minigameMemoryMaster master;
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigameMemoryReset hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		master = transform.parent.GetComponent<minigameMemoryMaster>();
		rende = GetComponent<SpriteRenderer>();
		rende.enabled = false;
		
		// Subscribes only while the game is unfinished. Once the value is non-zero, the button
		// stays hidden and never reacts.
		if(UDEA.GameKeys.Valuei(master.token, "value")==0){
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
		
		// Among overlapping hits, this keeps the one whose renderer has the highest sortingOrder,
		// so the sprite drawn on top wins; on a tie the earlier hit stays.
		foreach(RaycastHit2D hitt in hit){
			if(hitt.collider.renderer.sortingOrder>hitter.collider.renderer.sortingOrder){
				hitter = hitt;
			}
		}
		hitMe = hitter.transform.GetComponent<minigameMemoryReset>();
		
		if(hitMe is minigameMemoryReset && hitMe.transform.GetInstanceID()==myinst && UDEA.GameKeys.Valuei(master.token, "value")==0){
			// nomore blocks further taps until clicked clears it 0.1 seconds later.
			nomore = true;
			master.popped();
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
