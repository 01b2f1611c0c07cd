using UnityEngine;

/// <summary>
/// The game's sound effects. Each Play...Sound method plays its SoundDefine while sound is on.
/// </summary>
public class AudioController : Singleton<AudioController>
{
    [Header("0-Note 1-Click 2-Ready 3-Go 4-Win 5-End")]
    public SoundDefine[] sounds;

    void Play(int index)
    {
        if (GameSetting.Sound)
        {
            sounds[index].PlaySound();
        }
    }

    public void PlayNoteSound() => Play(0);
    public void PlayClickSound() => Play(1);
    public void PlayReadySound() => Play(2);
    public void PlayGoSound() => Play(3);
    public void PlayWinSound() => Play(4);
    public void PlayEndSound() => Play(5);
}
