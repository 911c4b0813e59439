/*
 * When a popup opens, schedules closing the last close-up after ritardo seconds; closing the popup
 * first cancels it.
 */
using UnityEngine;

public class clupAutoCloseDelayed : MonoBehaviour {
    public float ritardo = 1.0f;

    public void popUpIn() {
        Invoke("esegui", ritardo);
    }

    public void popUpOut() {
        CancelInvoke();
    }

    /// <summary>
    /// Nothing is closed when no selection is recorded.
    /// </summary>
    void esegui() {
        if (sC.lastSelection != null)
            sC.lastSelection.externalCloseLastCloseUp();
        CancelInvoke();
    }
}
