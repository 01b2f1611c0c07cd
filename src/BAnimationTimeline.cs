using UnityEngine;

/// <summary>
/// How long a background animation shows once triggered, in seconds. 1000 keeps it on.
/// </summary>
public class BAnimationTimeline : MonoBehaviour
{
    public float time = 1000;
}
