/*
 * Converts linear slider levels to decibels on the mixer's exposed VolumeMaster, VolumeBGM and
 * VolumeSE parameters. Saved levels are restored at Start, and every change is saved.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SetVolume : MonoBehaviour
{
    [SerializeField] private Slider SESlider;
    [SerializeField] private Slider BGMSlider;
    [SerializeField] private Slider MasterSlider;

    public AudioMixer mixer;
    void Start()
    {
        // 20·log10 turns a linear level into dB: 1 gives 0 dB, 0.5 about -6 dB and 0.1 gives -20
        // dB. A missing key defaults to 1, full volume.
        mixer.SetFloat("VolumeMaster", Mathf.Log10(PlayerPrefs.GetFloat("VolumeMaster", 1f))*20);
        mixer.SetFloat("VolumeBGM", Mathf.Log10(PlayerPrefs.GetFloat("VolumeBGM", 1f))*20);
        mixer.SetFloat("VolumeSE", Mathf.Log10(PlayerPrefs.GetFloat("VolumeSE", 1f))*20);

        // normalizedValue maps the saved 0–1 level onto each slider's own min–max range.
        MasterSlider.normalizedValue = PlayerPrefs.GetFloat("VolumeMaster", 1f);
        BGMSlider.normalizedValue = PlayerPrefs.GetFloat("VolumeBGM", 1f);
        SESlider.normalizedValue = PlayerPrefs.GetFloat("VolumeSE", 1f);
    }

    public void SetMasterVolume(float sliderValue)
    {
        PlayerPrefs.SetFloat("VolumeMaster", sliderValue);
        // Saved as the raw slider value, so Start can feed it back into the same conversion.
        mixer.SetFloat("VolumeMaster", Mathf.Log10(sliderValue) * 20);
    }

    public void SetBGMLevel(float sliderValue)
    {
        PlayerPrefs.SetFloat("VolumeBGM", sliderValue);
        mixer.SetFloat("VolumeBGM", Mathf.Log10(sliderValue) * 20);
    }

    public void SetSELevel(float sliderValue)
    {
        PlayerPrefs.SetFloat("VolumeSE", sliderValue);
        mixer.SetFloat("VolumeSE", Mathf.Log10(sliderValue) * 20);
    }
}
