using System;
using System.Collections.Generic;

/// <summary>
/// The combinations table (CombinerList, saved with the game, ids kept). A combination node has "rqr" (the items
/// that make it, separated by commas or spaces, in any order), "dest" (the item it gives) and "sts" ("open" while it
/// can be made, "complete" once made).
/// </summary>
public static class CMB {

	public static CML Combiner;

	/// <summary>
	/// The combine button: the items lying in the combiner make an open combination and give its item, or they
	/// all go back to the inventory.
	/// </summary>
	public static void doCombineAll(){
		List<slot> dentro = new List<slot>();
		foreach(slotComb sc in gC.combSlots){
			if(sc.droppedSlot != null) dentro.Add(sc.droppedSlot);
		}
		if(dentro.Count == 0) return;
		foreach(cmlData c in Combiner){
			if(c.String("sts") != "open") continue;
			List<string> rqr = new List<string>(c.String("rqr").Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries));
			if(rqr.Count != dentro.Count || !dentro.TrueForAll(s => rqr.Remove(s.id))) continue;
			c.Set("sts", "complete");
			dentro.ForEach(s => s.taken());
			gC.gControl.combDone(c.String("dest"));
			return;
		}
		gC.gControl.combBackAll();
	}
}
