/*
 * Downloads a song's mp3 and its json data from the configured server into
 * Application.persistentDataPath, or plays the mp3 at once when both files are already there.
 * DownloadSongnData starts two WebClient async downloads, and their event handlers clear the
 * downloadingMp3 and downloadingJson flags. Each frame, Update polls those flags, advances a
 * timer, shows progress and calls the done or failed handler. callDone and callFailed are set when
 * a download starts and cleared by the handler that acts, so neither outcome is handled twice. The
 * class also fetches the meta collection and song list JSON and shows short notifications.
 */
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.ComponentModel;

public class AWSController : Singleton<AWSController> {
    [Header ("AWS Url")] public string CloudfontUUL = "https://cdn.songs.example/";
    public string MetaCollectionURL = "https://cdn.songs.example/MetaCollection.json";
    public string SongListSrvURL = "https://cdn.songs.example/SongListSrv.json";
    public string AWSSongURL = "https://cdn.songs.example/Songs/";
    /// <summary>
    /// Relative folders, appended to Application.persistentDataPath; the full file path is folder +
    /// song name + extension.
    /// </summary>
    public string songSavePath = "/Data/Songs/MP3/";
    public string dataSavePath = "/Data/Songs/Json/";
    public string songExtent = ".mp3";
    public string dataExtent = ".json";

    /// <summary>
    /// Measured in seconds, because Update adds Time.deltaTime to timer and fails the download once
    /// timer reaches this value.
    /// </summary>
    [Range (0, 10000)]
    public float timeOut;

    [Header ("UI")]
    public GameObject Notify;

    public GameObject Loading;

    [Header ("Audio Source")]
    public AudioSource audioSource;

    /// <summary>
    /// Starts at -1 for each download, so with timeOut 30 a download fails after about 31 seconds
    /// of downloading.
    /// </summary>
    private float timer = 0;
    private float timeRefresh = 0;
    private WebClient mp3Client;
    private WebClient jsonClient;

    // download
    public bool downloadingMp3 = false;
    public bool downloadingJson = false;
    private Transform tmpTransform;

    /// <summary>
    /// Both guards start false, so Update does nothing until a download sets them.
    /// </summary>
    private bool callDone;
    private bool callFailed;
    private int index;
    private int progress;
    void Start () {
        // Installs the process-wide certificate callback three seconds after start; until then the
        // default validation applies.
        Invoke ("InitCertificate", 3f);
    }

