/*
 * Shows a ring particle marker over this object when the game controller raises showEnte with
 * true, and removes it on false. When the object is enabled and the persistentHelp key is 1, it
 * requests the marker itself after 0.2 seconds. If the marker lands outside the main camera's
 * view, it is destroyed and the controller's randomPersistent is called instead. Both handlers are
 * removed when the scene is left.
 */
using UnityEngine;

public class persistentMe : MonoBehaviour 
{
    public Vector3 hOff;

	public string renderLayerName;
	public int persistentOrderOff = 2;
	Rect viewPort = new Rect(0f,0f,1f,1f);
		
	ParticleSystem indiMe;
	Vector3 vision;
	
	// Use this for initialization
	void Start () 
	{
		gC.gControl.showEnte += indicateMe;
		gC.gControl.AbbandonaScena += OnLeaveScene;
	}
	
	void OnEnable()
	{
        if(UDEA.GameKeys.Valuei("persistentHelp","value") == 1)
        {
        	
    			Invoke("indicateMeDelayed",0.2f);
    	
		}
	}
	
	void indicateMeDelayed()
	{
		indicateMe(true,null);
	}
	
	 public void indicateMe(object source, UDEAEvent e)
     {
     	// No marker is shown when the key named after the current scene has a non-empty ho field.
     	if(UDEA.GameKeys.Value(Application.loadedLevelName,"ho") != string.Empty){return;}
     	
     	// The event source carries a boxed bool: true shows the marker, false removes it.
     	bool vis = (bool)source;
     	
     	if(vis)
     	{		
     		indiMe = Instantiate(gC.gControl.ring) as ParticleSystem;
			indiMe.transform.parent = transform;
			indiMe.transform.localPosition = hOff;
			
			//vedo se la particella che inidca il punto è visibile nella camera
			vision = sC.cameraMain.WorldToViewportPoint(indiMe.transform.position);
		
			// Rect.Contains on a Vector3 checks only x and y, so a viewport point between 0 and 1
			// on both axes counts as on screen.
			if(viewPort.Contains(vision))
			{
				
				indiMe.renderer.sortingLayerName = renderLayerName;
				indiMe.renderer.sortingOrder = persistentOrderOff;
				
				indiMe.Play();
				indiMe.transform.SendMessage("conta",SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				 
				 gC.gControl.randomPersistent();
				 
				 if(indiMe != null){Destroy(indiMe.gameObject);}
				
			}
			
     	}
     	else
     	{
     			if(indiMe != null){Destroy(indiMe.gameObject);}
     	}

     }
     
     public void destroyMe()
     {
     	if(indiMe != null){Destroy(indiMe.gameObject);}
     }
     
     public void OnLeaveScene(object source,UDEAEvent e)
     {
     	gC.gControl.AbbandonaScena -= OnLeaveScene;
     	gC.gControl.showEnte -= indicateMe;
     }
}
