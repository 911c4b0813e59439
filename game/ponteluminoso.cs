/*
 * Sets this renderer's sorting layer and order from the inspector values at Awake.
 */
using UnityEngine;

public class ponteluminoso : MonoBehaviour 
{
	public int sortingOrder;
	public string sortingLayer = "Default";
	
	// Use this for initialization
	void Awake () 
	{
		renderer.sortingLayerName = sortingLayer;
		renderer.sortingOrder = sortingOrder;
	}
}
