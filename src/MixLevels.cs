/*
 * Links three UI sliders to exposed AudioMixer parameters and keeps their values in PlayerPrefs.
 * Start loads the saved values into both the sliders and the mixer. The Set methods change the
 * mixer live, and SaveOptions stores the sliders' current values.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MixLevels : MonoBehaviour
{
    public AudioMixer masterMixer;

    /// <summary>
    /// The sliders are wired by the scene, like masterMixer; Start throws if one is missing.
    /// </summary>
    public Slider sliderMaster;
    public Slider sliderSFX;
    public Slider sliderMusic;

    private void Start()
    {
        // The assignment inside the call sets the slider and passes the same value to the mixer. A
        // key that was never saved reads as 0.
        masterMixer.SetFloat("masterVol", sliderMaster.value = PlayerPrefs.GetFloat("pp_masterVol"));

        masterMixer.SetFloat("sfxVol", sliderSFX.value = PlayerPrefs.GetFloat("pp_sfxVol"));

        masterMixer.SetFloat("musicVol", sliderMusic.value = PlayerPrefs.GetFloat("pp_musicVol"));
    }

    public void SetMasterLvl(float masterlvl)
    {
        masterMixer.SetFloat("masterVol", masterlvl);
    }

    public void SetSfxLvl(float sfxlvl)
    {
        masterMixer.SetFloat("sfxVol", sfxlvl);
    }

    public void SetMusicLvl(float musiclvl)
    {
        masterMixer.SetFloat("musicVol", musiclvl);
    }

    /// <summary>
    /// Slider changes made without calling this are replaced by the saved values at the next Start.
    /// </summary>
    public void SaveOptions()
    {
        PlayerPrefs.SetFloat("pp_masterVol", sliderMaster.value);
        PlayerPrefs.SetFloat("pp_sfxVol", sliderSFX.value);
        PlayerPrefs.SetFloat("pp_musicVol", sliderMusic.value);
        Debug.Log("PlayerPrefs are saved");
    }
}
