/*
 * Keeps one shared static table of actions and moves them forward by reading game keys and running
 * short text commands. ActionActivateAll and ActionCompleteAll each make a single pass over the
 * table. ActionActivate checks the "stp" keys of a locked action and opens it through
 * ActionUnlock. ActionComplete checks the "rqr" keys of an open action and then runs its "act"
 * commands, which change game keys, play sounds, add diary pages, move items, call sC.mM and set
 * the zoom. Both steps write back to the table by the action's ID, so Actions must be assigned
 * before any call and each action's ID must equal its index.
 */
using UnityEngine;

/// <summary>
/// Holds the action table. Each action moves from locked to open (when its "stp" keys are met),
/// then to busy and complete (when its "rqr" keys are met and its "act" commands have run).
/// </summary>
public class aK : MonoBehaviour {

    /// <summary>
    /// Backing field shared by every caller. It stays null until the setter runs, and every method
    /// below reads it through Actions.
    /// </summary>
    static CML _actions;
    public static CML Actions {
        get {
            return _actions;
        }
        set {
            _actions  = value;
        }
    }

    /// <summary>
    /// Only a locked entry changes; an entry that is open, busy or complete is left as it is, and
    /// an ID at or past Count is ignored.
    /// </summary>
    public static void ActionUnlock(int ID)
    {
        // The ID is used as an index into Actions, so it must match the action's position in the
        // list.
        if (ID < Actions.Count && Actions[ID].String("sts") == "locked")
            Actions[ID].Set("sts","open");
    }

    /// <summary>
    /// Runs ActionActivate once over every entry. The results are discarded, so a caller cannot
    /// tell which actions opened.
    /// </summary>
    public static void ActionActivateAll()
    {
        foreach (cmlData act in Actions)
        {
            ActionActivate(act);
        }
    }

    /// <summary>
    /// The same single pass, for completion. An action opened by ActionActivateAll is only tried
    /// here when this is called afterwards.
    /// </summary>
    public static void ActionCompleteAll()
    {
        foreach(cmlData act in Actions)
        {
            ActionComplete(act);
        }
    }

    public static bool ActionActivate(cmlData action)
    {
        if (action.String("sts") != "locked")
            return false;

        // Every token is checked even after one fails, and the action opens only if none of them
        // fails.
        bool activate = true;

        // Each token is "key=value". A bare key means "key=1", and a value that does not parse
        // becomes 0.
        string require = action.String("stp");
        if (require != string.Empty)
        {
            string[] tokens = require.Split(new char[] { ',' });
            foreach (string requestoken in tokens)
            {
                string requestokentmp = requestoken;
                // For example, "door,key=2" is read as door=1 and key=2, and "lamp=x" is read as
                // lamp=0.
                if (requestoken.IndexOf("=") < 0)
                    requestokentmp += "=1";
                string[] token = requestokentmp.Split(new char[] { '=' });
                string k = token[0].Trim();
                int v = -1;
                int.TryParse(token[1].Trim(), out v);
                // TryParse leaves 0 on failure, so this line only turns an explicit -1 into 0.
                if (v == -1) v = 0;
                if (UDEA.GameKeys.DoesNotHave(k, v))
                    activate = false;
            }
        }

        if (!activate)
            return false;

        // The unlock goes through the table by ID rather than through the entry passed in, so that
        // entry must be the one stored at that index.
        ActionUnlock(action.ID);

        return true;
    }

