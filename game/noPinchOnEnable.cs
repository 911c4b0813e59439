/*
 * Sets sC.noPinch to true while this component is enabled and back to false when it is disabled.
 */
using UnityEngine;

public class noPinchOnEnable : MonoBehaviour 
{
	private void OnEnable()
	{
		sC.noPinch = true;
	}
	
	private void OnDisable()
	{
		sC.noPinch = false;
	}
}
