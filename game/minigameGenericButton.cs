/*
 * A tappable button that, after the ritardo delay, writes a list of game key values and can set
 * its own token to 1. A tap counts only while its token value is 0 and the optional tokenCheck key
 * equals tokenCheckVal. It also sends a "SkipMinis" analytics event and flashes the sprite for 0.1
 * s. Once the token is written the button stops responding, so ripetibile governs repeat presses
 * only until then.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;
using static UDEA;

public class minigameGenericButton : MonoBehaviour {

	public bool setToken;
	/// <summary>
	/// When setToken is on, before decides whether the token is written ahead of the key values or
	/// after them.
	/// </summary>
	public bool before;
	public string token;
	public string tokenCheck;
	public int tokenCheckVal;
	public float ritardo;
	public bool ripetibile = true;
	/// <summary>
	/// nome, campo and valore are parallel: entry i sets field campo[i] of key nome[i] to
	/// valore[i], so campo and valore need at least as many entries as nome.
	/// </summary>
	public string[] nome;
	public string[] campo;
	public string[] valore;
	
	private int myinst;
	private RaycastHit2D[] hit;
	private RaycastHit2D hitter;
	private minigameGenericButton hitMe;
	private bool nomore;
	private SpriteRenderer rende;
	
	void Start () {
		rende = GetComponent<SpriteRenderer>();
		rende.enabled = false;
		if(GameKeys.Valuei(token, "value") == 0){
			myinst = transform.GetInstanceID();
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			nomore = false;
		}
	}

	void esecuzione(){
		if(setToken && before && GameKeys.Valuei(token, "value") == 0) GameKeys.Seti(token, 1, "value");
		for(int i = 0; i < nome.Length; i ++){
			GameKeys.Set(nome[i], valore[i], campo[i]);
		}
		if(setToken && !before && GameKeys.Valuei(token, "value") == 0) GameKeys.Seti(token, 1, "value");
		CancelInvoke("esecuzione");
	}

	public void OnTap(TapGesture gesture){
		if(nomore || gC.overlayOps || gC.guiOps || sC.noInput || sC.noMiniSkip) return;
		if((hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero)).Length > 0){ // ignora raiCastALL
			hitter = hit[0];
		}else{
			return;
		}
		foreach(RaycastHit2D h in hit){
			if(h.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) hitter = h;
		}
		hitMe = hitter.transform.GetComponent<minigameGenericButton>();
		if(hitMe is minigameGenericButton && hitMe.transform.GetInstanceID() == myinst && GameKeys.Valuei(token, "value") == 0
		   && checkTokenCheck()){
			nomore = true;
			rende.enabled = true;
			var data = new Dictionary<string, object>{
				{"orologiaio", 1}
			};
			
			UnityAnalytics.CustomEvent("SkipMinis", data);
			Invoke("esecuzione", ritardo);
			Invoke("clicked", 0.1f);
		}
	}

	private void clicked(){
		rende.enabled = false;
		// Without ripetibile the button stays disabled after its first press.
		if(ripetibile) nomore = false;
	}

	private bool checkTokenCheck(){
		// An empty tokenCheck turns the extra condition off.
		if(tokenCheck == string.Empty) return true;
		if(GameKeys.Valuei(tokenCheck, "value") == tokenCheckVal) return true;
		return false;
	}
	
	public void OnLeaveScene(object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
