using System;
using System.Collections.Generic;
using UnityEngine;

public struct Requirements {
	public string key;
	public string value;

	public Requirements(string k, string v) {
		key = k;
		value = v;
	}

	// expected form: key1=value,key2=value
	public static List<Requirements> Parse(string s) {
		string[] reqs = s.Split(                 // separo tanti
			new char[] { ',' },   // secondo queste divisioni
				StringSplitOptions.RemoveEmptyEntries);    // butto i null
		List<Requirements> Rs = new List<Requirements>();

		for (int i = 0; i < reqs.Length; i++) {
			// spaces also split, so "hp = 5" gives two parts, but "hp 5" with no '=' is accepted
			// too.
			string[] key_value = reqs[i].Split(         // separo in key-value
				new char[] { '=', ' ' },  // secondo queste regole
					StringSplitOptions.RemoveEmptyEntries); // butto i null
			// anything else, like "a=b=c" or a bare "a", is skipped silently.
			if (key_value.Length == 2) {                // solo se ci sono
				Rs.Add(new Requirements(                // key E VALUE le aggiungo
					key_value[0], key_value[1]));
			}
		}
		return Rs;
	}
}
