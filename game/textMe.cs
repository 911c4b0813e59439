using UnityEngine;

/// <summary>
/// The notification box (gC.ttx): a text over a background sprite ("invback_faded", "helpback"), shown at once or
/// after a delay; it goes away when tapped, after its reading time, or when the scene or close-up is left.
/// </summary>
public class textMe : MonoBehaviour {

	public dfLabel testo;
	public dfSprite sfondo;
	public string sfondoNormale = "invback_faded";
	public float durata = 3f;
	public float durataPerLettera = 0.05f;

	private dfControl me;
	private string testoAtteso;

	void Awake(){
		me = GetComponent<dfControl>();
		me.Click += OnClick;
		me.Hide();
	}

	public void showText(string txt, string background){
		CancelInvoke();
		sfondo.SpriteName = background;
		testo.Text = txt;
		me.Opacity = 1f;
		me.Show();
		me.BringToFront();
		Invoke("goAway", durata + txt.Length * durataPerLettera);
	}

	public void showTextDelay(string txt, float ritardo){
		CancelInvoke("mostraAtteso");
		testoAtteso = txt;
		Invoke("mostraAtteso", ritardo);
	}

	void mostraAtteso(){
		showText(testoAtteso, sfondoNormale);
	}

	public void goAway(){
		CancelInvoke();
		me.Opacity = 0f;
		me.Hide();
	}

	public void OnClick(dfControl control, dfMouseEventArgs args){
		goAway();
	}
}
