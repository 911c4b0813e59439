using UnityEngine;

/// <summary>
/// An entry of the title menu (id 0 play, 1 quit, 2 options, 3 credits) on its dfButton: a click while the title
/// takes clicks (mainTitle.noclick false) selects it; options and credits show it pressed until their panel closes.
/// </summary>
public class genericTitleButton : MonoBehaviour {

	public int id;
	public string spritePremuto;

	private dfButton bottone;
	private string spriteNormale;
	private mainTitle titolo;

	void Start(){
		bottone = GetComponent<dfButton>();
		spriteNormale = bottone.BackgroundSprite;
		titolo = FindObjectOfType<mainTitle>();
		bottone.Click += OnClick;
	}

	public void OnClick(dfControl control, dfMouseEventArgs args){
		if(titolo.noclick) return;
		titolo.selection(this);
	}

	public void showPressed(){
		bottone.BackgroundSprite = spritePremuto;
	}

	public void hidePressed(){
		bottone.BackgroundSprite = spriteNormale;
	}
}
