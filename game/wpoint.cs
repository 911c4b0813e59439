/*
 * Holds an ordered list of path nodes and a cursor, curNode, shared with the walker that uses it.
 * findNearestNode sets the cursor, calcNode steps it within the list's bounds, and moreNode says
 * whether a further step is possible.
 */
using UnityEngine;
using System.Collections.Generic;

public class wpoint : MonoBehaviour {
	public List<Transform> wp;
    public bool drawLine = true;
    public bool drawIcon = true;
    [HideInInspector] public int curNode = -1;

    public int calcNode(int dir)
    {
        curNode = curNode + dir;
        // With 5 nodes, stepping +1 from 4 gives 5, which is clamped back to 4.
        curNode = Mathf.Clamp(curNode, 0, wp.Count - 1);
        return curNode;
    }

    public bool moreNode(int dir)
    {
        if (dir > 0 && curNode < wp.Count - 1) return true;
        if (dir < 0 && curNode > 0) return true;
        return false;
    }

    public Vector3 findNearestNode(Vector3 pos)
    {
        float distanzaMin = Mathf.Infinity;
        float distanza = 0.0f;
        for (int index = 0; index < wp.Count; index++) {
            distanza = Vector3.Distance(pos, wp[index].position);
            // Using <= sends ties to the later node.
            if (distanza <= distanzaMin) {
                curNode = index;
                distanzaMin = distanza;
            }
        }
        return wp[curNode].position;
    }

}
