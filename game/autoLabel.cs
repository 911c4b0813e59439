using UnityEngine;
using System.Collections;

/// <summary>
/// A tutorial label (gC.tutGruppo..): on when its tutorial step is, fading in or at once; whether it is on is
/// read through gameObject.activeInHierarchy and status.
/// </summary>
public class autoLabel : MonoBehaviour {

	public float tempoFade = 1f;
	[HideInInspector]
	public bool status = false;

	private dfControl me;

	void Awake(){
		me = GetComponent<dfControl>();
	}

	public void setOn(bool insta){
		gameObject.SetActive(true);
		status = true;
		me.Show();
		StopAllCoroutines();
		if(insta){
			me.Opacity = 1f;
		}else{
			StartCoroutine("fadeIn");
		}
	}

	public void setOff(){
		status = false;
		StopAllCoroutines();
		me.Opacity = 0f;
		me.Hide();
		gameObject.SetActive(false);
	}

	IEnumerator fadeIn(){
		for(float t = 0f; t < 1f; t += Time.deltaTime / tempoFade){
			me.Opacity = t;
			yield return null;
		}
		me.Opacity = 1f;
	}
}
