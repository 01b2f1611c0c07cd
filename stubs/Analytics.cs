// Stand-ins for the AppsFlyer and Firebase Analytics SDKs and the NativeShare plug-in: no service
// or share sheet here, so each call is recorded and printed.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<string> Calls = new List<string>();

    static void Record(string call)
    {
        Calls.Add(call);
        Debug.Log("AppsFlyer: " + call);
    }

    public static void init(string devKey) => Record("init " + devKey);
    public static void setAppID(string appId) => Record("setAppID " + appId);
    public static void loadConversionData(string callbackObject) => Record("loadConversionData " + callbackObject);
}

public static class NativeShare
{
    /// <summary>What each share handed to the share sheet: the text and the file.</summary>
    public static readonly List<string> Shared = new List<string>();

    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Shared.Add(body + " " + filePath);
        Debug.Log("Share sheet: " + body + " " + url + " " + filePath + " (" + mimeType + ")");
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string name)
        {
            Events.Add(name);
            Debug.Log("Firebase: " + name);
        }
    }
}
