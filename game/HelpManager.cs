/*
 * Keeps a static cursor over a CML table of hints and moves it forward as hint requirements are
 * met. ResetHints installs the table and clears the cursor, and it (or the Hints setter) must run
 * before any other call, since each one reads s_lHints. SyncHint and FindCurrentHint run the same
 * advance loop. FindCurrentHint also picks the current hint and makes it, or the matching members
 * of a group, sparkle. GetHint and GetHintAsCML both advance first, so reading a hint can change
 * hint statuses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HelpManager : MonoBehaviour
{
    static CML s_lHints;
    public static CML Hints { get { return s_lHints; } set { s_lHints = value; } }
    static Hint s_hCurrentHint;
    /// <summary>
    /// Hints that are open together; only the first entry's requirements and unlock target drive
    /// advancing.
    /// </summary>
    static List<Hint> s_hCurrentHints = new List<Hint>();


    public static Hint GetHint()
    {
        FindCurrentHint();
        return s_hCurrentHint;
    }

    public static void SyncHint()
    {
        // An empty group is filled from every entry whose value field is "open"; when there are
        // none, there is nothing to advance.
        if (s_hCurrentHints.Count == 0) {
            List<cmlData> hOpen = s_lHints.DataWithField("value", "open", true);
            foreach (cmlData data in hOpen) s_hCurrentHints.Add(new Hint(data));
            if (s_hCurrentHints.Count == 0) return;
        }

        if (s_hCurrentHints[0] != null)
            while (s_hCurrentHints[0].RequirementsSatisfied()) {
                int next = s_hCurrentHints[0].unlockHintbyID;
                foreach (Hint i in s_hCurrentHints) i.SetStatus(Hint.Status.complete);

                s_hCurrentHints.Clear();

                List<cmlData> hNext = s_lHints.DataWithField("hId", next.ToString(), true);
                foreach (cmlData data in hNext)
                    if (data.String("value") == "closed") {
                        Hint h = new Hint(data);
                        h.SetStatus(Hint.Status.open);
                        s_hCurrentHints.Add(h);
                    }
                if (s_hCurrentHints.Count == 0) return;
            }
    }

    public static void ResetHints(CML hints)
    {
        s_hCurrentHint = null;
        s_hCurrentHints.Clear();
        s_lHints = hints;
        FindCurrentHint();
    }

    public static cmlData GetHintAsCML()
    {
        FindCurrentHint();
        // Expects FindCurrentHint to have found a hint; when none is open, s_hCurrentHint is null
        // here.
        return s_lHints.Elements[s_hCurrentHint.id];
    }

    static void FindCurrentHint()
    {
        s_hCurrentHint = null;
        if (s_hCurrentHints.Count == 0) {
            List<cmlData> hOpen = s_lHints.DataWithField("value", "open", true);
            foreach (cmlData data in hOpen) s_hCurrentHints.Add(new Hint(data));
            if (s_hCurrentHints.Count == 0) return;
        }

        if (s_hCurrentHints[0] != null) {
            while (s_hCurrentHints[0].RequirementsSatisfied()) {
                int next = s_hCurrentHints[0].unlockHintbyID;
                foreach (Hint i in s_hCurrentHints) i.SetStatus(Hint.Status.complete);

                s_hCurrentHints.Clear();

                List<cmlData> hNext = s_lHints.DataWithField("hId", next.ToString(), true);
                foreach (cmlData data in hNext)
                    if (data.String("value") == "closed") {
                        Hint h = new Hint(data);
                        h.SetStatus(Hint.Status.open);
                        s_hCurrentHints.Add(h);
                    }
                if (s_hCurrentHints.Count == 0) return;
            }
            s_hCurrentHint = s_hCurrentHints[0];
            // A lone hint always sparkles. In a group, only hints whose closeup key holds exactly
            // the closeup value sparkle, and that value must parse as a float.
            if (s_hCurrentHints.Count == 1) s_hCurrentHints[0].Sparkle();
            else
                foreach (Hint m in s_hCurrentHints)
                    if (UDEA.GameKeys.HasExactly(m.closeup.key, float.Parse(m.closeup.value), "value")) m.Sparkle();
        }
    }

    /// <summary>
    /// closeup takes the first parsed requirement, and sparkling splits sprk on commas with empty
    /// pieces dropped, so "a,,b" gives a and b.
    /// </summary>
    static Hint ParseElement(int id)
    {
        cmlData d = Hints.Elements[id];
        return new Hint
        {
            id = id,
            status = d.String("value"),
            location = d.String("loc"),
            requirements = Requirements.Parse(d.String("rqr")),
            closeup = Requirements.Parse(d.String("closeup"))[0],
            sparkling = d.String("sprk").Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList(),
            onLocationMessage = d.String("rloc"),
            onWrongLocationMessage = d.String("wloc")
        };
    }
}
