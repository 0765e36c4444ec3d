using UnityEngine;
using UnityEngine.UI;

public class SfxVolumeSlider : MonoBehaviour
{
    private Slider slider;
    private SfxHandler sfxHandler;

    void Start()
    {
        this.sfxHandler = GameObject.FindWithTag("SfxHandler").GetComponent<SfxHandler>();

        // Get Slider component and set its value based on saved preferences
        slider = GetComponent<Slider>();
        slider.value = PlayerPrefs.GetFloat("sfxVolume", 0.5f);

        // Add event listener to update audio volume whenever the slider value changes
        slider.onValueChanged.AddListener((float value) =>
        {
            PlayerPrefs.SetFloat("sfxVolume", slider.value); // Save the slider's value to player preferences
            this.sfxHandler.UpdateAudioVolume(); // Update SfxHandler's audio volume
            this.sfxHandler.PlaySound("click"); //Notification to player that sfx volume has been modified
        });
    }
}
