using UnityEngine;

/// <summary>
/// A scene sound that follows the player's SFX volume (key audioSFXvolume): taken when it starts, and from the
/// options panel through setVol.
/// </summary>
public class sourceAudio : MonoBehaviour {

	private AudioSource suono;

	void Start(){
		setVol(UDEA.GameKeys.Valuef("audioSFXvolume", "value"));
	}

	public void setVol(float vol){
		if(suono == null) suono = GetComponent<AudioSource>();
		suono.volume = vol;
	}
}
