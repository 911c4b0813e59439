using UnityEngine;
using System.Collections;

/// <summary>
/// An item in the inventory (the gC.slotBase prefab): its panel "me" and the icon "icona" showing the item key's
/// "icon". Dragged onto the scene it is handed to the entity under the finger (sC); dropped on a combiner slot it
/// lies there; a click zooms it.
/// </summary>
public class slot : MonoBehaviour {

	[HideInInspector]
	public string id;
	public dfPanel me;
	public dfSprite icona;
	[HideInInspector]
	public bool zoomed = false;
	public float tempoViaggio = 0.5f;
	public float zoomScala = 2f;

	private bool bloccato = false;
	private bool inTrascino = false;
	private Vector3 casa;
	private Vector3 posInv;
	private slotComb comb;

	void Awake(){
		if(me == null) me = GetComponent<dfPanel>();
		if(icona == null) icona = GetComponentInChildren<dfSprite>();
		casa = icona.RelativePosition;
		me.Click += OnClick;
		me.DragStart += OnDragStart;
		me.DragEnd += OnDragEnd;
		icona.DragEnd += OnDragEnd;
	}

	void Update(){
		// While dragged, the icon follows the pointer.
		if(inTrascino){
			icona.RelativePosition = guiPunto(Input.mousePosition) - origine() - new Vector3(icona.Width, icona.Height, 0f) * 0.5f;
		}
	}

	/// <summary>
	/// Appears at once in its place.
	/// </summary>
	public void coldStart(){
		StopAllCoroutines();
		icona.SpriteName = UDEA.GameKeys.Value(id, "icon");
		icona.RelativePosition = casa;
		me.Show();
		setUsability(sC.noInput);
	}

	/// <summary>
	/// Flies from the point where the item was taken (screen position, on the scene's plane) into its place.
	/// </summary>
	public void canStart(Vector2 scrPos, Vector3 scnPos){
		icona.SpriteName = UDEA.GameKeys.Value(id, "icon");
		Vector3 da = guiPunto(new Vector3(scrPos.x, scrPos.y, scnPos.z - sC.cameraMain.transform.position.z)) - origine();
		StopAllCoroutines();
		StartCoroutine(vaiA(da - new Vector3(icona.Width, icona.Height, 0f) * 0.5f, true));
	}

	IEnumerator vaiA(Vector3 da, bool poiMostra){
		for(float t = 0f; t < 1f; t += Time.deltaTime / tempoViaggio){
			icona.RelativePosition = Vector3.Lerp(da, casa, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
		icona.RelativePosition = casa;
		if(poiMostra) coldStart();
	}

	/// <summary>
	/// true locks it against dragging and dims it (input locked), false unlocks it.
	/// </summary>
	public void setUsability(bool blocca){
		bloccato = blocca;
		me.Opacity = blocca ? 0.5f : 1f;
	}

	/// <summary>
	/// Toggles the enlarged view; only one slot is zoomed at a time.
	/// </summary>
	public void startZoomOp(){
		if(!zoomed) gC.gControl.otherSlotDezoom(this);
		zoomed = !zoomed;
		icona.transform.localScale = Vector3.one * (zoomed ? zoomScala : 1f);
	}

	public void OnClick(dfControl control, dfMouseEventArgs args){
		if(!bloccato && !inTrascino) startZoomOp();
	}

	/// <summary>
	/// The item is used up: its key goes to 0 and it leaves the inventory (and the combiner, and the drag).
	/// </summary>
	public void taken(){
		lascia();
		UDEA.GameKeys.Seti(id, 0, "value");
		UDEA.GameKeys.Subtract("inventory", 1f, "value");
		if(zoomed) startZoomOp();
		if(comb != null){
			comb.droppedSlot = null;
			comb = null;
			gC.gControl.combRefresh();
		}
		transform.parent = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Drag out of the inventory: sC's drop hands the carried item (key "carrier") to the entity under the finger.
	/// </summary>
	public void OnDragStart(dfControl control, dfDragEventArgs args){
		if(bloccato || inTrascino || sC.noInput) return;
		args.State = dfDragDropState.Dragging;
		args.Data = this;
		args.Use();
		if(zoomed) startZoomOp();
		StopAllCoroutines();
		inTrascino = true;
		sC.currentSlot = this;
		sC.isGuiDrag = true;
		sC.inDragging = true;
		cmlData k = UDEA.GameKeys.GetFirstNodeOfType(id);
		sC.iconaOff = (k != null && k.String("posOff") != string.Empty) ? k.Vector("posOff") : Vector3.zero;
		sC.iconaPivotOff = (k != null && k.String("posPOff") != string.Empty) ? k.Vector("posPOff") : Vector3.zero;
		UDEA.GameKeys.Set("carrier", id, "value");
	}

	/// <summary>
	/// Not dropped on the GUI: the scene's drop (sC) decides; if nothing has by then, it goes back.
	/// </summary>
	public void OnDragEnd(dfControl control, dfDragEventArgs args){
		if(inTrascino && args.State != dfDragDropState.Dropped){
			Invoke("fineTrascino", 0.25f);
		}
	}

	void fineTrascino(){
		if(inTrascino || sC.currentSlot == this) OnDragEnded(-1);
	}

	/// <summary>
	/// End of a drag: -1 puts it back where it was, an index puts it on that combiner slot.
	/// </summary>
	public void OnDragEnded(int idx){
		lascia();
		if(idx >= 0 && gC.combSlots != null && idx < gC.combSlots.Length){
			slotComb sc = gC.combSlots[idx];
			if(sc.droppedSlot != null && sc.droppedSlot != this) sc.backMe();
			if(comb == null) posInv = me.RelativePosition;
			else comb.droppedSlot = null;
			comb = sc;
			sc.droppedSlot = this;
			transform.parent = sc.transform;
			me.RelativePosition = Vector3.zero;
			gC.gControl.combDropSound.slPlay();
			gC.gControl.combRefresh(true);
		}
		StartCoroutine(vaiA(icona.RelativePosition, false));
	}

	/// <summary>
	/// Back from the combiner to its place in the inventory.
	/// </summary>
	public void rientra(){
		comb = null;
		transform.parent = gC.gControl.invScrl.transform;
		me.RelativePosition = posInv;
	}

	void lascia(){
		CancelInvoke("fineTrascino");
		if(sC.currentSlot == this) sC.currentSlot = null;
		if(!inTrascino) return;
		inTrascino = false;
		sC.inDragging = false;
		sC.isGuiDrag = false;
		if(UDEA.GameKeys.Value("carrier", "value") == id) UDEA.GameKeys.Set("carrier", string.Empty, "value");
	}

	/// <summary>
	/// A screen point in GUI coordinates (pixels from the GUI's top-left corner).
	/// </summary>
	Vector3 guiPunto(Vector3 scr){
		dfGUIManager m = me.GetManager();
		return m != null ? (Vector3) m.WorldPointToGUI(sC.cameraMain.ScreenToWorldPoint(scr)) : new Vector3(scr.x, Screen.height - scr.y, 0f);
	}

	/// <summary>
	/// The panel's top-left corner in GUI coordinates.
	/// </summary>
	Vector3 origine(){
		Vector3 p = Vector3.zero;
		for(dfControl c = me; c != null; c = c.Parent) p += c.RelativePosition;
		return p;
	}
}
