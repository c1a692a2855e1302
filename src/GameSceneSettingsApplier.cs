using UnityEngine;

/// <summary>
/// Simple script to ensure settings are applied when game scene loads
/// Attach this to a GameObject in your GameScene
/// </summary>
public class GameSceneSettingsApplier : MonoBehaviour
{
    /// <summary>
    /// Runs in the game scene after the menu may have changed GameSettings, so the values are
    /// pushed onto the scene objects here rather than read once at load.
    /// </summary>
    void Start()
    {
        Debug.Log("GameSceneSettingsApplier: Game scene loaded - applying settings as backup");

        // Ensure managers exist
        if (BackgroundMusicManager.GetInstance() == null)
        {
            // The music and sound managers are created only when GetInstance returns null, so a
            // scene that already holds one keeps it and no second instance is added.
            GameObject musicManagerObj = new GameObject("BackgroundMusicManager");
            musicManagerObj.AddComponent<BackgroundMusicManager>();
            Debug.Log("GameSceneSettingsApplier: Created BackgroundMusicManager");
        }

        if (SoundEffectManager.GetInstance() == null)
        {
            GameObject soundEffectManagerObj = new GameObject("SoundEffectManager");
            soundEffectManagerObj.AddComponent<SoundEffectManager>();
            Debug.Log("GameSceneSettingsApplier: Created SoundEffectManager");
        }

        // Apply all settings after a small delay to ensure everything is initialized
        StartCoroutine(ApplySettingsDelayed());
    }

    /// <summary>
    /// One frame plus 0.1 seconds lets other objects' Start run before settings are applied, since
    /// ApplyAllSettings finds its targets by type and skips any not yet present.
    /// </summary>
    System.Collections.IEnumerator ApplySettingsDelayed()
    {
        // Wait one frame for all components to initialize
        yield return null;
        
        // Small delay to ensure Start() methods have run
        yield return new WaitForSeconds(0.1f);
        
        // Apply all settings
        GameSettingsApplier.ApplyAllSettings();

        // Start music
        BackgroundMusicManager musicMgr = BackgroundMusicManager.GetInstance();
        // PlayMusic runs only after ApplyAllSettings, so the volume is already set when playback
        // begins.
        if (musicMgr != null)
        {
            musicMgr.PlayMusic();
        }

        Debug.Log("GameSceneSettingsApplier: Settings applied - game ready!");
    }
}
