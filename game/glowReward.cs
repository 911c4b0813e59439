/*
 * Plays a one-shot glow and sound when a watched game key reaches an expected value, and shows or
 * hides a cover object based on difficulty. Start listens for key events only while the key still
 * differs from valoreAtteso. The first matching event that arrives while the sprite is visible
 * starts the delayed sound and the fade, then stops listening. Leaving the scene removes both
 * handlers.
 */
using UnityEngine;
using System.Collections;

public class glowReward : MonoBehaviour 
{
	public GameObject tappoHard;

	public string campoAtteso = string.Empty;
	public string sottoCampoAtteso = "value";
	public int valoreAtteso;
	public bool audio = true;
	public float audioDelay;
	public bool video = true;
	public float videoDelay;

	SpriteRenderer me;
	AudioSource suono;

	void Awake()
	{
		me = GetComponent<SpriteRenderer>();
		suono = GetComponent<AudioSource>();
		// Starts fully transparent, so the sprite only shows while doVideo runs.
		me.color = new Color(1f,1f,1f,0f);
	}

	// Use this for initialization
	void Start () 
	{
		// If no key is set, no listener is attached and the glow never fires.
		if(campoAtteso != string.Empty)
		{
			if(UDEA.GameKeys.Valuei(campoAtteso,sottoCampoAtteso) != valoreAtteso)
			{
				gC.gControl.AbbandonaScena += OnLeaveScene;

				CMLGameKeys.OnKeyEvent += OnKeyEventHappened;
			}
		}

		//controllo visibilità oggetti

		if(tappoHard != null)
		{

			cmlData diff = UDEA.GameKeys.GetFirstNodeOfType("difficulty");

			// The difficulty node's "skipminis_" field is suffixed with the node's own value; a
			// negative result shows the cover.
			int hardCheck = diff.Int("skipminis_" + diff.String("value"));
			
			if(hardCheck < 0)
			{
				tappoHard.SetActive(true);
			} else  
			{
				tappoHard.SetActive(false);
			}
		}
	}

	void OnKeyEventHappened(object source,UDEAEvent e)
	{
		cmlData c = source as cmlData;

		// The event source is cast to the changed key node, and sottoCampoAtteso is read from it
		// as an integer.
		if(c.data_type == campoAtteso && c.Int(sottoCampoAtteso) == valoreAtteso && me.isVisible)
		{ 
		if(audio)
		{
			Invoke("doAudio",audioDelay);
		}
		if(video)
		{
			StartCoroutine("doVideo");
		}
		
		CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
		}

	}

	IEnumerator doVideo()
	{
		yield return new WaitForSeconds(videoDelay);

		me.color = new Color(1f,1f,1f,0f);

		// Alpha changes by twice the frame time, so the fade in and the fade out each take about
		// half a second.
		for(float i=0f;i<=1f;i+=Time.deltaTime * 2f)
		{
			me.color = new Color(1f,1f,1f,i);
			yield return new WaitForEndOfFrame();

		}

		for(float i=1f;i>=0f;i-=Time.deltaTime * 2f)
		{
			me.color = new Color(1f,1f,1f,i);
			yield return new WaitForEndOfFrame();
		}
		
		me.color = new Color(1f,1f,1f,0f);
		
		StopCoroutine("doVideo");
	}
	
	void doAudio()
	{
		suono.slPlay();
	}

	void OnLeaveScene(object source,UDEAEvent e)
	{
        CMLGameKeys.OnKeyEvent -= OnKeyEventHappened;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}

}
