/*
 * Sets this object's audio volume on each level load: silent for build indices 7 and 10, and 0.025
 * for all others.
 */
using UnityEngine;

public class noMusic : MonoBehaviour 
{
	AudioSource me;
	float orgvol;
		
	// Use this for initialization
	void Start () 
	{
		me = GetComponent<AudioSource>();
	}
	
	void OnLevelWasLoaded(int level)
	{
		if(me == null)
		{
			return;
		}
		
		if(level == 7 || level == 10)
		{
			me.volume = 0f;
		}
		else
		{
			me.volume = 0.025f;
		}
	}
}
