using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A help highlight (the gC.partHere/partHere2 prefabs, copied by ente.standOut...): its particles shine at an
/// entity or a point, or travel from a slot or an entity to an entity, a slot or the combiner, then it removes
/// itself.
/// </summary>
public class standOutP : MonoBehaviour {

	public float tempoViaggio = 1f;
	public float durata = 1.5f;

	private static List<standOutP> vivi = new List<standOutP>();

	public void showOut(ente e){
		StartCoroutine(brilla(e.trn.position, e.trn.position));
	}

	public void showOut(Vector3 pos){
		StartCoroutine(brilla(pos, pos));
	}

	public void showOut(slot da, ente a){
		StartCoroutine(brilla(punto(da.icona), a.trn.position));
	}

	public void showOut(slot da, slot a){
		StartCoroutine(brilla(punto(da.icona), punto(a.icona)));
	}

	public void showOut(ente da, ente a){
		StartCoroutine(brilla(da.trn.position, a.trn.position));
	}

	public void showOutToCombiner(slot da){
		StartCoroutine(brilla(punto(da.icona), punto(gC.gControl.combBase)));
	}

	/// <summary>
	/// Removes every highlight still shining (leaving the game controller).
	/// </summary>
	public void eliminaTutto(){
		foreach(standOutP s in vivi.ToArray()){
			if(s != null) Destroy(s.gameObject);
		}
		vivi.Clear();
	}

	IEnumerator brilla(Vector3 da, Vector3 a){
		vivi.Add(this);
		gC.gControl.playHelpSound();
		ParticleSystem ps = GetComponent<ParticleSystem>();
		transform.position = da;
		if(ps != null) ps.Play();
		if(da != a){
			for(float t = 0f; t < 1f; t += Time.deltaTime / tempoViaggio){
				transform.position = Vector3.Lerp(da, a, Mathf.SmoothStep(0f, 1f, t));
				yield return null;
			}
			transform.position = a;
		}
		yield return new WaitForSeconds(durata);
		if(ps != null) ps.Stop();
		vivi.Remove(this);
		Destroy(gameObject);
	}

	void OnDestroy(){
		vivi.Remove(this);
	}

	/// <summary>
	/// Where a GUI control (or any object) shows on the scene: through the screen from the GUI's camera.
	/// </summary>
	Vector3 punto(Component c){
		dfControl d = c.GetComponent<dfControl>();
		dfGUIManager m = d != null ? d.GetManager() : null;
		if(m == null) return c.transform.position;
		Vector3 p = sC.cameraMain.ScreenToWorldPoint(m.RenderCamera.WorldToScreenPoint(c.transform.position));
		return new Vector3(p.x, p.y, transform.position.z);
	}
}
