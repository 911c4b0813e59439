/*
 * Reacts to every game key event. It clears the fogli item once it is used up, re-evaluates all
 * actions, and in Biblioteca_01 disables the satyr colliders once their minigame is complete.
 */
using UnityEngine;

public class eC : MonoBehaviour {
    cmlData dato;

    void Start() {
        // Removing before adding keeps this instance's handler registered only once.
        CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
        CMLGameKeys.OnKeyEvent += OnKeyEventHappened;
    }


    void OnKeyEventHappened(object source, UDEAEvent e) {
        dato = source as cmlData;
        // A fogli key with negative usi and value 1 is removed from the inventory slot and set to
        // 0.
        if (dato.data_type == "fogli" && dato.Int("usi") < 0)
        {
            if(dato.Int("value")==1)
            {
                gC.gControl.slotRemove("fogli");
                UDEA.GameKeys.Seti("fogli", 0);
            }
               
        }
        // Every key event, whatever its type, completes and activates all actions.
        aK.ActionCompleteAll();
        aK.ActionActivateAll();
        if (dato.data_type == "minigame_satiri_completo" && dato.Int("value")==1 && Application.loadedLevelName == "Biblioteca_01" )
        {
                // The bounds cover Satiro_0 through Satiro_7, eight objects, each of which must
                // exist in the scene.
                for(int i = 0; i<=7;i++)
                {
                    PolygonCollider2D PC = GameObject.Find("Satiro_"+i).GetComponent<PolygonCollider2D>();
                    PC.enabled = false;
                }
        }
    }

    /// <summary>
    /// Unsubscribes so the static event does not call into a destroyed object.
    /// </summary>
    void OnDestroy() {
        CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
    }
}
