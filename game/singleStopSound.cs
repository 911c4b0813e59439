/*
 * Stops suono through slStop only when it is assigned and currently playing.
 */
using UnityEngine;

public class singleStopSound : MonoBehaviour {
	public AudioSource suono;
	
	private void stopSound(){
		if(suono && suono.isPlaying){
			suono.slStop();
		}
	}
}
