/*
 * Keeps one instance alive across scene loads and reads or writes the sound effect volume stored
 * in GameSettings.
 */
using UnityEngine;

public class SoundEffectManager : MonoBehaviour
{
    private static SoundEffectManager instance;

    public static SoundEffectManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public static float GetVolume()
    {
        return GameSettings.soundEffectVolume;
    }

    public void SetVolume(float volume)
    {
        // Clamp01 stores -0.5 as 0 and 1.7 as 1, so the stored volume stays within 0..1.
        GameSettings.soundEffectVolume = Mathf.Clamp01(volume);
    }
}