    /// <summary>
    /// Returns true only when the action goes from open to complete. An action with no "rqr" string
    /// or a badly formed command returns false.
    /// </summary>
    public static bool ActionComplete(cmlData action)
    {
        try
        {
            // Only open actions are tried here; a locked action must first pass ActionActivate.
            if (action.String("sts") != "open")
                return false;

            bool exec = true;

            // Parsed with the same rules as "stp" in ActionActivate: tokens split by commas, a
            // bare key means 1, and a value that does not parse means 0.
            string require = action.String("rqr");
            if (require != string.Empty)
            {
                string[] tokens = require.Split(new char[] { ',' });
                foreach (string requestoken in tokens)
                {
                    string requestokentmp = requestoken;
                    if (requestoken.IndexOf("=") < 0)
                        requestokentmp += "=1";
                    string[] token = requestokentmp.Split(new char[] { '=' });
                    string k = token[0].Trim();
                    int v = -1;
                    int.TryParse(token[1].Trim(),out v);
                    if (v == -1) v = 0;

                    if (UDEA.GameKeys.DoesNotHave(k, v))   
                        exec = false;

                }
            }
            else
            {
                // An action with no requirements is never completed.
                throw new ActionSenzaRequire(action.String("id"));
            }

            if (!exec)
            {
                return false;
            }

            // Busy is set before the commands run. If a command throws partway through, the action
            // stays busy and keeps any effects already applied.
            Actions[action.ID].Set("sts", "busy");
            string act = action.String("act");

            if (act != string.Empty)
            {
                // Commands run in order, and each one sees the key changes made by those before
                // it. For example, "+ coins 2,= flag 1" adds 2 to coins and then sets flag to 1.
                string[] acts = act.Split(new char[] { ',' });
                foreach (string comando in acts)
                {

                    // Each command must be exactly three words split by single spaces, such as "+
                    // key 1"; otherwise the whole action stops.
                    string[] execs = comando.Trim().Split(new char[] { ' ' });
                    if (execs.Length != 3)
                    {
                        throw new ActionPerformError(action.String("id"));
                    }
                    // A verb that matches no case below does nothing, and the next command runs. A
                    // float or int parse of an argument throws a format exception, which the catch
                    // blocks at the end do not handle.
                    switch (execs[0])
                    {
                        case "+":
                            {
                                UDEA.GameKeys.Add(execs[1], float.Parse(execs[2]));
                                break;
                            }
                        case "-":
                            {
                                UDEA.GameKeys.Subtract(execs[1], float.Parse(execs[2]));
                                break;
                            }
                        case "=":
                            {
                                UDEA.GameKeys.Setf(execs[1], float.Parse(execs[2]));
                                break;
                            }
                        // Every matching entity that has a sound receives the third word as a
                        // float. Entities without a sound are passed over.
                        case "sound":
                            {
                                foreach (ente i in sC.enti)
                                    if (i.id == execs[1] && i.entSound != null)
                                        i.preparePlaySound(float.Parse(execs[2]));
                                break;
                            }
                        case "closeup":
                            {
                                switch (execs[1])
                                {
                                    // "last" is the only sub-command. Any other second word does
                                    // nothing, and so does a null lastSelection.
                                    case "last": 
                                        {
                                            if(sC.lastSelection!=null)
                                            sC.lastSelection.externalCloseLastCloseUp(float.Parse(execs[2]));
                                            break;
                                        }
                                }
                                    
                                break;
                            }
                        case "pdiario":
                            {
                                switch (execs[1])
                                {
                                    // Only "add" is handled, and the third word is passed to
                                    // addToDiary unchanged.
                                    case "add": 
                                        {
                                            gC.gControl.addToDiary(execs[2]);
                                            break;
                                        }
                                }
                                break;
                            }
                        case "itm":
                            {
                                switch (execs[1])
                                {
                                    case "bck":
                                        {
                                            // Only a third word of exactly "carrier" is handled. A
                                            // slot still being dragged is ended with -1 and
                                            // cleared. Otherwise the first entity whose id equals
                                            // the value of the "carrier" key is sent back.
                                            if (execs[2] == "carrier")
                                            {
                                                if (sC.currentSlot != null)
                                                {
                                                    sC.currentSlot.OnDragEnded(-1);
                                                    sC.currentSlot = null;

                                                }
                                                else
                                                {
                                                    foreach (ente i in sC.enti)
                                                    {
                                                        if (i.id == UDEA.GameKeys.Value("carrier"))
                                                        {
                                                            i.posBack();
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    case "rim":
                                        {
                                            // Removes the slot named by the third word.
                                            gC.gControl.slotRemove(execs[2]);
                                            break;

                                        }
                                }
                                break;
                            }
                        case "mfield":
                            {
                                // Takes "key@field". "*" clears the field; otherwise '@' becomes a
                                // comma and '#' becomes a space in the stored value.
                                string[] mInField = execs[1].Trim().Split(new char[] { '@', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                                // Commands are split on commas and words on spaces, so '@' and '#'
                                // let a stored value contain those characters. For example,
                                // "mfield door@list a@b#c" stores "a,b c" in field list of key
                                // door. A second word that does not give exactly two parts is
                                // passed over.
                                if (mInField.Length == 2)
                                {
                                    if (execs[2] == "*")
                                        UDEA.GameKeys.Set(mInField[0],string.Empty,mInField[1]);
                                    else
                                    {
                                        string arrayVal = execs[2].Replace('@',',').Replace('#',' ');
                                        UDEA.GameKeys.Set(mInField[0],arrayVal,mInField[1]);
                                    }
                                }
                                break;
                            }
                        case "snotify":
                            {
                                // The first argument is the delay in seconds and the second is a
                                // translation code.
                                gC.gControl.ttx.showTextDelay(babel.trd(execs[2]), float.Parse(execs[1]));
                                break;
                            }
                        case "snotifytut":
                            {
                                // The three-word check still requires a third word, but this case
                                // does not read it.
                                gC.gControl.ttx.showText(babel.trd(execs[1]), "helpback");
                                break;
                            }
                        case "mscore":
                            {
                                switch (execs[1])
                                {
                                    // "clue" and "fadeto" both pass the third word as an int to
                                    // mGetin and differ only in the bool. "pause" and "replay"
                                    // ignore the third word.
                                    case "clue": 
                                        {
                                            sC.mM.mGetin(int.Parse(execs[2]), true);
                                            break;
                                        }
                                    
                                    case "fadeto":
                                        {
                                            sC.mM.mGetin(int.Parse(execs[2]),false);
                                            break;
                                        }
                                    case "pause":
                                        {
                                            sC.mM.mPause();
                                            break;
                                        }

                                    case "replay":
                                        {
                                            sC.mM.mContinue();
                                            break;
                                        }
                                }
                                break;
                            }
                        case "zoom":
                            {
                                switch (execs[1])
                                {
                                    // Only "min" and "max" are handled. In both, the third word is
                                    // parsed as a float and passed to the delayed zoom setter.
                                    case "min":
                                        sC.screenController.setMinZoomDelayed(float.Parse(execs[2]));
                                        break;
                                    case "max":
                                        sC.screenController.setMaxZoomDelayed(float.Parse(execs[2]));
                                        break;
                                }
                                break;
                            }
                    } //switch execs[0]
                }//for acts
                
            } //if act not empty

            // Reached only when every command finished without throwing. This write also goes
            // through Actions by the action's ID.
            Actions[action.ID].Set("sts","complete");
            return true;

        }
        catch(ActionSenzaRequire) //action senza requisiti
        {
            // An action without "rqr" stays open, so each later ActionCompleteAll pass tries it
            // again and gets false.
            return false;
        }
        catch(ActionPerformError) //errore durante gli action perform
        {
            // By this point the action is already busy, so neither ActionActivate nor
            // ActionComplete will take it up again, since they need locked and open respectively.
            return false;
        }

    }
}
