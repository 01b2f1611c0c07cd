/*
 * Fills one background-shop cell from a BackgroundJson entry and wires its button. SetUI hides the
 * cell when the entry is equipped. Otherwise it loads the preview texture from Resources and picks
 * one of three button modes in priority order: equip when bought, watch ads when an ad count is
 * set, or buy with the price. Clicks go to DataManager or AdsService, and ad clicks first check
 * network reachability.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundDefine : MonoBehaviour
{
    [Header("Data")]
    public BackgroundJson Data;

    [Header("Ui")]
    public Text BackgroundName;

    public Image BackgroundImage;
    public Button BackgroundButton;
    public Text BackgroundPrice;

    public Sprite[] Img;

    public void SetUI()
    {
        // Clears earlier listeners so that calling SetUI again after the data changes does not
        // stack handlers and fire one click several times.
        BackgroundButton.onClick.RemoveAllListeners();
        if (Data.equiped)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            BackgroundName.text = Data.display;
            // A texture must exist in Resources at Sprites/BackgroundTheme/<name>; otherwise
            // Resources.Load returns null and reading its width throws.
            var spriteTexture = Resources.Load<Texture2D>("Sprites/BackgroundTheme/" + Data.name);
            BackgroundImage.sprite = Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height), new Vector2());

            if (Data.bought)
            {
                BackgroundButton.GetComponent<Image>().sprite = Img[1];
                BackgroundPrice.enabled = false;
                BackgroundButton.onClick.AddListener(() =>
                {
                    DataManager.Instance.HandleEquipedBackgroundClicked(Data.index);
                });
            }
            else
            {
                if (Data.ads > 0)
                {
                    BackgroundButton.GetComponent<Image>().sprite = Img[2];
                    BackgroundPrice.text = Data.ads.ToString();
                    BackgroundButton.onClick.AddListener(() =>
                    {
                        if (CheckInternet())
                        {
                            // The rewarded-video call only receives the category, so the item
                            // index is passed through this shared static before the ad starts.
                            GameSetting.RewardVideoIndex = Data.index;
                            AdsService.Instance.ShowRewardedVideoAds(TypeReward.Background);
                        }
                        else
                        {
                            UIManager.Instance.ShowNotify("Please checking your internet connection and try again", NotifyType.AutoHide);
                        }
                    });
                }
                else
                {
                    if (Data.price > 0)
                    {
                        BackgroundButton.GetComponent<Image>().sprite = Img[0];
                        BackgroundPrice.text = Data.price.ToString();
                        BackgroundButton.onClick.AddListener(() =>
                        {
                            DataManager.Instance.HandleUnlockBackgroundClicked(Data.name, Data.price, Data.index);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true for mobile-data or local-network reachability and false when unreachable; Unity
    /// reports the connection type, not whether a server answers.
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
