/*
 * Rotates a sprite about its z axis in fixed steps when tapped, turning toward the tapped side,
 * and turns an optional linked instance the opposite way. Each turn animates toward an accumulated
 * target angle and then snaps to it. The piece then stores under its id whether it rests at the
 * solution angle. Taps are handled only while the key minigame_vetrata_completato reads 0.
 */
using UnityEngine;
using System.Collections;


public class vetratacircle : MonoBehaviour {
	public string id;

	public AudioSource suonoS;
	public AudioSource suonoE;

	public float step;
	public vetratacircle slave;
	public float solution;

	bool nomore;
	bool ruota;
	float dir = 1;
	RaycastHit2D hitter;
	RaycastHit2D[] hit;
	float angolo;
	float attua;
	float i;
	Transform trn;

	void Start () {
		trn = transform;
		if(UDEA.GameKeys.Valuei("minigame_vetrata_completato","value") == 0){
			nomore = false;
			ruota = false;
			sC.cameraMain.GetComponent<TapRecognizer>().OnGesture += OnTap;
			gC.gControl.AbbandonaScena += OnLeaveScene;
		}
	}
	
	public void OnTap (TapGesture gesture){
		if(gC.overlayOps || sC.noInput || gC.guiOps){
			return;
		}
		hit = Physics2D.RaycastAll(sC.cameraMain.ScreenToWorldPoint(gesture.Position),Vector2.zero);
		if(hit.Length == 0){
			return;
		}
		// The hit with the highest sortingOrder wins; on a tie the earlier hit is kept.
		hitter = hit[0];
		foreach(RaycastHit2D rh2 in hit){
			if(rh2.collider.renderer.sortingOrder > hitter.collider.renderer.sortingOrder){
				hitter = rh2;
			}
		}
		// Matching is by collider name, so a tap right of the pivot gives dir 1 and a tap left of
		// it gives -1.
		if(hitter.collider.name == trn.collider2D.name){
			if(hitter.point.x >= trn.position.x){
				dir = 1;
			}else{dir = -1;}
			execRotation();
			if(slave != null){
				slave.execRotation(dir);
			}
		}
	}
	
	public void GameCompleted(){
		dir = 0;
		angolo = solution;
		attua = trn.eulerAngles.z;
		StartCoroutine("doRotation");
	}
	public void execRotation(float ndir = 0){
		if(ndir != 0){
			dir = (ndir * -1);
		}
		// The target starts at 0 and is never wrapped. For example, step 2 adds 22.5 degrees per
		// tap. A linked call passes ndir, which is negated here.
		angolo = angolo + ((dir*45)/step);
		attua = trn.eulerAngles.z;
		StartCoroutine("doRotation");
	}
	
	IEnumerator doRotation(){
		if(suonoS != null && suonoE != null){
			suonoE.slStop();
			suonoS.slPlay();
		}
		i = 0;
		while(i<=1){
			trn.eulerAngles = new Vector3(0,0,Mathf.MoveTowardsAngle(trn.eulerAngles.z,angolo,i));
			yield return new WaitForEndOfFrame();
			i = i + Time.deltaTime*step*(step == 1 ? 0.75f : 1);
		}
		StopCoroutine("doRotation");
		// The snap sets the exact target angle however far the stepped loop got.
		trn.rotation = Quaternion.AngleAxis(angolo,Vector3.forward);
		if(suonoS != null && suonoE != null){
			suonoS.slStop();
			suonoE.slPlay();
		}
		if(id != string.Empty){
			// DeltaAngle compares modulo 360, so a target of 360 matches a solution of 0.
			if(Mathf.Abs(Mathf.DeltaAngle(trn.eulerAngles.z,solution)) < 0.01f){
				UDEA.GameKeys.Seti(id,1);
				yield break;
			}
		}
		UDEA.GameKeys.Seti(id,0);
	}

	public void OnLeaveScene (object source, UDEAEvent e){
		sC.cameraMain.GetComponent<TapRecognizer>().OnGesture -= OnTap;
		gC.gControl.AbbandonaScena -= OnLeaveScene;
	}
}
