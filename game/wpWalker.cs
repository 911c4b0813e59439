/*
 * Moves one piece along its wpoint path and reports to the parent wpMaster. walk(1) from wpstarter
 * runs it forward, and walk(-1) through reset runs it back four times faster. FixedUpdate lerps
 * from node to node, taking 1/speed seconds per forward segment. A forward run stops at the path
 * end or on touching a "minigameSpecial" trigger and then calls Arrived; a return run calls
 * resetButton and lets the player drag again. Events are hooked up in Start only while the
 * completion key reads 0.
 */
using UnityEngine;
using System.Collections;

public class wpWalker : MonoBehaviour {
	public wpoint waypath;
    public float speed = 1.0f;
    public int notmovepathpoint = 10;
    public AudioSource trascinamento;
    public AudioSource mioMovimento;
    /// <summary>
    /// When set, a drag never moves the piece and plays the blocked shake instead.
    /// </summary>
    public bool notmove;
    
    private Transform trn;
    private float idx;
	private float tempTempo, diffTempo;
	
	private Vector3 startPos, endPos, oldPos;
	private int dragFingerIndex;
    private int myinst;
	private int sidx, tempDir, moveDir;
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private wpWalker hitMe;
    private wpMaster master;

    private bool notMoveCalled;
    private bool avoidCollision;
    private bool noDrag;
    private bool altareSimboliUrto;




    void Start()
    {
        accendiSemafori();
        if (UDEA.GameKeys.Valuei("minigame_altare_completato", "value") == 0) {
            sC.cameraMain.GetComponent<DragRecognizer>().OnGesture += OnDrag;
            gC.gControl.AbbandonaScena += OnLeaveScene;
            trn = transform;
            master = trn.parent.GetComponent<wpMaster>();
            myinst = trn.GetInstanceID();
            //posizione di partenza item
            trn.position = waypath.findNearestNode(trn.position);
        }        
    }

    //popup handlers
    public void popUpIn()
    {
        //*** attacco semafori popup ***
        resetSemafori();
        
        //reset Posizione Iniziale
        trn.position = waypath.wp[0].position;
    }
    public void popUpOut()
    {
        accendiSemafori();
        StopAllCoroutines();
    }

    public void reset()
    {
        
        StopAllCoroutines();
        walk(-1);
    }

    void FixedUpdate()
    {
        if (!altareSimboliUrto && moveDir != 0) {

            // diffTempo is the fraction of the current segment done; returning at speed 2, 0.1 s
            // gives 0.1*2*4 = 0.8.
            diffTempo = (Time.fixedTime - tempTempo) * speed * (moveDir < 0 ? 4 : 1);
            if (diffTempo <= 1) {
                trn.position = Vector3.Lerp(startPos, endPos, diffTempo);
            } else {
                //check next node
                if (waypath.moreNode(moveDir)) {
                    // calcNode(0) keeps the cursor and calcNode(moveDir) advances it, so each
                    // segment runs from the node just reached to the next one.
                    startPos = waypath.wp[waypath.calcNode(0)].position;
                    endPos = waypath.wp[waypath.calcNode(moveDir)].position;
                    tempTempo = Time.fixedTime;
                } else {
                    // At the path end the run stops without the bounce.
                    endRun(true);
                }
            }
        } else if (altareSimboliUrto) {
            // A trigger hit ends the run even while idle; then nothing is reported, but the bounce
            // still plays.
            endRun();
        }
    }

    public void walk(int wdir)
    {
        // Return runs ignore triggers so the piece can pass back through them; a direction of 0
        // starts nothing.
        if (wdir < 0) avoidCollision = true;
        else if (wdir > 0) avoidCollision = false;
        else return;//qualcosa non va

        // Dragging stays blocked until resetSemafori runs after a return run.
        noDrag = true;
        mioMovimento.slPlay();
        //trovo il piu vicino al punto attuale sui miei nodi
        startPos = waypath.findNearestNode(trn.position);
        //posizione nodo successivo
        endPos = waypath.wp[waypath.calcNode(wdir)].position;
        // findNearestNode sets the path cursor and calcNode moves it one step. Returning from node
        // 0 both positions match, so after one short segment moreNode fails and endRun reports to
        // resetButton.
        tempTempo = Time.fixedTime;
        moveDir = wdir;
    }
    
    public void endRun(bool fine=false)
    {
        // The direction is saved before moveDir is zeroed, because zeroing it stops FixedUpdate
        // from moving the piece.
        tempDir = moveDir;
        moveDir = 0;
        mioMovimento.slStop();
        master.urto.slPlay();
        altareSimboliUrto = false;
        if (tempDir == 1) {
            
            master.Arrived(this, false);
        } else if (tempDir == -1) {
            master.resetButton(this);
            // Only a finished return run turns dragging and trigger checks back on.
            resetSemafori();
        }
        tempDir = 0;
        if(!fine) StartCoroutine("doUrto");
    }
    
