/*
 * On start, sends one custom analytics event named GameActions whose SurveyEnd entry is 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class UnityAnalitycsEvent : MonoBehaviour {
	// Use this for initialization
	void Start () {
				string CUSTOM_EVENT_NAME = "GameActions";
				Dictionary<string,object> eventData = new Dictionary<string, object>();
				eventData.Add("SurveyEnd",1 );
				UnityAnalytics.CustomEvent (CUSTOM_EVENT_NAME, eventData);
	}


}
