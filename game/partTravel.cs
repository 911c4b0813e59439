using UnityEngine;
using System.Collections;

/// <summary>
/// The particle that flies from a found hidden object to its label in the list (gC.pTravel); on arrival the
/// controller updates the label (caller.partBack).
/// </summary>
public class partTravel : MonoBehaviour {

	public float tempoViaggio = 0.75f;

	/// <summary>
	/// Each find flies its own copy, so several finds can travel at once.
	/// </summary>
	public void travel(Vector3 da, Vector3 a, gC caller, string dest, int vatt, int vmax, dfLabel lab){
		partTravel p = Instantiate(this) as partTravel;
		p.StartCoroutine(p.vola(da, a, caller, dest, vatt, vmax, lab));
	}

	IEnumerator vola(Vector3 da, Vector3 a, gC caller, string dest, int vatt, int vmax, dfLabel lab){
		ParticleSystem ps = GetComponent<ParticleSystem>();
		transform.position = da;
		if(ps != null) ps.Play();
		for(float t = 0f; t < 1f; t += Time.deltaTime / tempoViaggio){
			transform.position = Vector3.Lerp(da, a, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
		transform.position = a;
		caller.partBack(dest, vatt, vmax, lab);
		Destroy(gameObject);
	}
}
