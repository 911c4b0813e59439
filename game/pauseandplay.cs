/*
 * Forwards pausaMusica and continuaMusica to mPause and mContinue on sC.mM.
 */
using UnityEngine;

public class pauseandplay : MonoBehaviour {
	
	public void pausaMusica ()
	{
		sC.mM.mPause();
	}
	
	public void continuaMusica()
	{
		sC.mM.mContinue();
	}
}