    //chiamato da endRun()
    IEnumerator doUrto()
    {
        // Pushes the piece toward startPos for about 0.1 s, then back for about the same time, so
        // the two moves roughly cancel.
        idx = 0f;
        while (idx <= 0.1f) {
            trn.Translate((startPos - endPos) * Time.deltaTime);
            yield return new WaitForEndOfFrame();
            idx += Time.deltaTime;
        }
        idx = 0f;
        while (idx <= 0.1f) {
            trn.Translate((endPos - startPos) * Time.deltaTime);
            yield return new WaitForEndOfFrame();
            idx += Time.deltaTime;
        }
        StopCoroutine("doUrto");
    }


    IEnumerator bloccato()
    {
        idx = 0f;
        while (idx <= 0.1f) {
            // The same shake along the line between node notmovepathpoint and node 0;
            // notmovepathpoint must be a valid index into wp.
            trn.Translate((waypath.wp[0].position - waypath.wp[notmovepathpoint].position) * Time.deltaTime);
            yield return new WaitForEndOfFrame();
            idx += Time.deltaTime;
        }
        idx = 0f;
        while (idx <= 0.1f) {
            trn.Translate((waypath.wp[notmovepathpoint].position - waypath.wp[0].position) * Time.deltaTime);
            yield return new WaitForEndOfFrame();
            idx += Time.deltaTime;
        }
        //fine movimento
        trn.position = waypath.wp[0].position;
        // Cleared after snapping to node 0, so the next blocked drag can shake again.
        notMoveCalled = false;
        StopCoroutine("bloccato");
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only forward runs stop at minigameSpecial triggers; entering any other trigger clears
        // the flag.
        if (!avoidCollision && !sC.minigameDrag && other.CompareTag("minigameSpecial")) {
            altareSimboliUrto = true;
        }
        else altareSimboliUrto = false;
    }

    public void OnDrag(DragGesture gesture)
    {
        if (sC.noInput || noDrag || gC.overlayOps || sC.pinching || gC.guiOps) return;
        var finger = gesture.Fingers[0];
        if (gesture.Phase == ContinuousGesturePhase.Started) {
            dragFingerIndex = finger.Index;
            hitMe = null;
            // Every walker receives each drag, so the hit with the highest sortingOrder decides
            // which walker owns it.
            hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.StartPosition), Vector2.zero);
            if (hit.Length <= 0) return;
            hitter = hit[0];
            foreach (RaycastHit2D hitk in hit) {
                if (hitk.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) {
                    hitter = hitk;
                }
            }
            hitMe = hitter.transform.GetComponent<wpWalker>();
            if (hitMe is wpWalker && hitMe.transform.GetInstanceID() == myinst) {
                //stoppa gli altri scroll
                sC.minigameDrag = true;
            }

        } else if (finger.Index == dragFingerIndex) {
            if (gesture.Phase == ContinuousGesturePhase.Updated) {
                // Updates count only for the finger that started the drag and only on the walker
                // it hit.
                if (hitMe is wpWalker && hitMe.transform.GetInstanceID() == myinst) {
                    if (notmove) {
                        if (!notMoveCalled) {
                            notMoveCalled = true;
                            master.blocco.slPlay();
                            StartCoroutine("bloccato");
                        }
                    } else {
                        if (oldPos != trn.position) trascinamento.slPlay();
                        // The finger must stay within 2 world units of the piece, which then snaps
                        // to the path node nearest the finger.
                        if (Vector3.Distance(sC.cameraMain.ScreenToWorldPoint(gesture.Position), trn.position) <= 2) {
                            oldPos = trn.position;
                            trn.position = waypath.findNearestNode(sC.cameraMain.ScreenToWorldPoint(gesture.Position));
                        }
                    }

                    master.noClick = true;
                }
            } else if (gesture.Phase == ContinuousGesturePhase.Ended) {
                sC.minigameDrag = false;
                dragFingerIndex = -1;
                master.noClick = false;
            }
        }
    }

    public void OnLeaveScene(object source, UDEAEvent e)
    {
        // Removes the same handlers that Start added.
        sC.cameraMain.GetComponent<DragRecognizer>().OnGesture -= OnDrag;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }

    /// <summary>
    /// Idle state, with dragging and trigger checks on.
    /// </summary>
    private void resetSemafori()
    {
        avoidCollision = false;
        noDrag = false;
        altareSimboliUrto = false;
        notMoveCalled = false;
    }
    /// <summary>
    /// Busy state, with dragging off and triggers ignored.
    /// </summary>
    private void accendiSemafori()
    {
        avoidCollision = true;
        noDrag = true;
    }
}
