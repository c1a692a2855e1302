using UnityEngine;

/// <summary>
/// Turns off raycasts on the fade image and loads the game scene when the fade finishes.
/// </summary>
public class FadeAnimationHandler : MonoBehaviour
{
    [Tooltip("Scene index to load (1 = Game scene)")]
    public int gameSceneIndex = 1;
    
    [Tooltip("Image component that fades (should not block raycasts)")]
    public UnityEngine.UI.Image fadeImage;

    void Start()
    {
        // Make sure image doesn't block raycasts
        if (fadeImage == null)
        {
            fadeImage = GetComponent<UnityEngine.UI.Image>();
        }
        
        if (fadeImage != null)
        {
            // Without this, the full-screen fade image would block clicks.
            fadeImage.raycastTarget = false; // Allow clicks to pass through to start panel
        }
    }

    public void OnFadeComplete()
    {
        // Loads by build index, so this depends on the build scene order.
        UnityEngine.SceneManagement.SceneManager.LoadScene(gameSceneIndex);
    }
    
    public void OnFadeStart()
    {
        // Ensure image doesn't block clicks during fade
        if (fadeImage != null)
        {
            fadeImage.raycastTarget = false;
        }
    }
}
