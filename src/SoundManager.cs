/*
 * Plays one of four clips by index; the constants are indexes into sounds, and PlaySound plays
 * that clip as a one-shot at the given volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public const int STARTGAME = 0;
    public const int BUZZER = 1;
    public const int SPECIALSHOT = 2;
    public const int NETSWISH = 3;

    [Header("Audio")]
    public AudioSource audioSource;

    // Ordered like the sound constants.
    public AudioClip[] sounds;

    public void PlaySound(int sound, float volume)
    {
        audioSource.PlayOneShot(sounds[sound], volume);
    }
}
