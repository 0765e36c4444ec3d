/*
 * Plays random voice lines per officer and event category, falling back to a default officer's
 * clips for ids that were not loaded. Start applies the saved volume, then loads the clips for
 * each listed officer into a nested dictionary. Each Play method stops the shared source, looks up
 * its category and plays one clip.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VoiceHandler : MonoBehaviour
{
    /// <summary>
    /// Stands in for any id without loaded voices; it is in the voiced list, so its entry exists
    /// after Start.
    /// </summary>
    private const int DefaultOfficerId = 56;

    /// <summary>
    /// Only these ids are loaded, so a call with id 2 plays officer 56's lines.
    /// </summary>
    private static readonly int[] voicedOfficerIds = { 0, 1, 3, 4, 6, 9, 27, 31, 44, 53, 56 };

    /// <summary>
    /// Each name is both a Resources subfolder and the key the Play methods look up, so the two
    /// must match.
    /// </summary>
    private static readonly string[] voiceCategories = { "idle", "set_target", "has_target", "disband_friendly", "disband_hostile", "enter_battle" };

    public Dictionary<int, Dictionary<string, AudioClip[]>> audioClips = new Dictionary<int, Dictionary<string, AudioClip[]>>();
    public AudioSource voicePlayer;
    
    void Start()
    {
        UpdateAudioVolume();

        foreach (int officerId in voicedOfficerIds)
        {
            LoadOfficerVoices(officerId);
        }
    }

    private void LoadOfficerVoices(int officerId)
    {
        Dictionary<string, AudioClip[]> officerClips = new Dictionary<string, AudioClip[]>();
        // Registered before the loop fills it, so every category key exists once loading finishes.
        audioClips[officerId] = officerClips;

        string basePath = "Voices/" + officerId.ToString() + "/";
        foreach (string category in voiceCategories)
        {
            // Loads every AudioClip under a folder such as Voices/3/idle/; the key is set even
            // when the array is empty.
            officerClips[category] = Resources.LoadAll<AudioClip>(basePath + category + "/");
        }
    }

    public void PlayUnitIdle(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["idle"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["idle"];
        }

        // The integer overload of Random.Range excludes its upper bound, so with 3 clips the index
        // is 0, 1 or 2.
        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayUnitTargetSet(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["set_target"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["set_target"];
        }

        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayUnitHasTarget(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["has_target"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["has_target"];
        }

        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayUnitDisbandFriendly(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["disband_friendly"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["disband_friendly"];
        }

        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayUnitDisbandHostile(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["disband_hostile"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["disband_hostile"];
        }

        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void PlayUnitEnterBattle(int officerId)
    {
        voicePlayer.Stop();

        AudioClip[] clips;
        if (audioClips.ContainsKey(officerId))
        {
            clips = audioClips[officerId]["enter_battle"];
        }
        else
        {
            clips = audioClips[DefaultOfficerId]["enter_battle"];
        }

        voicePlayer.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    public void UpdateAudioVolume()
    {
        // Uses 0.5 when nothing has been saved; the key must match the one the volume slider
        // writes.
        this.voicePlayer.volume = PlayerPrefs.GetFloat("voiceVolume", 0.5f);
    }
}
