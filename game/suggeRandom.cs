using UnityEngine;

/// <summary>
/// Random persistent hints (on the main camera, beside sC): after the difficulty's time with nothing interactive
/// under the pointer, one persistent object is asked to show its hint ring (gC.randomPersistent).
/// </summary>
public class suggeRandom : MonoBehaviour {

	/// <summary>
	/// The difficulty node's field holding the wait for each level ("helpcooldown_" + level); 0 or less: no hints.
	/// </summary>
	public string campoTempo = "helpcooldown_";

	private float tempo = 0f;
	private float attesa = 0f;

	/// <summary>
	/// Called by the loader with the "difficulty" node once the game state is ready.
	/// </summary>
	public void setup(cmlData difficolta){
		tempo = difficolta.Float(campoTempo + difficolta.String("value"));
		resetSuggTime();
	}

	/// <summary>
	/// The pointer is over something interactive: the wait starts again.
	/// </summary>
	public void resetSuggTime(){
		attesa = 0f;
	}

	void Update(){
		if(tempo <= 0f || gC.gControl == null || !sC.started || sC.noInput || sC.inDragging || sC.gameRunning){
			return;
		}
		attesa += Time.deltaTime;
		if(attesa >= tempo){
			resetSuggTime();
			gC.gControl.randomPersistent();
		}
	}
}
