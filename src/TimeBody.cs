using UnityEngine;

/// <summary>
/// Remembers where a note entered the field, so a rewind can slide it back there.
/// </summary>
public class TimeBody : MonoBehaviour
{
    public Vector3 tempV;

    public void TimeBodyStart()
    {
        tempV = transform.position;
    }
}
