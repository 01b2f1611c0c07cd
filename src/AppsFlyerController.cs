/*
 * Starts AppsFlyer with the configured key and package ID when the object starts. SendEvent moves
 * the Android activity to the background and keeps the app running.
 */
using UnityEngine;

public class AppsFlyerController : Singleton<AppsFlyerController> {
    public string AppsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
    public string AndroidPackageName = string.Empty;
    public string DeveloperKey = string.Empty;
    public string AppleAppID = string.Empty;
    private void Start() {
        AppsFlyer.init(AppsFlyerKey);
        AppsFlyer.setAppID(AndroidPackageName);
        AppsFlyer.loadConversionData("StartUp");
    }

    
    /// <summary>
    /// /外面最小化  app 还在运行
    /// </summary>
    public void SendEvent(string eventname) {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        // Runs through the Unity player's current activity, so this call only works on Android.
        activity.Call<bool>("moveTaskToBack", true);
    }
}
