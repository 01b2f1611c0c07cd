/*
 * Signs the player in to Facebook and builds the friends board. Login nests its steps: the profile
 * query starts only inside a successful login callback, and the data save and the two
 * DreamloController coroutines start only inside the profile callback. GetFriendlist filters
 * DreamloController.WorldLB, so it finds scores only after that list has been loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Facebook sign-in and the friends leaderboard. A click on btn logs in, saves the player's id and
/// name, posts his total and loads the world board. GetFriendlist ranks the player and his friends
/// from the world board.
/// </summary>
public class FacebookController : MonoBehaviour
{
    private static FacebookController instance;

    [Header("UI")]
    public GameObject btn;

    /// <summary>
    /// Found lazily in the scene and cached; this gives null without any log when no
    /// FacebookController exists.
    /// </summary>
    public static FacebookController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FacebookController>();
            }
            return instance;
        }
    }

    void Start()
    {
        FB.Init();
        btn.GetComponent<Button>().onClick.AddListener(Login);
    }

    void Login()
    {
        Singleton<AudioController>.Instance.PlayClickSound();
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            // An error is also reported to the player as a cancelled login.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Singleton<UIManager>.Instance.ShowNotify("Facebook login cancelled", NotifyType.AutoHide);
                return;
            }
            FB.API("me?fields=id,name", HttpMethod.GET, me =>
            {
                if (!string.IsNullOrEmpty(me.Error))
                {
                    print("get facebook profile error: " + me.Error);
                    return;
                }
                UserData data = Singleton<DataManager>.Instance._UserData;
                // Reading the entries throws if the response has no id or name.
                data.userID = me.ResultDictionary["id"].ToString();
                data.userName = me.ResultDictionary["name"].ToString();
                Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
                // Both coroutines run on this component, so deactivating its GameObject stops
                // them.
                StartCoroutine(Singleton<DataManager>.Instance.CalculateHighScorenPost());
                StartCoroutine(Singleton<DreamloController>.Instance.GetAllScores());
            });
        });
    }

    public void GetFriendlist(string userID)
    {
        FB.API("me/friends", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                print("get friend list error: " + result.Error);
                return;
            }
            // The player's own id is included so his score is ranked among his friends' scores;
            // the set drops duplicate ids.
            var ids = new HashSet<string> { userID };
            foreach (Dictionary<string, object> friend in (List<object>)result.ResultDictionary["data"])
            {
                ids.Add(friend["id"].ToString());
            }
            // Example: scores of 500 for a friend and 800 for the player give the player first and
            // the friend second; scores from anyone outside the set are left out.
            List<Score> board = Singleton<DreamloController>.Instance.WorldLB
                .Where(s => ids.Contains(s.id.ToString()))
                .OrderByDescending(s => s.score)
                .ToList();
            Singleton<UIManager>.Instance.ShowFriendLeaderboard(board);
        });
    }
}
