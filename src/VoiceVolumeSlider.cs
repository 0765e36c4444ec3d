/*
 * Saves each slider change as the voice volume, applies it to the tagged VoiceHandler and previews
 * it with officer 1's idle line.
 */
using UnityEngine;
using UnityEngine.UI;

public class VoiceVolumeSlider : MonoBehaviour
{
    private Slider slider;
    private VoiceHandler voiceHandler;

    void Start()
    {
        this.voiceHandler = GameObject.FindWithTag("VoiceHandler").GetComponent<VoiceHandler>();
        slider = this.GetComponent<Slider>();
        slider.value = PlayerPrefs.GetFloat("voiceVolume", 0.5f);
        slider.onValueChanged.AddListener((value) => 
        {
            // Must come before UpdateAudioVolume, which reads the value back from PlayerPrefs.
            PlayerPrefs.SetFloat("voiceVolume", slider.value);
            this.voiceHandler.UpdateAudioVolume();
            this.voiceHandler.PlayUnitIdle(1);
        });
    }
}
