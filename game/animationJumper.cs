/*
 * Caches the object's Animation component each time it is enabled; disabling does nothing.
 */
using UnityEngine;

public class animationJumper : MonoBehaviour {
    Animation anima;

    public void OnEnable()
    {
        anima = this.GetComponent<Animation>();

    }

    public void OnDisable()
    {

    }
}
