/*
 * Plays suono through slPlay only when it is assigned and not already playing.
 */
using UnityEngine;

public class singlePlaySound : MonoBehaviour {
	public AudioSource suono;
	
	private void playSound(){
		if(suono && !suono.isPlaying){
			suono.slPlay();
		}
	}
}
