/*
 * Represents one touchable key of the note game. On finger-down it raycasts, picks the collider
 * drawn on top and, if that collider is its own, reports itself to the parent noteDispatcher and
 * plays its id. It shows its sprite only while the latest noteEvent equals its id. Touches are
 * ignored during a pinch, and also when the dispatcher is not in player mode, is locked or is
 * already holding a note.
 */
using UnityEngine;

public class noteReceiver : MonoBehaviour {

	public dt.nota id;
	
	private bool blocca;
	private SpriteRenderer me;
	private noteDispatcher master;
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private Transform trn;
	private int colInstance;
	
	void Awake () {
		trn = transform;
		me = GetComponent<SpriteRenderer>();
		me.enabled = false;
		// Saves this object's collider instance id, so a hit can be matched to it without a
		// component lookup.
		colInstance = trn.collider2D.GetInstanceID();
		blocca = false;
	}
	
	void Start () {
		master = transform.GetComponentInParent<noteDispatcher>();
		
		// Subscribes only while the game's complete key is still 0.
		if(UDEA.GameKeys.Valuei(master.gameComplete, "value")==0){
			sC.cameraMain.GetComponent<FingerDownDetector>().OnFingerDown += OnFingerDown;
			sC.cameraMain.GetComponent<PinchRecognizer>().OnGesture += OnPinch;
			master.noteEvent += OnEsegui;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
	}
	
	private void OnEsegui(dt.nota source){
		// Any other note, including Stop, hides this key, so at most the matching key is lit.
		if(source == id) me.enabled = true;
		else me.enabled = false;
	}
	
	private void OnPinch(PinchGesture gesture){
		// Every pinch phase except Ended blocks touches until the pinch ends.
		if(gesture.Phase == ContinuousGesturePhase.Ended) blocca = false;
		else blocca = true;
	}
	
	private void OnFingerDown(FingerDownEvent e){
		if(blocca || !master.isPlayer || master.blocco || master.nomore || sC.pinching || gC.overlayOps || sC.noInput || gC.guiOps)return;
		
		hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(e.Position), Vector2.zero);
		
		if(hit.Length==0)return;
		
		hitter = hit[0];
		
		foreach(RaycastHit2D hitt in hit){
			// Keeps the hit with the highest renderer sortingOrder, so overlapping keys resolve to
			// the one drawn on top.
			if(hitt.collider.renderer.sortingOrder>hitter.collider.renderer.sortingOrder){
				hitter = hitt;
			}
		}
		
		if(hitter.collider.GetInstanceID() == colInstance && !sC.pinching && !blocca){
			master.activeReceiver(this);
			master.esegui (id);
			// nomore stays set until the dispatcher's finger-up clears it, which blocks a second
			// note during the same touch.
			master.nomore = true;
		}
	}
	
	public void OnLeaveScene(System.Object source, UDEAEvent e){
		sC.cameraMain.GetComponent<FingerDownDetector>().OnFingerDown -= OnFingerDown;
		sC.cameraMain.GetComponent<PinchRecognizer>().OnGesture -= OnPinch;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
		master.noteEvent -= OnEsegui;
	}
}
