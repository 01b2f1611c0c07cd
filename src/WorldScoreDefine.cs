/*
 * Shows one world leaderboard row: a medal sprite for the top three or a numeric rank, the score,
 * the player name stripped to letters and digits, and a Facebook profile picture.
 */
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class WorldScoreDefine : MonoBehaviour
{
    [Header("Data")]
    public Score data;

    public int _no;

    [Header("UI")]
    public Image no;

    public Text noNumber;
    public Image avata;
    public Text name;
    public Text score;
    public Sprite[] noSprite;

    public void SetUI()
    {
        // Ranks 1 to 3 map to noSprite 0 to 2 and hide the number text; rank 4 and beyond show the
        // number.
        if (_no.Equals(1))
        {
            no.sprite = noSprite[0];
            noNumber.enabled = false;
        }
        else if (_no.Equals(2))
        {
            no.sprite = noSprite[1];
            noNumber.enabled = false;
        }
        else if (_no.Equals(3))
        {
            no.sprite = noSprite[2];
            noNumber.enabled = false;
        }
        else
        {
            noNumber.enabled = true;
            noNumber.text = _no.ToString();
        }
        score.text = data.score.ToString();
        name.text = CleanText(data.playerName);
        StartCoroutine(GetAvata(data.id));
    }

    /// <summary>
    /// Removes every character outside ASCII letters and digits, so "A b-c!" becomes "Abc". If
    /// Replace throws, for example on null, the text is returned unchanged.
    /// </summary>
    private string CleanText(string text)
    {
        try
        {
            return Regex.Replace(text, "[^0-9a-zA-Z]+", string.Empty);
        }
        catch
        {
            return text;
        }
    }
    /// <summary>
    /// Unlike the friend row, this request has no id-length check and no try block around it.
    /// </summary>
    private IEnumerator GetAvata(long id)
    {
        string query = id + "/picture?type=square&width=80&height=80";
        FB.API(query, HttpMethod.GET, result =>
       {
           if (!string.IsNullOrEmpty(result.Error))
           {
               print("world lb avatar error: " + result.Error);
           }
           else
           {
               avata.sprite = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2());
           }
       });
        yield return null;
    }
}
