/*
 * Labels a song entry with its name. When the unlock button is pressed, it sets the user's
 * passedunlook flag, saves user data to UserDataFile, plays a click and hides the shared Unlock
 * panel, with the save done before the panel is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongInstruction : MonoBehaviour
{
    [Header("Data")]
    public string song;

    [Header("UI")]
    public Image image;
    public Text songname;
    public Button unlock;

    void Start()
    {
        songname.text = song;

        unlock.onClick.AddListener(()=> { HandleUnlockClicked(); });
    }

    void HandleUnlockClicked()
    {
        UserData data = Singleton<DataManager>.Instance._UserData;
        data.passedunlook = true;
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        Singleton<AudioController>.Instance.PlayClickSound();
        Singleton<UIManager>.Instance.Unlock.SetActive(false);
    }
}
