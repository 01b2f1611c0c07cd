using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps one Image's sprite between On and Off and leaves the GameObject's active state unchanged.
/// </summary>
public class SetActiveButton : MonoBehaviour
{
    public Image source;
    public Sprite On;
    public Sprite Off;

    public void SetActive()
    {
        source.sprite = On;
    }

    public void SetInActive()
    {
        source.sprite = Off;
    }

}
