using UnityEngine;

/// <summary>
/// The game's sound effects. Each PlaySound plays its SoundDefine while sound is on.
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

    public void PlaySound() => Play(0);
    public void PlaySound1() => Play(1);
    public void PlaySound2() => Play(2);
    public void PlaySound3() => Play(3);
    public void PlaySound4() => Play(4);
    public void PlaySound5() => Play(5);
}
