/*
 * Runs a note-repeating game. Notes passed to esegui while not in player mode are added to gSeq.
 * After a Play note, the player repeats them by touching noteReceiver objects. Each finger-up
 * compares the last note with the next expected one. A full correct repeat raises playCounter and
 * plays the next "seq_" clip after an idle fade; a mistake plays a falling sweep and replays the
 * same clip. When playCounter reaches the clip count, the gameComplete key becomes 1. blocco locks
 * everything until the starterId key equals starterValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class noteDispatcher : MonoBehaviour {	

	[HideInInspector]
	public bool nomore = false;
	
	public delegate void noteDispatcherEventHandler(dt.nota source);
	
	/// <summary>
	/// Raised with each note and with Stop, so receivers can light only the matching key.
	/// </summary>
	public event noteDispatcherEventHandler noteEvent;
	
	[HideInInspector]
	public bool blocco = false;
	[HideInInspector]
	public bool isPlayer = false;
	
	public string starterId;
	public int starterValue;
	public string gameComplete;
	public string tokenSkipButtonActive;
	
	public SpriteRenderer idleObj;
	private Animation anima;
	private AudioSource suono;
	private bool complete;
	private List<dt.nota>gSeq;
	private List<dt.nota>pSeq = new List<dt.nota>();
	private dt.nota lastNote;
	private int playCounter;
	private noteReceiver lastReceiver = null;
	private int idx;
	
	void Awake () {
		// Hides the idle sprite fully, so that attendiPausa's fade starts from alpha 0.
		idleObj.color = new Color(1f,1f,1f,0f);
		idleObj.gameObject.SetActive(false);
	}
	
	void Start () {
		suono = GetComponent<AudioSource>();
		anima = GetComponent<Animation>();
		playCounter = 0;
		complete = true;
		lastReceiver = null;
		
		if(UDEA.GameKeys.Valuei(gameComplete, "value")==0){
			sC.cameraMain.GetComponent<FingerUpDetector>().OnFingerUp += OnFingerUp;
			gC.gControl.AbbandonaScena += OnLeaveScene;
			CMLGameKeys.OnKeyEvent += OnKeyEventHappened;
		}
		
		// Stays locked until the starter key holds starterValue; OnKeyEventHappened or popUpIn
		// unlocks it later.
		if(UDEA.GameKeys.Valuei(starterId, "value")!=starterValue)blocco = true;
		else blocco = false;
	}
	
	public void esegui (dt.nota source) {
		if(blocco)return;
		
		switch(source){
			case dt.nota.Stop:
				// Ends the scheduled playback at the current DSP time, cutting the sound off at
				// once.
				suono.SetScheduledEndTime(AudioSettings.dspTime);
				break;
				
			case dt.nota.Play:
				isPlayer = true; 
				// pSeq becomes the same list object as gSeq, so matched notes removed from pSeq
				// also leave gSeq; playBack then replaces both lists.
				pSeq = gSeq;
				break;
				
			default:
				if(!isPlayer)gSeq.Add(source);
				lastNote = source;
				// Each note index raises the pitch by one equal-tempered semitone. 1.05946 is
				// about the twelfth root of 2, so index 0 gives 1.0 and index 12 gives about 2.0,
				// one octave up.
				suono.pitch = Mathf.Pow(1.05946f,(int)source);
				suono.PlayScheduled(AudioSettings.dspTime); 
				break;
		}
		if(noteEvent!=null)noteEvent(source);
	}
	
	public void activeReceiver(noteReceiver ar){
		lastReceiver = ar;
	}
	
	private void OnFingerUp(FingerUpEvent e){
		if(blocco || lastReceiver==null || gC.overlayOps || sC.noInput || gC.guiOps)return;
		
		esegui(dt.nota.Stop);
		nomore = false;
		if(isPlayer && pSeq.Count>0){
			// Example: with expected [a, b], lastNote a removes a. Then lastNote b empties the
			// list, raises playCounter and starts attendiPausa. Any other note ends player mode
			// and starts seqErrata.
			if(pSeq[0] == lastNote){
				pSeq.RemoveAt(0);
				if(pSeq.Count==0){
					playCounter++;
					autoPlay();
				}
			}
			else{
				isPlayer = false;
				autoPlay(true);
			}
		}
		lastReceiver = null;
	}
	
	private void autoPlay(bool errore = false){
		if(errore)StartCoroutine("seqErrata");
		else StartCoroutine("attendiPausa");
	}
	
	IEnumerator seqErrata(){
		// Sweeps indexes 16 down to 0 (17 notes, 0.01 s apart), then stops and calls playBack.
		// Because playCounter is unchanged, the same clip replays.
		idx = 16;
		while(idx>=0){
			if(noteEvent!=null)noteEvent((dt.nota)idx);
			suono.pitch = Mathf.Pow(1.05946f,idx);
			suono.PlayScheduled(AudioSettings.dspTime);
			yield return new WaitForSeconds(0.01F);
			--idx;
		}
		if(noteEvent!=null)noteEvent(dt.nota.Stop);
		suono.Stop();
		StopCoroutine("seqErrata");
		playBack();
	}
	
	IEnumerator attendiPausa(){
		idleObj.gameObject.SetActive(true);
		// Alpha rises from 0 to 1 at 2 per second (about 0.5 s) and then falls over about 0.5 s. A
		// 0.5 s pause follows before the next clip plays.
		for(float i=0;i<=1;i+=Time.deltaTime*2f){
			idleObj.color = new Color(1f,1f,1f,i);
			yield return new WaitForEndOfFrame();
		}
		for(float i=1;i>=0;i-=Time.deltaTime*2f){
			idleObj.color = new Color(1f,1f,1f,i);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.5f);
		idleObj.color = new Color(1f,1f,1f,0f);
		idleObj.gameObject.SetActive(false);
		StopCoroutine("attendiPausa");
		playBack();
	}
	
	private void playBack(){
		isPlayer = false;
		// Fresh lists end the shared reference created by the Play case.
		gSeq = new List<dt.nota>();
		pSeq = new List<dt.nota>();
		gSeq.Clear();
		pSeq.Clear();
		// Example: with 3 clips, counters 0, 1 and 2 play seq_0 to seq_2, and at 3 the game
		// completes.
		if(playCounter< anima.GetClipCount()){
			anima.Play("seq_"+playCounter);
		}
		else {
			GameCompleted();
		}
		
	}
	
	public void GameCompleted(){
		// Returns early if the game is already complete, so the key is set to 1 only once.
		if(UDEA.GameKeys.Valuei(gameComplete, "value")==1)return;
		blocco = true;
		UDEA.GameKeys.Seti(gameComplete, 1);
	}
	
	private void letSkipButtonActive(){
		UDEA.GameKeys.Seti(tokenSkipButtonActive, 1);
	}
	
	private void OnKeyEventHappened(System.Object source, UDEAEvent e){
		cmlData sNode = source as cmlData;
		// Reacts only when the starter key itself reaches starterValue. It then sets the
		// skip-button token, unlocks input and starts the first round.
		if(sNode.data_type == starterId && UDEA.GameKeys.Valuei(starterId, "value")==starterValue){
			letSkipButtonActive();
			blocco = false;
			StartCoroutine("attendiPausa");
		}
	}
	
	private void popUpOut(){
		// Stops the clip and sound, clears receiver highlights with Stop, and locks input.
		anima.Stop();
		suono.SetScheduledEndTime(AudioSettings.dspTime);
		if(noteEvent!=null)noteEvent(dt.nota.Stop);
		blocco = true;
	}
	private void popUpIn(){
		// Relocks if the starter condition is unmet. Otherwise, if the game is unfinished, it sets
		// the skip-button token, unlocks input and starts a round.
		if(UDEA.GameKeys.Valuei(starterId, "value")!=starterValue)blocco = true;
		else if(UDEA.GameKeys.Valuei(gameComplete, "value")==0){
			letSkipButtonActive();
			blocco = false;
			StartCoroutine("attendiPausa");
		}
	}
	
	private void OnLeaveScene(System.Object source, UDEAEvent e){
		sC.cameraMain.GetComponent<FingerUpDetector>().OnFingerUp -= OnFingerUp;
		CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
