/*
 * Plays the assigned clip once on the source, on top of any sound already playing.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundDefine : MonoBehaviour
{
    public AudioClip clip;
    public AudioSource source;

    public void PlaySound()
    {
        source.PlayOneShot(clip);
    }
}
