/*
 * Starts the Unity Analytics SDK when this component starts.
 */
using UnityEngine;

public class UnityAnalyticsIntegration : MonoBehaviour {

    void Start()
    {
        UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
    }

}
