/*
 * Shows one daily-reward slot: its amount or a surprise-gift label, a tick once the reward is
 * received, and an active or inactive background chosen by the caller.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DailyCell : MonoBehaviour
{
    [Header("Data")]
    public RewardCell data;


    [Header("UI")]
    public Text txtQuantity;
    public Image imgTick;
    public Image imgBackground;

    public Sprite[] status;

    public void SetUI()
    {
        // A quantity of exactly 1000 shows the surprise-gift text instead of the number.
        if (data.Quantity.Equals(1000))
        {
            txtQuantity.text = "SURPRISE \n GIFT";
        }
        else
        {
            txtQuantity.text = data.Quantity.ToString();
        }

        if (data.Recieved)
        {
            imgTick.enabled = true;
            txtQuantity.enabled = false;
        }
        else
        {
            imgTick.enabled = false;
            txtQuantity.enabled = true;
        }
    }

    /// <summary>
    /// Background sprite slot 1 marks the active cell and slot 0 any other; SetUI leaves the
    /// background unchanged.
    /// </summary>
    public void SetActive()
    {
        imgBackground.sprite = status[1];
    }

    public void SetInActive()
    {
        imgBackground.sprite = status[0];
    }
}
