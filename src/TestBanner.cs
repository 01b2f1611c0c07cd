using UnityEngine;

/// <summary>
/// Draws pixel-positioned IMGUI buttons that ask the IronSource ads singleton to load a banner and
/// then display it.
/// </summary>
public class TestBanner : MonoBehaviour
{

    void OnGUI()
    {

        // Rects are in screen pixels, so the buttons keep the same size at every resolution.
        if (GUI.Button(new Rect(100, 50, 100, 50), "Load Banner"))
        {
            Singleton<IronSourceAdsManager>.Instance.LoadBanner();
        }

        if (GUI.Button(new Rect(250, 50, 100, 50), "Show Banner"))
        {
            Singleton<IronSourceAdsManager>.Instance.DisplayBanner();
        }

        if (GUI.Button(new Rect(400, 50, 100, 50), "Validation"))
        {
        }
    }
}
