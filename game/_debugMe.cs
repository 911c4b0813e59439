using UnityEngine;

/// <summary>
/// Copies the current scene scale factor into the debug options panel every frame.
/// </summary>
public class _debugMe : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log ("_debugMe attivo");
	}
	
	// Update is called once per frame
		
	    void LateUpdate () 
	    {
	        SROptions.Current.fattore_zoom = (sC.currentSceneScaleFactor) ;
	}
}
