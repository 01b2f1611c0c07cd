/*
 * Sends custom events to Unity Analytics, either by name alone or with a parameter dictionary.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class UnityAnalyticsController : Singleton<UnityAnalyticsController>
{
    public void AnalyticsPlayerEvent(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }

    public void AnalyticsPlayerEvent(string eventName, Dictionary<string, object> data)
    {
        Analytics.CustomEvent(eventName, data);
    }
}
