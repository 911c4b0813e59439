/*
 * Puts this particle renderer on its parent's sorting layer, layer orders above the parent; it
 * also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class partFore : MonoBehaviour 
{
	public int layer;
	
	void Start()
	{
		particleSystem.renderer.sortingLayerName = transform.parent.renderer.sortingLayerName;
		particleSystem.renderer.sortingOrder = transform.parent.renderer.sortingOrder + layer;
	}
}
