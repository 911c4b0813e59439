/*
 * A tap button that ends the minigame at once. It puts every listed walker on the last node of its
 * path and calls wpMaster.gameCompletato, which plays the completion sound and sets the completion
 * key. Listeners are added only while that key reads 0, and master comes from the parent object.
 */
using UnityEngine;

public class wpskip : MonoBehaviour {
    public wpWalker[] walkers;
    private int myinst;
    private bool noclick;
    private RaycastHit2D hitter;
    private RaycastHit2D[] hit;
    private wpskip hitMe;
    private SpriteRenderer rende;
    private wpMaster master;


    void Start()
    {
        if (UDEA.GameKeys.Valuei("minigame_altare_completato", "value") == 0) {
            myinst = transform.GetInstanceID();
            sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
            gC.gControl.AbbandonaScena += OnLeaveScene;
            rende = GetComponent<SpriteRenderer>();
            rende.enabled = false;
            master = transform.parent.GetComponent<wpMaster>();
        }
    }

    private void doSkip()
    {
        foreach (wpWalker ele in walkers) {
            // The pieces are placed directly, so no run happens and no Arrived call is made.
            ele.transform.position = ele.waypath.wp[ele.waypath.wp.Count-1].position;
        }
        master.gameCompletato();
    }

    public void OnTap(TapGesture gesture)
    {
        if (sC.noInput || noclick || gC.overlayOps || gC.guiOps || sC.noMiniSkip) return;
        hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
        if (hit.Length <= 0) return;
        hitter = hit[0];

        foreach (RaycastHit2D hitk in hit) {
            if (hitk.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) {
                hitter = hitk;
            }
        }
        hitMe = hitter.transform.GetComponent<wpskip>();
        if (hitMe is wpskip && hitMe.transform.GetInstanceID() == myinst ) {
            // noclick stays set after this, so later taps on this button are ignored.
            noclick = true;
            rende.enabled = true;
            // The sprite flashes for 0.1 s.
            Invoke("callBack", 0.1f);
            doSkip();
        }
    }

    private void callBack()
    {
        rende.enabled = false;
    }

    public void OnLeaveScene(object source, UDEAEvent e)
    {
        sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }
}
