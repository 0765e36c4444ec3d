/*
 * Plays clips loaded by name from Resources/Sounds through one AudioSource, whose volume comes
 * from the saved sfxVolume preference, default 0.5.
 */
using UnityEngine;

public class SfxHandler : MonoBehaviour
{
    public AudioSource sfxPlayer;

    void Start()
    {
        UpdateAudioVolume();
    }

    public void PlaySound(string soundName)
    {
        sfxPlayer.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + soundName));
    }

    public void UpdateAudioVolume()
    {
        this.sfxPlayer.volume = PlayerPrefs.GetFloat("sfxVolume", 0.5f);
    }
}
