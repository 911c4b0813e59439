/*
 * Shows a help text when its sprite area is tapped while a popup is open. popUpIn subscribes to
 * taps and scene exit, and popUpOut or leaving the scene removes them. A tap counts only when this
 * object is the top-sorted hit and the optional setup token holds valoreToken. nomore blocks
 * further taps until the sprite flash ends 0.1 seconds later.
 */
using UnityEngine;

public class clupHelp : MonoBehaviour
{
    int myinst;
    RaycastHit2D[] hit;
    RaycastHit2D hitter;
    clupHelp hitMe;
    bool nomore;
    bool setupOk;
    SpriteRenderer rende;
    public string setupToken = string.Empty;
    public string campoToken = "value";
    public int valoreToken = -1;
    public string helpText = string.Empty;


    /// <summary>
    /// The sprite is hidden from the start and only flashes after a valid tap.
    /// </summary>
    void Start() {
        rende = GetComponent<SpriteRenderer>();
        rende.enabled = false;
    }

    /// <summary>
    /// Subscriptions are added on every popUpIn, so each call needs a matching popUpOut or scene
    /// exit to remove them.
    /// </summary>
    void popUpIn() {
        rende.enabled = false;
        myinst = transform.GetInstanceID();
        sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
        gC.gControl.AbbandonaScena += OnLeaveScene;
        nomore = false;
    }

    void popUpOut() {
        nomore = true;
        rende.enabled = false;
        sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }

    public void OnTap(TapGesture gesture) {
        // nomore both debounces taps during the flash and blocks taps after popUpOut.
        if (nomore || gC.overlayOps || gC.guiOps) {
            return;
        }
        // As in other tap handlers, the hit with the highest sortingOrder is taken as the tapped
        // object.
        hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint (gesture.Position), Vector2.zero);
        if(hit.Length>0){
            hitter = hit[0];
        }
        else return;
        foreach (RaycastHit2D ht in hit) {
            if (ht.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder) {
                hitter = ht;
            }
        }
        hitMe = hitter.transform.GetComponent<clupHelp>();
        // An empty setupToken always allows the help; otherwise the token's campoToken field must
        // equal valoreToken.
        if (setupToken == string.Empty) {
            setupOk = true;
        } else {
            if (UDEA.GameKeys.Valuei (setupToken, campoToken) == valoreToken)
                setupOk = true;
            else
                setupOk = false;
        }
        // Shows the translated helpText in the text box, flashes the sprite, and blocks taps until
        // clicked runs.
        if (hitMe is clupHelp && hitMe.transform.GetInstanceID() == myinst && setupOk) {
            nomore = true;
            gC.gControl.ttx.showText(babel.trd(helpText), "helpback");
            rende.enabled = true;
            Invoke("clicked",0.1f);
        }
    }

    void clicked() {
        rende.enabled = false;
        nomore = false;
    }

    /// <summary>
    /// Scene exit unsubscribes just as popUpOut does, without touching the sprite or nomore.
    /// </summary>
    public void OnLeaveScene(object source, UDEAEvent e) {
        sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
        gC.gControl.AbbandonaScena -= OnLeaveScene;
    }
    
}
