/*
 * Plays the object's animation when popped, and ignores the call while it is still playing or when
 * it has none.
 */
using UnityEngine;

public class popAnimate : MonoBehaviour 
{
	Animation anim;

	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animation>();
	}
	
	public void popped()
	{
		if(anim && !anim.isPlaying)
		{
			anim.Play();
		}
	}
}
