using UnityEngine;
using System.Collections.Generic;
using static UDEA;

/// <summary>
/// The safe: its dials (minigameCassafortePuls) register here; when every dial is open it sets its token to 1.
/// Reset turns the unfinished dials back, skip opens them all.
/// </summary>
public class minigameCassaforteMaster : MonoBehaviour {

	public string token;
	public string setupToken;
	public AudioSource suonoStart;
	public AudioSource suonoLoop;
	public AudioSource suonoBad;

	private List<minigameCassafortePuls> rotelle = new List<minigameCassafortePuls>();
	private List<minigameCassafortePuls> complete = new List<minigameCassafortePuls>();

	public void addMe(minigameCassafortePuls obj){
		if(!rotelle.Contains(obj)) rotelle.Add(obj);
	}

	public void completed(minigameCassafortePuls obj){
		if(!complete.Contains(obj)) complete.Add(obj);
		if(complete.Count == rotelle.Count && GameKeys.Valuei(token, "value") == 0){
			GameKeys.Seti(token, 1, "value");
		}
	}

	public void resettali(){
		rotelle.ForEach(obj => { if(!complete.Contains(obj)) obj.Resetta(); });
	}

	public void completali(){
		rotelle.FindAll(obj => !complete.Contains(obj)).ForEach(obj => obj.gameComplete());
	}
}
