using UnityEngine;

/// <summary>
/// Loops the background music clip on its own AudioSource, starting at GameSettings.musicVolume;
/// one instance survives scene loads, like SoundEffectManager.
/// </summary>
public class BackgroundMusicManager : MonoBehaviour
{
    private static BackgroundMusicManager instance;

    private AudioSource musicSource;
    private bool isPaused = false;

    public static BackgroundMusicManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // The first instance to wake is kept across scene loads; any later copy destroys its own
        // GameObject so only one survives.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SetupMusicSource();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void SetupMusicSource()
    {
        AudioClip musicClip = Resources.Load<AudioClip>("BackgroundMusic");
        if (musicClip == null)
        {
            musicClip = Resources.Load<AudioClip>("my assets/BackgroundMusic");
        }
        if (musicClip == null)
        {
            Debug.LogWarning("BackgroundMusicManager: BackgroundMusic clip not found in Resources");
        }

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.playOnAwake = false;
        musicSource.loop = true;
        musicSource.clip = musicClip;
        // Volume is read once here; later changes arrive through SetVolume.
        musicSource.volume = Mathf.Clamp01(GameSettings.musicVolume);
    }

    public void PlayMusic()
    {
        if (musicSource == null || musicSource.clip == null)
            return;

        // A paused source resumes where it stopped; one already playing is left alone.
        if (isPaused)
        {
            musicSource.UnPause();
            isPaused = false;
        }
        else if (!musicSource.isPlaying)
        {
            musicSource.Play();
        }
        Debug.Log($"BackgroundMusicManager: Playing music at volume {musicSource.volume}");
    }

    public void PauseMusic()
    {
        if (musicSource == null || !musicSource.isPlaying)
            return;

        musicSource.Pause();
        isPaused = true;
        Debug.Log("BackgroundMusicManager: Music paused");
    }

    public void SetVolume(float volume)
    {
        // Clamped to 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
        if (musicSource != null)
        {
            musicSource.volume = Mathf.Clamp01(volume);
        }
    }
}
