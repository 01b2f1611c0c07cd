/*
 * Fills one bar-theme shop cell from a BarJson entry and wires its button, following the same flow
 * as BackgroundDefine. An equipped bar hides its cell. Otherwise the preview comes from
 * Sprites/BlockBarTheme/<name> in Resources, and the button becomes equip, watch ads or buy,
 * checked in that order. Ad clicks require carrier or local-network reachability and store the
 * index in GameSetting.RewardVideoIndex before the rewarded video starts.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BarDefine : MonoBehaviour
{
    [Header("Data")]
    public BarJson Data;

    [Header("Ui")]
    public Text BarName;

    public Image BarImage;
    public Button BarButton;
    public Text BarPrice;

    public Sprite[] Img;

    public void SetUI()
    {
        // Removes listeners left by the previous SetUI call so each click triggers a single
        // handler.
        BarButton.onClick.RemoveAllListeners();
        if (Data.equiped)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            BarName.text = Data.display;
            var spriteTexture = Resources.Load<Texture2D>("Sprites/BlockBarTheme/" + Data.name);
            BarImage.sprite = Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height), new Vector2());

            if (Data.bought)
            {
                // Img slots used here: 0 is the buy sprite, 1 the equip sprite and 2 the watch-ads
                // sprite.
                BarButton.GetComponent<Image>().sprite = Img[1];
                BarPrice.enabled = false;
                BarButton.onClick.AddListener(() =>
                {
                    DataManager.Instance.HandleEquipedClicked(Data.index);
                });
            }
            else
            {
                // An ad count takes priority over a price; an unbought bar with neither value
                // positive leaves the button without a listener.
                if (Data.ads > 0)
                {
                    BarButton.GetComponent<Image>().sprite = Img[2];
                    BarPrice.text = Data.ads.ToString();
                    BarButton.onClick.AddListener(() =>
                    {
                        if (CheckInternet())
                        {
                            GameSetting.RewardVideoIndex = Data.index;
                            AdsService.Instance.ShowRewardedVideoAds(TypeReward.Bar);
                        }
                        else
                        {
                            UIManager.Instance.ShowNotify("Please checking your internet connection and try again", NotifyType.AutoHide);
                        }
                    });
                }
                else if (Data.price > 0)
                {
                    BarButton.GetComponent<Image>().sprite = Img[0];
                    BarPrice.text = Data.price.ToString();
                    BarButton.onClick.AddListener(() =>
                    {
                        DataManager.Instance.HandleUnlockBarClicked(Data.name, Data.price, Data.index);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Returns true for carrier or local-area reachability and false otherwise.
    /// </summary>
    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }

        return false;
    }
}
