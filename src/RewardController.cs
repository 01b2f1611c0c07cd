/*
 * Runs the daily reward panel over six days of saved DReward data. ShowDailyReward fills one
 * DailyCell per day, and SetActiveDay highlights the claimable one. The public index picks what a
 * claim grants: diamonds for days 0 to 4, or a gift on day 5 that also marks a shop item bought. A
 * claim saves progress, records the claim time, spawns reward prefabs and animates the diamond
 * label through Update, then a delayed coroutine hides the panel. The doubled claim first needs a
 * reachable network and a rewarded video.
 */
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Saved daily progress: one cell per day, with Done set once the day 5 gift is claimed.
/// </summary>
[System.Serializable]
public class DReward
{
    public bool Done;

    public List<RewardCell> DailyReward;
}
[System.Serializable]
public class RewardCell
{
    public int Day;
    public int Quantity;
    public bool Recieved;
}
public class RewardController :Singleton<RewardController>
{
    [Header("Transform")]
    public Transform anim;

    [Header("Prefabs")]
    public GameObject animDay1;
    public GameObject animDay2;
    public GameObject animDay3;
    public GameObject animDay4;
    public GameObject animDay5;
    public GameObject animDay6;

    [Header("UI")]
    public Transform RewardTransform;
    public GameObject PanelReward;
    public Button BtnClaim;
    public Button BtnX2Claim;
    public Button BtnClose;

    /// <summary>
    /// Zero-based day for the next claim; each claim resets it to -1.
    /// </summary>
    public int index { get; set; }
    private bool textAnim;
    /// <summary>
    /// Counter animation state: while textAnim is true, Update moves curDiamond toward tarDiamond
    /// by step per second.
    /// </summary>
    private float curDiamond, tarDiamond, step;

