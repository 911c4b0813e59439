/*
 * Models one in-game hint: the constructor reads it from a cmlData node, ToCmlData writes it back
 * under the same field names, and Sparkle highlights what the player should use next. Sparkle
 * first checks the location: if the hint belongs to another level, it points to the clock or a
 * gate. It then highlights the listed items and the inventory-to-target pairs. FromToSparkle holds
 * those from>to pairs, which Parse reads from text and ToCmlData rebuilds in the same format. The
 * status is kept as the enum's name string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Hint {

    /// <summary>
    /// status stores these names as text, for example "closed", so they round-trip through cmlData
    /// unchanged.
    /// </summary>
    public enum Status {
        open = 0,
        closed,
        complete
    }

    public int id;
    public string status;
    public string location;
    public List<Requirements> requirements;
    public Requirements closeup;
    public List<string> sparkling;
    public List<string> gates;
    public List<FromToSparkle> fromToSparkling;
    /// <summary>
    /// Defaults to -1 and is written back as nextHintId.
    /// </summary>
    public int unlockHintbyID;

    public string onLocationMessage;
    public string onWrongLocationMessage;

    public Hint() {
        id = 0;
        status = Status.closed.ToString ();
        location = string.Empty;
        requirements = new List<Requirements> ();
        closeup = new Requirements();
        sparkling = new List<string> ();
        gates = new List<string> ();
        onLocationMessage = string.Empty;
        onWrongLocationMessage = string.Empty;
        unlockHintbyID = -1;
    }

    /// <summary>
    /// Starts from the defaults and then overwrites each field. closeup keeps its empty default
    /// when the closeup field is empty; otherwise it takes the first parsed requirement.
    /// </summary>
    public Hint(cmlData data) : this() {
        id = data.Int ("hId");               
        status = data.String ("value");
        location = data.String ("loc");
        requirements = Requirements.Parse (data.String ("rqr"));
        string closeupText = data.String ("closeup");
        if (closeupText!=string.Empty) {
            closeup = Requirements.Parse (closeupText) [0];
        }
        // Splitting on both commas and spaces, with empty entries removed, turns "a, b c" into a,
        // b and c.
        sparkling = data.String ("sprk").Split(new char[]{',',' '},System.StringSplitOptions.RemoveEmptyEntries).ToList();
        gates = data.String ("gates").Split (new char[]{',',' '},System.StringSplitOptions.RemoveEmptyEntries).ToList ();
        fromToSparkling = FromToSparkle.Parse (data.String ("sprkFromTo"));
        onLocationMessage = data.String ("rloc");
        onWrongLocationMessage = data.String ("wloc");
        unlockHintbyID = data.Int("nextHintId");
    }

    /// <summary>
    /// Returns false at the first requirement whose key HasExactly its value parsed as a float, and
    /// true otherwise, including for an empty list. float.Parse throws on a non-numeric value.
    /// </summary>
    public bool RequirementsSatisfied() {
        foreach (Requirements req in requirements) {
            if (UDEA.GameKeys.HasExactly(req.key, float.Parse(req.value))){
                return false;
            }
        }
        return true;
    }

    public void Sparkle() {

        //if location not here sparkle gates
        if (location != Application.loadedLevelName && location != string.Empty) {
            // A clock match returns early, so items and from-to pairs are not highlighted on that
            // call. Otherwise the gates are highlighted and the rest still runs.
            if (SparkleClock ())
                return;
            SparkleGates ();
        }

        //sparkling Items
        foreach(string itemId in sparkling) {
            foreach(ente en in sC.enti) {
                // Only entities whose own key value is nonzero are highlighted, and each
                // non-puzzle match also starts the help cooldown.
                if(en.id == itemId && UDEA.GameKeys.Valuei(en.id)!=0){
                    en.standOut();
                    if(en.tipo!=dt.tp.puzzle)
                        gC.gControl.helpCooldownStart();
                }
            }
        }

        //sparkling fromTo
        List<slot> sl = gC.gControl.invScrl.GetComponentsInChildren<slot> ().ToList ();
        // These two carry the inventory ordering across loop iterations, so pairs are laid out
        // together.
        bool firstFromPlaced = false;
        int lastZOrder = -1;
        foreach (FromToSparkle fft in fromToSparkling){
            slot from = null;
            slot to = null;
            ente toEnte = null;

            // Later matches overwrite earlier ones, so the last entity and slot with a matching id
            // are the ones used.
            foreach(ente e in sC.enti){
                if (e.id == fft.to) {
                    toEnte = e;
                }
            }
            foreach(slot l in sl){
                if(l.id == fft.from){
                    from = l;
                }
                if(l.id == fft.to){
                    to = l;
                }
            }
            if(from!=null){
                // With several pairs, the first source slot found sets the base ZOrder and scrolls
                // there, and each later source is renumbered one higher. For example, base 4
                // scrolls to 5, and the next sources get 5 and then 6, keeping them adjacent.
                if(fromToSparkling.Count>1){
                    if(!firstFromPlaced){
                        firstFromPlaced = true;
                        lastZOrder = from.me.ZOrder;
                        gC.gControl.invScrollToPos(lastZOrder+1);
                    }
                    else{
                        lastZOrder++;
                        from.me.ZOrder = lastZOrder;
                    }


                }

                // Targets are tried in order: an inventory slot, then an entity whose key is
                // nonzero, then the literal "combiner". A pair whose source slot is missing is
                // skipped.
                if(to!=null){ // to == slot
                    gC.gControl.helpCooldownStart();
                    ente.standOutFromTo(from, to);
                }
                else if(toEnte!=null && UDEA.GameKeys.Valuei(toEnte.id)!=0){ // to == ente
                    gC.gControl.helpCooldownStart();
                    // With a single pair no earlier scroll happened, so the inventory is scrolled
                    // to the source here.
                    if(fromToSparkling.Count == 1){
                        gC.gControl.invScrollToPos(from.me.ZOrder+1);
                    }
                    ente.standOutFromTo(from, toEnte);
                }
                else if (fft.to =="combiner"){ // to == combiner
                    gC.gControl.helpCooldownStart();
                    ente.standOutFromToCombiner(from);
                }
            }

        }
    }

    public bool SparkleClock() {
        foreach (string e in gates) {
            // Compares each gate with the clock field of the first node typed as the current level
            // name. On a match it points at clock_btn and reports true.
            if (e == UDEA.GameKeys.GetFirstNodeOfType(Application.loadedLevelName).String("clock")) {
                GameObject clockbtn = GameObject.Find ("clock_btn");
                ente.standOut (clockbtn.transform.position);
                return true;
            }
        }
        return false;
    }

    public void SparkleGates() {
        bool gateFound = false;
        // The break leaves only the inner loop, so every gate that has an entity is highlighted.
        // The back button is used only when no gate matched.
        foreach (string gat in gates) {
            foreach(ente en in sC.enti) {
                if(en.id == gat){
                    en.standOut();
                    gateFound = true;
                    break;
                }
            }
        }
        if (!gateFound) {
            GameObject backbtn = GameObject.Find ("back_btn");
            ente.standOut (backbtn.transform.position);
        }
    }

    /// <summary>
    /// Stores the enum name, so Status.complete becomes "complete".
    /// </summary>
    public void SetStatus(Status stat) {
        status = stat.ToString ();
    }

    public cmlData ToCmlData() {

        cmlData rispo = new cmlData (id);
        rispo.data_type = "Hint";
        rispo.Set ("hId", id.ToString ());
        rispo.Set ("value", status);
        rispo.Set ("loc", location);

        string tmp = string.Empty;
        // Requirements with an empty key are dropped and the trailing comma is trimmed, so a=1 and
        // b=2 give "a=1,b=2".
        foreach (Requirements r in requirements.Where(x=>x.key!=string.Empty)) {
            tmp += r.key + "=" + r.value + ",";
        }
        if (tmp.Length > 0) {
            tmp = tmp.Substring (0, tmp.Length - 1);
        }
        rispo.Set ("rqr", tmp);

        string tmpcloseup = string.Empty;
        // The closeup field stays empty unless closeup has a non-null, non-empty key.
        if (closeup.key != null && closeup.key!=string.Empty) {
            tmpcloseup = closeup.key + "=" + closeup.value;
        }
        rispo.Set ("closeup", tmpcloseup);

        // Aggregate without a seed throws on an empty list, hence the count checks; empty lists
        // leave sprk and gates unset.
        if (sparkling.Count > 0) {
            rispo.Set ("sprk", sparkling.Aggregate ((s1, s2) => s1 + "," + s2));
        }
        if (gates.Count > 0) {
            rispo.Set ("gates", gates.Aggregate ((s1, s2) => s1 + "," + s2));
        }

        tmp = string.Empty;
        // Pairs with an empty from are dropped, and each remaining pair is written as from>to, the
        // format FromToSparkle.Parse reads.
        foreach (FromToSparkle aff in fromToSparkling.Where(x=>x.from!=string.Empty)) {
            tmp += aff.from + ">" + aff.to + ",";
        }
        if (tmp.Length > 0) {
            tmp = tmp.Substring (0, tmp.Length - 1);
        }
        rispo.Set ("sprkFromTo", tmp);

        rispo.Set ("rloc", onLocationMessage);
        rispo.Set ("wloc", onWrongLocationMessage);
        rispo.Set ("nextHintId", unlockHintbyID.ToString ());
        return rispo;
    }
}
public struct FromToSparkle {
    public string from;
    public string to;

    public FromToSparkle(string _from, string _to) {
        from = _from;
        to = _to;
    }

    /// <summary>
    /// Splits on commas, then splits each pair on &gt; and spaces, keeping only pairs with exactly
    /// two parts. For example, "a&gt;b, c &gt; d,e" yields a&gt;b and c&gt;d and drops e.
    /// </summary>
    public static List<FromToSparkle> Parse(string s) {
        string[] pairs = s.Split (new char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<FromToSparkle> rispo = new List<FromToSparkle> ();
        for (int i = 0; i < pairs.Length; i++) {
            string[] parts = pairs [i].Split (new char[]{ '>', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2) {
                rispo.Add (new FromToSparkle (parts [0], parts [1]));
            }
        }
        return rispo;
    }
}
