/*
 * Punishes repeated tapping on this object. Start subscribes to taps, scene exit and key events,
 * but only when the difficulty setting enables it. Each tap landing on this object counts toward
 * numeroTap, and reaching it cracks the screen. Any key event resets the count, and leaving the
 * scene removes all three subscriptions.
 */
using UnityEngine;

public class antiTap : MonoBehaviour {

    public int numeroTap = 3;
    public float durataPenale = 6;
    int myinst;
    RaycastHit2D[] hit;
    RaycastHit2D hitter;
    antiTap hitMe;
    int contatore;
    Vector3 pos;

    private void Start()
    {
		cmlData difficultyFocus = UDEA.GameKeys.GetFirstNodeOfType("difficulty");
		// The field name is built from the difficulty value, so a value of "hard" reads
		// antitap_hard; -1 leaves the component inactive.
		int antitapLevel = difficultyFocus.Int("antitap_" + difficultyFocus.String("value"));

		if (antitapLevel != -1)
        {
            contatore = 0;
            myinst = transform.GetInstanceID();
            sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
            gC.gControl.AbbandonaScena += OnLeaveScene;
            CMLGameKeys.OnKeyEvent += OnKeyEventHappened;
        }
    }


    
    private void OnTap(TapGesture gesture)
    {
        // Taps are ignored while an overlay or the GUI is active or input is blocked, so they
        // don't count.
        if (gC.overlayOps || gC.guiOps || sC.noInput)
        {
            return;
        }

        hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position), Vector2.zero);
        if(hit.Length>0)
        {
            hitter = hit[0];
        }
        else return;
        foreach (RaycastHit2D ht in hit)
        {
            // Keeps the hit with the highest sortingOrder as the tapped object; on ties, the
            // earlier hit stays.
            if (ht.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder)
            {
                hitter = ht;
            }
        }
        hitMe = hitter.transform.GetComponent<antiTap>();
        if(hitMe is antiTap)
        if(hitMe.transform.GetInstanceID() == myinst)
        {
            contatore ++;
            // With numeroTap 3, the third tap on this object resets the count to 0 and triggers
            // the crack, passing durataPenale.
            if(contatore == numeroTap)
            {
                contatore = 0;

                gC.gControl.crackScreen(gesture.Position,durataPenale);
            }
        }
    }


    /// <summary>
    /// Any key change resets the tap count, so taps that make progress never add up to a penalty.
    /// </summary>
    private void OnKeyEventHappened(object source, UDEAEvent e) {
        contatore = 0;
    }

    private void OnLeaveScene(object source, UDEAEvent e) {

        sC.cameraMain.GetComponent<TapRecognizer> ().OnGesture -= OnTap;

        CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }
    
}
