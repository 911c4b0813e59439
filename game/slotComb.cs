using UnityEngine;

/// <summary>
/// A place of the combiner bar (with its dfPanel, index idx): holds the slot dropped on it until the items are
/// combined or sent back to the inventory.
/// </summary>
public class slotComb : MonoBehaviour {

	[HideInInspector]
	public slot droppedSlot;
	[HideInInspector]
	public int idx;

	void Awake(){
		GetComponent<dfPanel>().DragDrop += OnDragDrop;
	}

	/// <summary>
	/// Takes a slot dragged from the inventory or from another place of the combiner.
	/// </summary>
	public void OnDragDrop(dfControl control, dfDragEventArgs args){
		slot s = args.Data as slot;
		if(s == null || s == droppedSlot) return;
		args.State = dfDragDropState.Dropped;
		args.Use();
		s.OnDragEnded(idx);
	}

	/// <summary>
	/// Returns the slot lying here to the inventory.
	/// </summary>
	public void backMe(){
		if(droppedSlot == null) return;
		slot s = droppedSlot;
		droppedSlot = null;
		s.rientra();
		gC.gControl.combRefresh();
	}

	/// <summary>
	/// Empties it after a combination: what still lies here is used up.
	/// </summary>
	public void purge(){
		slot s = droppedSlot;
		droppedSlot = null;
		if(s != null) s.taken();
	}
}
