/*
 * Lets an animation event show a translated dialogue line.
 */
using UnityEngine;

public class dialogueAnimEvent : MonoBehaviour {

    public void showDialogue(string txt)
    {

        gC.gControl.dlg.show(babel.trd(txt));
    }
}
