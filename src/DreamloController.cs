/*
 * Posts scores to the dreamlo leaderboard web service and reads from it, using the private code to
 * write and the public code to read. Start hides the player position panel and, when the world
 * leaderboard is enabled, runs GetAllScores. GetAllScores waits, skips the request during
 * gameplay, and downloads up to maxPlayer entries in pipe format. It parses them into a list
 * sorted from high to low, then shows the board and asks for the friend list when the user ID is
 * long enough.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;

public class DreamloController : Singleton<DreamloController>
{
	public bool WorldLeaderboardEnable;
	//dreamlo web service
	public string dreamloWebserviceURL = "http://dreamlo.com/lb/";
    public string privateCode = String.Empty; 
    public string publicCode = String.Empty;
	[Range(10,100)]
	public int maxPlayer = 20;
	[Range(0,10)]
	public float waitToLoadWolrdLB = 6.5f;

	//World Leaderboard List
	public List<Score> WorldLB;

    /// <summary>
    /// Together with _requestTotal, this counts how many requests come close together in
    /// TooManyRequests.
    /// </summary>
    private  DateTime _lastRequest = DateTime.Now;
    private  int _requestTotal;

	void Start()
	{
		Singleton<UIManager>.Instance.PlayerPosition.SetActive(false);
	    if (WorldLeaderboardEnable)
	    {
            StartCoroutine(GetAllScores());
	    }
    }

	//add a new score for a user
	public IEnumerator AddScore(string playerName, int totalScore, string id)
	{
		// Removes '/' and '|' from the name, so "a/b|c" becomes "abc"; a name that ends up empty
		// sends nothing.
		playerName = Clean(playerName);
		if (String.IsNullOrEmpty(playerName))
		{
			yield break;
		}
	    // Builds the URL as base/privateCode/add-pipe/name/score/id, with only the name escaped.
	    string add = dreamloWebserviceURL + privateCode + "/add-pipe/" + WWW.EscapeURL(playerName) + "/" + totalScore.ToString() + "/" + id;
		WWW www = new WWW(add);
		yield return www;
		if (!String.IsNullOrEmpty(www.error))
		{
			print(www.error);
		}
		else
		{
			print("post score success " + playerName + " - " + totalScore );
		}
	}

	//Get a list of top scores. In dreamlo.com world leaderboard it is possible to 
    //have several scores with the same player name in the leaderboard,
    //this method retrieves all scores, and we then filter the list manually
	public IEnumerator GetAllScores()
	{
		// The delay waits for other startup work; during gameplay the request is skipped.
		yield return new WaitForSeconds(waitToLoadWolrdLB);
		if(GameController.Instance._SceneUI.Equals(SceneUI.Game)){
			yield break;
		}
	    // Asks for at most maxPlayer entries in pipe-delimited text.
	    WWW www = new WWW(dreamloWebserviceURL + publicCode + "/pipe/" + maxPlayer);
		yield return www;
		if(!String.IsNullOrEmpty(www.error)) {
            print ("get all score error: " + www.error);
		} else {  
			WorldLB = ToListHighToLow (www.text);
			if (DataManager.Instance._UserData.userID.Length > 4)
			{
				FacebookController.Instance.btn.SetActive(false);
				StartCoroutine(UIManager.Instance.ShowWorldLeaderboard(WorldLB));

				//去拿好友列表
				UserData _UserData = DataManager.Instance._UserData;
				if (!String.IsNullOrEmpty(_UserData.userID))
				{
					FacebookController.Instance.GetFriendlist(_UserData.userID);
				}
			}
		}
	}

	//Get a single score for player name
    public IEnumerator GetSingleScore(string playerName)
    {
        WWW www = new WWW(dreamloWebserviceURL + publicCode + "/pipe-get/" + WWW.EscapeURL(playerName));
        yield return www;
    }

	//Convert text from dreamlo service into a list high to low
    List<Score> ToListHighToLow(string data)
    {
        // Empty or null text returns null, not an empty list, so WorldLB can be null.
        if (data == null) { return null; }
        if (data == string.Empty) { return null; }

        // Each non-empty line is one entry shaped as name|score|id.
        string[] entries = data.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        if (entries == null) { return null; }
        int arraySize = entries.Length;
        if (arraySize <= 0) { return null; }
        Score[] scoreList = new Score[arraySize];
        for (int i = 0; i < arraySize; i++)
        {
            string[] entryInfo = entries[i].Split(new char[]{'|'});
            Score scoreInfo = new Score();
            // A line without separators keeps only the name; score and id stay 0. For example,
            // "amy|120|77" gives amy, 120, 77, and "bob" gives bob, 0, 0.
            scoreInfo.playerName = entryInfo[0];
            scoreInfo.score = 0;
            scoreInfo.id = 0;
            if (entryInfo.Length > 1)
            {
                scoreInfo.score = CheckInt(entryInfo[1]);
            }
			if (entryInfo.Length > 2)
			{
				scoreInfo.id = CheckLong(entryInfo[2]);
			}
            scoreList[i] = scoreInfo;        
        }
        if (scoreList == null)
        {
            return (new List<Score>());
        }
        List<Score> sortList = new List<Score>(scoreList);
        // Compares y to x so the highest score comes first; the order of equal scores is not kept.
        sortList.Sort((x, y) => y.score.CompareTo(x.score));
        return (sortList);
	}

    static double DateDiffInSeconds(DateTime now, DateTime olderdate)
    {
        TimeSpan difference = now.Subtract(olderdate); 
        return difference.TotalSeconds;
    }
    //prevent too many requests
    bool TooManyRequests()
    {
        DateTime dt = DateTime.Now;
        // Each call within 2 seconds of the previous one raises the count. With calls 1 second
        // apart, the fourth call reaches 4, which is over 3, and returns true; a gap of more than
        // 2 seconds resets the count to 0.
        if (DateDiffInSeconds(dt, _lastRequest) <= 2)
        {
            _lastRequest = dt;
            _requestTotal++;
            if (_requestTotal > 3)
            { 
                Debug.LogError("DREAMLO Too Many Requests. Am I inside an update loop?");
                return true; 
            }
        }
        else
        {
            _lastRequest = dt;
            _requestTotal = 0;
        }
        return false;
    }

    string Clean(string s)
    {
        s = s.Replace("/", string.Empty);
		//pipe char used as delimiter
		s = s.Replace("|", string.Empty);
        return s;
    }

    int CheckInt(string s)
    {
        int number = 0;
        // TryParse writes 0 when the text is not a valid number, so bad fields turn into 0.
        Int32.TryParse(s,out number);
        return number;
    }

    long CheckLong(string s)
    {
		long number = 0;
        Int64.TryParse(s,out number);
        return number;
    }
}
