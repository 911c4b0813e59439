/*
 * The start button: a tap begins a forward run of every listed walker. It swaps its sprite for
 * rendeb and sets master.noClick, which blocks more starts until wpMaster.resetButton sees all
 * four walkers return. Listeners are added only while the completion key reads 0.
 */
using UnityEngine;

public class wpstarter : MonoBehaviour {
    public wpWalker[] walkers;
    public wpMaster master;
    public SpriteRenderer rendeb;
    private int myinst;
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private wpstarter hitMe;
    private SpriteRenderer rende;

    
    void Start()
    {
        if (UDEA.GameKeys.Valuei("minigame_altare_completato", "value") == 0) {
            myinst = transform.GetInstanceID();
            sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
            gC.gControl.AbbandonaScena += OnLeaveScene;
            rende = GetComponent<SpriteRenderer>();
            rende.enabled = true;
            rendeb.enabled = false;
        }
    }

    private void Begin()
    {
        master.noClick = true;
        rende.enabled = false;
        rendeb.enabled = true;
        // Clears the times from the previous run before the walkers start, so primo is set fresh
        // by this run's arrivals.
        master.reset();

        foreach (wpWalker ele in walkers) {
            ele.walk(1);
        }
    }

    public void OnTap(TapGesture gesture)
    {
        if (sC.noInput || master.noClick || gC.overlayOps || gC.guiOps) return;
        hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
        if (hit.Length <= 0) return;
        hitter = hit[0];

        foreach (RaycastHit2D hitk in hit) {
            if (hitk.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) {
                hitter = hitk;
            }
        }
        hitMe = hitter.transform.GetComponent<wpstarter>();
        // Only a tap whose topmost hit is this button starts a run.
        if (hitMe is wpstarter && hitMe.transform.GetInstanceID() == myinst && !master.noClick) {
            Begin();
        }
    }

    public void OnLeaveScene(object source, UDEAEvent e)
    {
        sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }
}
