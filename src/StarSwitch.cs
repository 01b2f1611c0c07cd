using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles a pair of objects so that only one of On and Off is active.
/// </summary>
public class StarSwitch : MonoBehaviour
{
    public GameObject On;
    public GameObject Off;
    public void SwitchOn()
    {
        On.SetActive(true);
        Off.SetActive(false);
    }

    public void SwitchOff()
    {
        Off.SetActive(true);
        On.SetActive(false);
    }
}
