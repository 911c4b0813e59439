using UnityEngine;

/// <summary>
/// A logo of the title intro: centres itself on the screen (a GUI control in the GUI, an object on the camera's
/// centre) and tells the title it is ready; the intro starts once every logo is.
/// </summary>
public class centerMeOnTitle : MonoBehaviour {

	void Start(){
		dfControl c = GetComponent<dfControl>();
		dfGUIManager m = c != null ? c.GetManager() : null;
		if(m != null){
			float k = (float)m.FixedHeight / Screen.height;
			c.RelativePosition = new Vector3((Screen.width * k - c.Width) * 0.5f, (m.FixedHeight - c.Height) * 0.5f, c.RelativePosition.z);
		}else{
			Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
			transform.position = new Vector3(p.x, p.y, transform.position.z);
		}
		FindObjectOfType<mainTitle>().ready(this);
	}
}