    void Start()
    {
        textAnim = false;
        transform.localScale = new Vector3(0, 0, 0);
        // Existing listeners on close and claim are removed first, so each click runs only these
        // handlers.
        BtnClose.onClick.RemoveAllListeners();
        BtnClaim.onClick.RemoveAllListeners();
        BtnClose.onClick.AddListener(delegate { HideDailyReward(); });
        BtnClaim.onClick.AddListener(delegate { ClaimDailyReward(); });
        BtnX2Claim.onClick.AddListener(delegate { ClaimX2DailyReward(); });
    }
    public void ShowDailyReward(DReward data)
    {
        PanelReward.transform.localScale = new Vector3(1, 1, 1);
        // Assumes RewardTransform has a DailyCell child for every reward entry; child i shows
        // entry i.
        for (int i = 0; i < data.DailyReward.Count; i++)
        {
            RewardTransform.GetChild(i).GetComponent<DailyCell>().data = data.DailyReward[i];
            RewardTransform.GetChild(i).GetComponent<DailyCell>().SetUI();
        }
    }
    public void HideDailyReward()
    {
        PanelReward.transform.localScale = new Vector3(0, 0, 0);
        GameSetting.OpenRewardSetting = false;
    }
    public void SetActiveDay(int day)
    {
        // -1 greys out all six cells. Any other value activates only the matching child, so a
        // value outside 0 to 5 also leaves every cell inactive.
        if (day.Equals(-1))
        {
            for (int i = 0; i < 6; i++)
                RewardTransform.GetChild(i).GetComponent<DailyCell>().SetInActive();
            return;
        }
        for (int i = 0; i < 6; i++)
        {
            if (i.Equals(day))
            {
                RewardTransform.GetChild(i).GetComponent<DailyCell>().SetActive();
            }
            else
            {
                RewardTransform.GetChild(i).GetComponent<DailyCell>().SetInActive();
            }
        }
    }
    void ClaimDailyReward()
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Claim Daily Reward Day " + index);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Claim Daily Reward Day " + index);
        // Stores the local claim time as a string under the daily timer key; the saved value is
        // printed at the end.
        PlayerPrefs.SetString(GameConstant.dailyTimer, System.DateTime.Now.ToString());
        
        // Days 0 to 4: mark the day received and save it at once, start that day's prefab, and add
        // the quantity to diamonds in memory. The user data reaches disk only after ClaimDone's
        // 1.8 second wait.
        if (index < 5)
        {
            DReward data = Singleton<DataManager>.Instance._DailyRewadData;
            data.DailyReward[index].Recieved = true;
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.DailyRewardFile);
            // Anim Ac
            if (index.Equals(0))
                StartCoroutine(AnimationAction(ActionType.D1reward));
            else if (index.Equals(1))
                StartCoroutine(AnimationAction(ActionType.D2reward));
            else if (index.Equals(2))
                StartCoroutine(AnimationAction(ActionType.D3reward));
            else if (index.Equals(3))
                StartCoroutine(AnimationAction(ActionType.D4reward));
            else if (index.Equals(4))
                StartCoroutine(AnimationAction(ActionType.D5reward));
            // Give Reward
            UserData userdata = Singleton<DataManager>.Instance._UserData;
            curDiamond = userdata.diamond;
            tarDiamond = curDiamond + data.DailyReward[index].Quantity;
            // Dividing by 1.2 makes Update's counter reach the target in about 1.2 seconds. A
            // quantity of 60 gives a step of 50 per second, so the label climbs from 100 to 160
            // before ClaimDone clears it at 1.8 seconds.
            step = (tarDiamond - curDiamond) / 1.2f;
            userdata.diamond += data.DailyReward[index].Quantity;
            textAnim = true;
            StartCoroutine(ClaimDone(userdata));
        }
        else if (index.Equals(5))
        {
            // Day 5 grants no diamonds. It marks the final day received, sets Done, plays the
            // single gift prefab and closes the panel after 4.5 seconds. It also marks shop block
            // bar entry 4 as bought.
            DReward data = Singleton<DataManager>.Instance._DailyRewadData;
            data.DailyReward[index].Recieved = true;
            data.Done = true;
            StartCoroutine(AnimationActionGift(ActionType.D6reward));
            StartCoroutine(ClaimDoneGift(4.5f));
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.DailyRewardFile);

            ShopData dataShop = Singleton<DataManager>.Instance._ShopData;
            int id = 4;
            dataShop.BlockBar[id].bought = true;
            Singleton<DataManager>.Instance.SaveData(dataShop,Singleton<DataManager>.Instance.ShopDataFile);
        }
        // Resetting to -1 and disabling both buttons blocks a second claim until index is set
        // again and ClaimActive(true) is called.
        index = -1;
        ClaimActive(false);
        print(PlayerPrefs.GetString(GameConstant.dailyTimer));
    }
    void ClaimX2DailyReward()
    {
        // This method only requests the video; the doubled claim itself is applied in
        // RewardFinishVideoDaily.
        if (CheckInternet())
            SingletonMono<AdsService>.Instance.ShowRewardedVideoAds(TypeReward.X2Daily);
        else
            Singleton<UIManager>.Instance.ShowNotify("Please checking your internet connection and try again", NotifyType.AutoHide);
        
    }
    /// <summary>
    /// Follows the same flow as ClaimDailyReward, but days 0 to 4 add twice the quantity. With a
    /// quantity of 60 the target is 120 above the current count and the step is 100 per second. Day
    /// 5 is unchanged.
    /// </summary>
    public void RewardFinishVideoDaily()
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Claim X2 Daily Reward Day " + index);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Claim X2 Daily Reward Day " + index);
        PlayerPrefs.SetString(GameConstant.dailyTimer, System.DateTime.Now.ToString());
        if (index < 5)
        {
            DReward data = Singleton<DataManager>.Instance._DailyRewadData;
            data.DailyReward[index].Recieved = true;
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.DailyRewardFile);
            // Anim Ac
            if (index.Equals(0))
                StartCoroutine(AnimationAction(ActionType.D1reward));
            else if (index.Equals(1))
                StartCoroutine(AnimationAction(ActionType.D2reward));
            else if (index.Equals(2))
                StartCoroutine(AnimationAction(ActionType.D3reward));
            else if (index.Equals(3))
                StartCoroutine(AnimationAction(ActionType.D4reward));
            else if (index.Equals(4))
                StartCoroutine(AnimationAction(ActionType.D5reward));
            // Give Reward
            UserData userdata = Singleton<DataManager>.Instance._UserData;
            curDiamond = userdata.diamond;
            tarDiamond = curDiamond + data.DailyReward[index].Quantity*2;
            step = (tarDiamond - curDiamond) / 1.2f;
            userdata.diamond += data.DailyReward[index].Quantity*2;
            textAnim = true;
            StartCoroutine(ClaimDone(userdata));
        }
        else if (index.Equals(5))
        {
            DReward data = Singleton<DataManager>.Instance._DailyRewadData;
            data.DailyReward[index].Recieved = true;
            data.Done = true;
            StartCoroutine(AnimationActionGift(ActionType.D6reward));
            StartCoroutine(ClaimDoneGift(4.5f));
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.DailyRewardFile);

            ShopData dataShop = Singleton<DataManager>.Instance._ShopData;
            int id = 4;
            dataShop.BlockBar[id].bought = true;
            Singleton<DataManager>.Instance.SaveData(dataShop, Singleton<DataManager>.Instance.ShopDataFile);
        }
        index = -1;
        ClaimActive(false);
        print(PlayerPrefs.GetString(GameConstant.dailyTimer));
    }
    /// <summary>
    /// Runs after the 1.8 second claim animation: it saves the already updated user data, hides the
    /// panel and clears the counter so Update stops.
    /// </summary>
    IEnumerator ClaimDone(UserData userdata)
    {
        yield return new WaitForSeconds(1.8f);
        Singleton<DataManager>.Instance.SaveData(userdata, Singleton<DataManager>.Instance.UserDataFile);
        HideDailyReward();
        ClaimActive(false);
        textAnim = false;
        curDiamond = tarDiamond = step = 0;
    }
    /// <summary>
    /// Gift variant: the data was saved at claim time, so this only hides the panel after the given
    /// delay and clears the counter.
    /// </summary>
    IEnumerator ClaimDoneGift(float timer)
    {
        yield return new WaitForSeconds(timer);
        HideDailyReward();
        ClaimActive(false);
        textAnim = false;
        curDiamond = tarDiamond = step = 0;
    }
    void Update() {
        // curDiamond can pass tarDiamond by up to one frame's step, because the check comes before
        // the add; the label shows the rounded value.
        if (textAnim && curDiamond < tarDiamond) {
            curDiamond += step * Time.deltaTime;
            Singleton<UIManager>.Instance.Diamond.text = Mathf.RoundToInt(curDiamond).ToString();
        }
        // GetKey is true on every frame the key is held, so HideDailyReward runs repeatedly while
        // Escape stays down.
        if (Input.GetKey(KeyCode.Escape))
        { HideDailyReward(); }
    }
    IEnumerator AnimationActionGift(ActionType type)
    {
        GameObject animgo = null;
        switch (type)
        {
            case ActionType.D6reward:
                animgo = animDay6;
                break;
        }
        Instantiate(animgo, anim);
        yield return null;
    }
    IEnumerator AnimationAction(ActionType type)
    {
        GameObject animgo = null;
        switch (type)
        {
            case ActionType.D1reward:
                animgo = animDay1;
                break;
            case ActionType.D2reward:
                animgo = animDay2;
                break;
            case ActionType.D3reward:
                animgo = animDay3;
                break;
            case ActionType.D4reward:
                animgo = animDay4;
                break;
            case ActionType.D5reward:
                animgo = animDay5;
                break;
        }
        // Spawns six copies of the chosen prefab under anim, one every 0.1 seconds, ending about
        // 0.6 seconds after the claim.
        for (int i = 0; i < 6; i++)
        {
            yield return new WaitForSeconds(0.1f);
            Instantiate(animgo, anim);
        }
    }
    public void ClaimActive(bool active)
    {
        // Active buttons are white and clickable; inactive ones are tinted grey (174) and their
        // Button component is disabled.
        if (active)
        {
            BtnClaim.image.color = new Color32(255, 255, 255, 255);
            BtnClaim.enabled = true;

            BtnX2Claim.image.color = new Color32(255, 255, 255, 255);
            BtnX2Claim.enabled = true;
        }
        else
        {
            BtnClaim.image.color = new Color32(174, 174, 174, 255);
            BtnClaim.enabled = false;

            BtnX2Claim.image.color = new Color32(174, 174, 174, 255);
            BtnX2Claim.enabled = false;
        }
    }
    private bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            return true;
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            return true;
        else return false;
    }
}
