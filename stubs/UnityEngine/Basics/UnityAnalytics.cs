// Stand-in for Unity Cloud Analytics' UnityAnalytics: keeps and prints what it is sent (written for this project from the game's calls).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics {
	public static class UnityAnalytics {
		public static string AppId { get; private set; }
		public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string, IDictionary<string, object>)>();
		public static void StartSDK(string appId) { AppId = appId; Console.Out.WriteLine("Analytics: started " + appId); }
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Sent.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
			string d = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Console.Out.WriteLine("Analytics: " + customEventName + " {" + d + "}");
		}
	}
}
