// Stand-in for UnityEngine.Analytics: each event is recorded and printed.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Events are kept and logged here, never sent.
    /// </summary>
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            var line = customEventName + (eventData is null ? string.Empty : " " + string.Join(", ", eventData));
            Events.Add(line);
            Debug.Log("Analytics: " + line);
        }
    }
}
