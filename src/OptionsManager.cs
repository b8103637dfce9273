/*
 * Keeps four mixer volumes as 0-1 slider values in PlayerPrefs and applies them to GameMixer on a
 * log curve, reloading them in Start and flushing PlayerPrefs to disk on quit.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OptionsManager : SingletonBehavior<OptionsManager>
{
    [Tooltip("The range of a mixer volume parameter.")]
    public Range1D VolumeRange = new Range1D(-80f, 0f);

    public AudioMixer GameMixer;

    protected override void Start()
    {
        base.Start();

        LoadFromStorage();
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    public void SetVolumeParameter(string parameterName, float value)
    {
        // The raw value is stored before clamping, so PlayerPrefs keeps exactly what the caller
        // passed.
        PlayerPrefs.SetFloat(parameterName, value);
        
        value = Mathf.Clamp01(value);
        // Optimize for sounds, which are heard on a logarithmic scale.
        value = Mathf.Log10((value * 9.0f) + 1.0f); // 0-1, log scaled
        // Example: 0.5 becomes log10(0.5 * 9 + 1) = log10(5.5) ≈ 0.74; 0 maps to 0 and 1 to 1
        // before VolumeRange.Sample places it in the mixer range.
        value = VolumeRange.Sample(value);
        
        GameMixer.SetFloat(parameterName, value);
    }

    public float GetVolumeParameter(string parameterName)
    {
        float value;
        GameMixer.GetFloat(parameterName, out value);

        value = VolumeRange.Normalize(value); // 0-1
        // Inverts the curve in SetVolumeParameter: 0.74 gives (10^0.74 - 1) / 9 ≈ 0.5.
        value = (Mathf.Pow(10.0f, value) - 1.0f) / 9.0f; // Linear, with log compensation.
        value = Mathf.Clamp01(value); // This occasionally breaks, so let's clamp it just in case.
        
        return value;
    }

    private void LoadFromStorage()
    {
        SetVolumeParameter("MasterVolume", PlayerPrefs.GetFloat("MasterVolume", 1.0f));
        SetVolumeParameter("MusicVolume", PlayerPrefs.GetFloat("MusicVolume", 1.0f));
        SetVolumeParameter("EffectsVolume", PlayerPrefs.GetFloat("EffectsVolume", 1.0f));
        SetVolumeParameter("UIVolume", PlayerPrefs.GetFloat("UIVolume", 1.0f));
    }
}
