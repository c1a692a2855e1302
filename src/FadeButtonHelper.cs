/*
 * Lets UI buttons leave the current scene through a fade. Start caches the ScreenFader, taking its
 * static instance first and searching the scene only if that is null. Each public method forwards
 * to that fader, or logs an error if none was found, including when it is called before Start has
 * run.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeButtonHelper : MonoBehaviour
{
    private ScreenFader screenFader;
    
    void Start()
    {
        screenFader = ScreenFader.GetInstance();
        if (screenFader == null)
        {
            screenFader = FindAnyObjectByType<ScreenFader>();
        }
    }
    
    public void FadeToScene(string sceneName)
    {
        if (screenFader != null)
        {
            screenFader.FadeOutToScene(sceneName);
        }
        else
        {
            Debug.LogError("FadeButtonHelper: ScreenFader not found! Make sure ScreenFader exists in MainMenu scene.");
        }
    }
    
    public void FadeToSceneIndex(int sceneIndex)
    {
        if (screenFader != null)
        {
            screenFader.FadeOutToSceneIndex(sceneIndex);
        }
        else
        {
            Debug.LogError("FadeButtonHelper: ScreenFader not found! Make sure ScreenFader exists in MainMenu scene.");
        }
    }
    
    // Quick method to return to main menu
    public void FadeToMainMenu()
    {
        // Goes through FadeToSceneIndex, so the same missing-fader check and error apply here.
        FadeToSceneIndex(0);
    }
}
