using UnityEngine;

/// <summary>
/// Shows the menu music's spectrum: each child of VisualPanel is a bar whose height follows one
/// band of the AudioSource beside it.
/// </summary>
public class AudioVisualize : Singleton<AudioVisualize>
{
    public Transform VisualPanel;
    public float maxHeight = 10f;

    private readonly float[] samples = new float[64];

    void Update()
    {
        GetComponent<AudioSource>().GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);
        for (int i = 0; i < VisualPanel.childCount; i++)
        {
            var bar = VisualPanel.GetChild(i);
            float height = 1 + samples[i * samples.Length / VisualPanel.childCount] * maxHeight;
            bar.localScale = new Vector3(1, height, 1);
        }
    }
}
