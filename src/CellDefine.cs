/*
 * Builds one song row from a SongJson entry. SetUI resets both buttons, writes the title and a
 * 1-based number, then chooses a layout. Owned songs, and free songs with no ad count and no
 * price, get a preview button, a play button and star ratings from perfectPercent. All other songs
 * show the locked icon and the Look object, with an ad or coin unlock on the play button, while
 * the icon button starts a download through AWSController.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CellDefine : MonoBehaviour
{
    [Header("Data")]
    public SongJson Data;

    [Header("UI")]
    public Text SongIndex;

    public Image SongIcon;
    public Button SongBtn;
    public Text Songname;
    public Text SongPrice;
    public Image PlayIcon;
    public Button SongPlay;

    public Sprite[] Img;
    public GameObject Star1, Star2, Star3, Look;

    public void SetUI()
    {
        // Both buttons are cleared because a row is refreshed by calling SetUI again; without
        // this, every refresh would add another handler.
        SongBtn.onClick.RemoveAllListeners();
        SongPlay.onClick.RemoveAllListeners();
        transform.name = Data.song;
        Songname.text = Data.displayName;
        // The index is zero-based in the data, so index 0 is shown as 1.
        SongIndex.text = (Data.index + 1).ToString();
        if (Data.bought)
        {
            SongIcon.sprite = Img[0];
            SongBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.HandlePlayShort(Data.song);
            });
            PlayIcon.sprite = Img[3];
            SongPrice.gameObject.SetActive(false);
            SongPlay.onClick.AddListener(() =>
            {
                UIManager.Instance.HandlePLayClicked(Data.song, Data.index);
            });
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
            Look.SetActive(false);

            // Stars by perfect percentage: 80 or more lights three, 60 to under 80 lights two, 30
            // to under 60 lights one, and below 30 lights none. For example, 65 lights Star1 and
            // Star2. Stars are only switched on here.
            if (Data.perfectPercent >= 80)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
                Star2.GetComponent<StarSwitch>().SwitchOn();
                Star3.GetComponent<StarSwitch>().SwitchOn();
            }
            else if (Data.perfectPercent >= 60 && Data.perfectPercent < 80)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
                Star2.GetComponent<StarSwitch>().SwitchOn();
            }
            else if (Data.perfectPercent >= 30 && Data.perfectPercent < 60)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
            }
        }
        else if (Data.bought == false && Data.ads.Equals(0) && Data.price.Equals(0))
        {
            SongIcon.sprite = Img[0];
            SongBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.HandlePlayShort(Data.song);
            });
            PlayIcon.sprite = Img[3];
            SongPrice.gameObject.SetActive(false);
            SongPlay.onClick.AddListener(() =>
            {
                UIManager.Instance.HandlePLayClicked(Data.song, Data.index);
            });
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
            Look.SetActive(false);

            if (Data.perfectPercent >= 80)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
                Star2.GetComponent<StarSwitch>().SwitchOn();
                Star3.GetComponent<StarSwitch>().SwitchOn();
            }
            else if (Data.perfectPercent >= 60 && Data.perfectPercent < 80)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
                Star2.GetComponent<StarSwitch>().SwitchOn();
            }
            else if (Data.perfectPercent >= 30 && Data.perfectPercent < 60)
            {
                Star1.GetComponent<StarSwitch>().SwitchOn();
            }
        }
        else
        {
            SongIcon.sprite = Img[1];
            SongBtn.onClick.AddListener(() =>
            {
                // Ignores the tap while a JSON or MP3 download is already running, so this row
                // does not start a second download while one is in progress.
                if (AWSController.Instance.downloadingJson || AWSController.Instance.downloadingMp3)
                {
                    return;
                }
                // Child 1 of the row is handed to the downloader, so the row's child order must
                // keep that object at index 1.
                AWSController.Instance.DownloadSongnData(Data.song, transform.GetChild(1).transform);
            });
            SongPrice.gameObject.SetActive(true);
            // An ad unlock wins over a price; with a positive ad count, the price label shows the
            // ad count.
            if (Data.ads > 0)
            {
                PlayIcon.sprite = Img[4];
                SongPrice.text = Data.ads.ToString();
                SongPlay.onClick.AddListener(() =>
                {
                    if (CheckInternet())
                    {
                        // Stores the song index in the shared static before the ad, because the
                        // reward call only carries the Song category.
                        GameSetting.RewardVideoIndex = Data.index;
                        AdsService.Instance.ShowRewardedVideoAds(TypeReward.Song);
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
                    PlayIcon.sprite = Img[2];
                    SongPrice.text = Data.price.ToString();
                    SongPlay.onClick.AddListener(() =>
                    {
                        DataManager.Instance.HandleUnlockSongClicked(Data.song, Data.price, Data.index);
                    });
                }
            }

            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
            Look.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the same reachability test as the shop cells: carrier data or a local network counts as
    /// online.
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
