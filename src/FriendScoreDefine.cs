/*
 * Shows one friend leaderboard row: an ordinal rank, the player name, the score and a Facebook
 * profile picture fetched through the Graph API.
 */
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FriendScoreDefine : MonoBehaviour
{
    [Header("Data")]
    public Score data;

    public int _no;

    [Header("UI")]
    public Text no;

    public Image avata;
    public Text name;
    public Text score;

    public void SetUI()
    {
        // Ranks 1 to 3 get st, nd and rd; every other value appends th, so 7 becomes 7th.
        if (_no.Equals(1))
        {
            no.text = "1st";
        }
        else if (_no.Equals(2))
        {
            no.text = "2nd";
        }
        else if (_no.Equals(3))
        {
            no.text = "3rd";
        }
        else
        {
            no.text = _no + "th";
        }

        name.text = data.playerName;
        score.text = data.score.ToString();
        // Exceptions thrown while starting the coroutine are swallowed, so the row still shows the
        // name and score.
        try
        {
            StartCoroutine(GetAvata(data.id));
        }
        catch { }
    }

    private IEnumerator GetAvata(long id)
    {
        // Ids shorter than four characters, such as 123, skip the avatar request and keep the
        // existing image.
        if (id.ToString().Length < 4)
        {
            yield break;
        }
        string query = id + "/picture?type=square&width=80&height=80";
        FB.API(query, HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                print(result.Error);
            }
            else
            {
                avata.sprite = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2());

            }
        });
        // The coroutine ends after one frame; the FB.API callback sets the sprite whenever the
        // response arrives.
        yield return null;
    }
}
