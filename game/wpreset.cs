/*
 * A tap button that sends every listed walker back along its path by calling reset, which runs
 * walk(-1). It listens for taps only if the completion key read 0 at Start, and checks the key
 * again on each tap. Its sprite lights for 0.1 s as feedback.
 */
using UnityEngine;

public class wpreset : MonoBehaviour {
    public wpWalker[] walkers;
    private int myinst;
    private bool noclick;
	private RaycastHit2D hitter;
	private RaycastHit2D[] hit;
	private wpreset hitMe;
    private SpriteRenderer rende;

    
    void Start()
    {
        if (UDEA.GameKeys.Valuei("minigame_altare_completato", "value") == 0) {
            myinst = transform.GetInstanceID();
            sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
            gC.gControl.AbbandonaScena += OnLeaveScene;
            rende = GetComponent<SpriteRenderer>();
            rende.enabled = false;
        }
    }

    private void Begin()
    {
        
        foreach (wpWalker ele in walkers) {
            ele.reset();
        }
    }

    public void OnTap(TapGesture gesture)
    {
        if (sC.noInput || noclick || gC.overlayOps || gC.guiOps) return;
        hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
        if (hit.Length <= 0) return;
        // RaycastAll returns every collider under the tap, and the one with the highest
        // sortingOrder wins, so a covering sprite takes the tap.
        hitter = hit[0];

        foreach (RaycastHit2D hitk in hit) {
            if (hitk.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) {
                hitter = hitk;
            }
        }
        hitMe = hitter.transform.GetComponent<wpreset>();
        if (hitMe is wpreset && hitMe.transform.GetInstanceID() == myinst && (UDEA.GameKeys.Valuei("minigame_altare_completato", "value") == 0)) {
            rende.enabled = true;
            // callBack hides the sprite again after 0.1 s.
            Invoke("callBack", 0.1f);
            Begin();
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
