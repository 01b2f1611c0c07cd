/*
 * Shows the smoothed frame time and frame rate in the top-right corner, green above 40 fps, yellow
 * between 20 and 40, red otherwise.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;


    void Update()
    {
        // Moves 10% of the gap per frame, so 0.0167 s plus a 0.0333 s frame gives about 0.0184 s.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }


    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 4 / 100);
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = h * 3 / 100;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        style.normal.textColor = fps > 40 ? Color.green : (fps > 20 && fps < 40 ? Color.yellow : Color.red);

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
