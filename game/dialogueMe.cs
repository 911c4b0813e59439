/*
 * Crossfades a label's text. show fades the current text out, and when that tween ends, the new
 * text is set and faded back in.
 */
using UnityEngine;

public class dialogueMe : MonoBehaviour {
    
	dfTweenFloat fada;
	
	
	dfLabel me;
	
	string testo;
	
	// Use this for initialization
	void Start () {
		me = GetComponent<dfLabel>();
		fada = GetComponent<dfTweenFloat>();
		fada.TweenCompleted += fadaend;
		me.Opacity = 0;
		me.Text = string.Empty;
	}
	
	/// <summary>
	/// Runs after every tween, but fades in only when the label is at zero opacity and has text, so
	/// an empty string leaves it hidden.
	/// </summary>
	void fadaend() {
		me.Text = testo;
		if(me.Opacity == 0 && testo != string.Empty)
		{
			fada.StartValue = 0;
			fada.EndValue = 1.0f;
			fada.Play();
		}
	}
	
	public void show(string txt)
	{
		testo = txt;
		fada.StartValue = 1.0f;
		fada.EndValue = 0;
		fada.Play();
	}
}