    // certification validate
    private void InitCertificate () {
        // Accepts a server certificate only when SSL reports no policy errors.
        ServicePointManager.ServerCertificateValidationCallback =
            delegate (System.Object sender,
                X509Certificate certificate,
                X509Chain chain,
                SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
    }

    // DownloadSongnData
    public void DownloadSongnData (string songname, Transform trans) {
        // Checks reachability only, not whether the server answers.
        bool onInternet = CheckInternet ();
        if (!onInternet) {
            ShowNotify ("Please Check Your Internet Connection ");
            return;
        }
        //如果 文件存在则直接读取
	    if (File.Exists (Application.persistentDataPath + songSavePath + songname + songExtent) &&
	        File.Exists (Application.persistentDataPath + dataSavePath + songname + dataExtent)) {
	        //主菜单开始播放歌曲
	        if (!GameSetting.Music)
	            return;
	        // Plays the cached mp3 only when music is enabled in GameSetting.
	        StartCoroutine (LoadClip (songname));
	    }
	    else if (!downloadingMp3 && !downloadingJson) {
            timer = -1;
            downloadingMp3 = true;
            downloadingJson = true;
            callDone = true;
            callFailed = true;

            // Remembered so the done, failed and downloading handlers can tint this button and
            // toggle its child at index 1.
            tmpTransform = trans;
            index = DataManager.Instance._UserData.songList.FindIndex (s => s.song == songname);

            // download music
            mp3Client = new WebClient ();
            // Directory.CreateDirectory does nothing when the folder already exists.
            if (!File.Exists (Application.persistentDataPath + songSavePath)) {
                Directory.CreateDirectory (Application.persistentDataPath + songSavePath);
            }
            mp3Client.DownloadFileAsync (
                new System.Uri (AWSSongURL + songname + songExtent),
                Application.persistentDataPath + songSavePath + songname + songExtent);
            mp3Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler (Mp3ProgressChanged);
            mp3Client.DownloadFileCompleted += new AsyncCompletedEventHandler (Mp3Completed);

            // download data
            jsonClient = new WebClient ();
            if (!File.Exists (Application.persistentDataPath + dataSavePath)) {
                Directory.CreateDirectory (Application.persistentDataPath + dataSavePath);
            }
            jsonClient.DownloadFileAsync (new System.Uri (AWSSongURL + songname + dataExtent),
                Application.persistentDataPath + dataSavePath + songname + dataExtent);
            jsonClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler (JsonProgressChanged);
            jsonClient.DownloadFileCompleted += new AsyncCompletedEventHandler (JsonCompleted);
        }
    }

    // 显示进度条范例
    public void DownloadSongnData (string songname, int songindex) {
        // Unlike the overload above, this version does not reuse cached files or wait for a
        // running download, and it takes the list index directly.
        bool onInternet = CheckInternet ();
        if (!onInternet) {
            ShowNotify ("Please Check Your Internet Connection ");
            return;
        }
        timer = -1;
        downloadingMp3 = true;
        downloadingJson = true;
        callDone = true;
        callFailed = true;
        index = songindex;

        // download music
        mp3Client = new WebClient ();
        if (!File.Exists (Application.persistentDataPath + songSavePath)) {
            Directory.CreateDirectory (Application.persistentDataPath + songSavePath);
        }
        mp3Client.DownloadFileAsync (new System.Uri (AWSSongURL + songname + songExtent),
            Application.persistentDataPath + songSavePath + songname + songExtent);
        mp3Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler (Mp3ProgressChanged);
        mp3Client.DownloadFileCompleted += new AsyncCompletedEventHandler (Mp3Completed);

        // download data
        jsonClient = new WebClient ();
        if (!File.Exists (Application.persistentDataPath + dataSavePath)) {
            Directory.CreateDirectory (Application.persistentDataPath + dataSavePath);
        }
        jsonClient.DownloadFileAsync (new System.Uri (AWSSongURL + songname + dataExtent),
            Application.persistentDataPath + dataSavePath + songname + dataExtent);
        jsonClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler (JsonProgressChanged);
        jsonClient.DownloadFileCompleted += new AsyncCompletedEventHandler (JsonCompleted);
    }

    /// <summary>
    /// Blocks the calling thread until the whole JSON is downloaded; network or parse errors
    /// propagate to the caller.
    /// </summary>
    public MetaCollection GetMetaCollection () {
        using WebClient web = new WebClient ();
        MetaCollection collections = JsonConvert.DeserializeObject<MetaCollection> (web.DownloadString (MetaCollectionURL));
        return collections;
    }

    public SongListSrvs GetSongListSrv () {
        using WebClient web = new WebClient ();
        SongListSrvs collections = JsonConvert.DeserializeObject<SongListSrvs> (web.DownloadString (SongListSrvURL));
        return collections;
    }

    /// <summary>
    /// Calls action when the string has arrived but does not pass the text to it; SetString is
    /// added to the local delegate, so a log line prints after the callback.
    /// </summary>
    public void GetStringAsync (string url, System.Action action) {
        WebClient web = new WebClient ();
        web.DownloadStringAsync (new System.Uri (url));
        web.DownloadStringCompleted += delegate (object sender, DownloadStringCompletedEventArgs e) {
            action += SetString;
            action ();
        };
    }

    private void SetString () {
        print ("download async completed ");
    }

    // download music
    public void Mp3ProgressChanged (object sender, DownloadProgressChangedEventArgs args) {
        // Only the mp3 percentage is stored, so the progress bar follows the mp3 alone.
        downloadingMp3 = true;
        progress = args.ProgressPercentage;
    }

    public void Mp3Completed (object sender, AsyncCompletedEventArgs args) {
        downloadingMp3 = false;
        // A cancel issued by DownloadFailedHandle also ends here as Cancelled, but by then
        // callFailed is false, so the failure is not handled again.
        if ((args.Error != null || args.Cancelled) && callFailed) DownloadFailedHandle ();
    }

    // download json
    public void JsonProgressChanged (object sender, DownloadProgressChangedEventArgs args) {
        downloadingJson = true;
    }

    public void JsonCompleted (object sender, AsyncCompletedEventArgs args) {
        downloadingJson = false;
        if ((args.Error != null || args.Cancelled) && callFailed) DownloadFailedHandle ();
    }

    void Update () {
        if (downloadingMp3 || downloadingJson) {
            timer += Time.deltaTime;
        }

        // Success needs both flags cleared while callDone is still set; DownloadDoneHandle clears
        // callDone so it runs once.
        if (timer < timeOut && callDone && !downloadingMp3 && !downloadingJson) {
            timer = 0;
            DownloadDoneHandle ();
        } else if (downloadingMp3 || downloadingJson) {
            // Losing reachability or hitting timeOut fails the download only once, guarded by
            // callFailed.
            if (!CheckInternet () || timer >= timeOut) {
                if (callFailed) {
                    PreGameDownloading.Instance.ShowError ("Please Check Your Network Connection");
                    DownloadFailedHandle ();
                }
            } else {
                // Holds the bar at 95 while the json is still downloading, so it never shows
                // complete before both files are done.
                if (progress >= 95 && downloadingJson)
                    PreGameDownloading.Instance.ShowProgress (95);
                else
                    PreGameDownloading.Instance.ShowProgress (progress);
                DownloadingHandle ();
            }
        }
    }

    private void DownloadDoneHandle () {
        callDone = false;

        UserData _UserData = DataManager.Instance._UserData;
        // In the menu, the song button gets its full tint back; on the downloading screen, the
        // game scene loads and one heart is spent.
        if (GameController.Instance._SceneUI == SceneUI.Menu) {
            if (tmpTransform != null) {
                tmpTransform.GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
                tmpTransform.GetChild (1).gameObject.SetActive (false);
            }
        } else if (GameController.Instance._SceneUI == SceneUI.Downloading) {
            GameController.Instance.ChangeScene ("Game");
            _UserData.heart--;
            // Saves the time, now plus TimeWaitHeart seconds, at which the heart timer ends.
            DataManager.Instance.SaveHeartCounter (System.DateTime.Now.AddSeconds (GameSetting.TimeWaitHeart).ToString ());
        }
        // Marks the song as downloaded and saves the user data in either scene.
        _UserData.songList[index].downloaded = true;
        DataManager.Instance.SaveData (_UserData, DataManager.Instance.UserDataFile);
    }

    private void DownloadingHandle () {
        if (tmpTransform != null) {
            // An alpha of 50 out of 255 dims the button while child 1 is shown during the
            // download.
            tmpTransform.GetComponent<Image> ().color = new Color32 (255, 255, 255, 50);
            tmpTransform.GetChild (1).gameObject.SetActive (true);
        }
    }

    private void DownloadFailedHandle () {
        callFailed = false;
        callDone = false;
        // Cancels both transfers; any partly written files are left in place.
        mp3Client.CancelAsync ();
        jsonClient.CancelAsync ();
        if (tmpTransform != null) {
            tmpTransform.GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
            tmpTransform.GetChild (1).gameObject.SetActive (false);
        }

        // Returns to the menu whichever scene started the download.
        GameController.Instance.ChangeScene ("Menu");
        ShowNotify ("Error, Try Again Later");
    }

    IEnumerator LoadClip (string songname) {
        string path = "file://" + Application.persistentDataPath + songSavePath + songname + songExtent;
        WWW www = new WWW (path);
        yield return www;
        if (!string.IsNullOrEmpty (www.error)) {
            print (www.error);
        } else {
            audioSource.clip = www.GetAudioClipCompressed ();
            audioSource.Play ();
        }
        // Stops earlier coroutines on this component, including a pending Replay, so only one
        // replay timer is waiting at a time.
        StopAllCoroutines ();
        StartCoroutine (Replay ());
    }

    public IEnumerator Replay () {
        // Restarts the clip once after 15 seconds, from 1 second in and at full volume, unless
        // music has been turned off meanwhile.
        yield return new WaitForSeconds (15f);
        audioSource.volume = 1;
        audioSource.time = 1f;
        if (GameSetting.Music)
            audioSource.Play ();
    }
    public void ShowNotify (string str) {
        Notify.SetActive (true);
        Notify.GetComponentInChildren<Text> ().text = str;
        // The notification clears itself after one second.
        Invoke ("HideNotify", 1f);
    }

    private void HideNotify () {
        Notify.GetComponentInChildren<Text> ().text = string.Empty;
        Notify.SetActive (false);
    }

    bool CheckInternet () {
        // Returns true for carrier data or local network and false when the device is not
        // reachable.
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
