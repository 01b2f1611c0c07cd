/*
 * Shows the tutorial panel by scaling it to 1 and playing its audio, and hides it by scaling it to
 * 0. The Skip button logs an analytics event to two services, plays a click and stores the song
 * name. After 0.35 s it switches to the Game scene, spends one heart, saves user data and stores a
 * heart time TimeWaitHeart seconds ahead. Disabling within those 0.35 s stops the coroutine, so no
 * scene change or heart cost follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{

    private static TutorialController instance;
    public GameObject Tutorial;
    public AudioSource source;
    public Button Skip;


    public static TutorialController Instance
    {
        get
        {
            // Cached after the first scene search, and if none is found, the next access searches
            // again.
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialController>();
            }

            return instance;
        }
    }

    public void SceneEnable()
    {
        // Cleared first, so each enable leaves one listener.
        Skip.onClick.RemoveAllListeners();
        Skip.onClick.AddListener(() => { HandleSkipClicked("Accomplishments"); });
        Tutorial.transform.localScale = new Vector3(1, 1, 1);
        source.Play();
    }

    public void HandleSkipClicked(string songname)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Play Accomplishments");
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Play Accomplishments");
        Singleton<AudioController>.Instance.PlayClickSound();
        GameSetting.SongName = songname;
        StartCoroutine(PlayTutorial());
    }

    IEnumerator PlayTutorial()
    {
        yield return new WaitForSeconds(0.35f);
        Singleton<GameController>.Instance.ChangeScene("Game");
        var data = Singleton<DataManager>.Instance._UserData;
        data.heart--;
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        Singleton<DataManager>.Instance.SaveHeartCounter(System.DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
    }
    public void SceneDisable()
    {
        Tutorial.transform.localScale = new Vector3(0, 0, 0);
        StopAllCoroutines();
    }

}
