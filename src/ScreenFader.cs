using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// One fader survives scene loads; a copy placed in a later scene destroys itself in Awake, so only
/// the first one ever fades.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public CanvasGroup fadeGroup;
    public float fadeDuration = 0.5f;

    private static ScreenFader instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // The return keeps a duplicate from running the rest of Awake on an object that is
            // being destroyed.
            Destroy(gameObject);
            return;
        }
    }

    void Start()
    {
        if (fadeGroup == null)
        {
            Debug.LogError("ScreenFader: fadeGroup is not assigned!");
            return;
        }
        
        // เริ่มต้นให้มองเห็นทุกอย่าง
        fadeGroup.alpha = 0f;
        // Alpha 0 with raycasts off leaves the overlay invisible and lets clicks through to the UI
        // beneath.
        fadeGroup.blocksRaycasts = false;
        
        // ตรวจสอบ Time.timeScale
        Time.timeScale = 1f;
    }
    
    // Reset ScreenFader เมื่อไปหน้าอื่น
    void OnEnable()
    {
        if (fadeGroup != null)
        {
            fadeGroup.alpha = 0f;
            fadeGroup.blocksRaycasts = false;
        }
        // Resets a paused game, since a scene may be left while timeScale is 0.
        Time.timeScale = 1f;
    }

    public static ScreenFader GetInstance()
    {
        return instance;
    }

    public void FadeIn()
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(Fade(1f, 0f));
        }
    }

    public void FadeOut()
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(Fade(0f, 1f));
        }
    }

    public void QuickFadeInOut()
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(QuickFadeSequence());
        }
    }

    public void FadeOutToScene(string sceneName)
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOutAndLoad(sceneName));
        }
    }

    public void FadeOutToSceneIndex(int sceneIndex)
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOutAndLoadByIndex(sceneIndex));
        }
    }

    /// <summary>
    /// Fade uses Time.deltaTime, so it stalls if timeScale is 0; callers reset timeScale around
    /// transitions.
    /// </summary>
    IEnumerator Fade(float from, float to)
    {
        float timer = 0f;
        fadeGroup.alpha = from;
        
        // เปิด blocksRaycasts เมื่อ fade ดำ
        if (to > 0.5f)
        {
            // Blocks clicks for the whole fade toward black so a button cannot start a second
            // transition mid-fade.
            fadeGroup.blocksRaycasts = true;
        }

        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // Clamp stops the last frame overshooting; with 0.5s and a 0.6s total timer, t stays
            // 1.
            float t = Mathf.Clamp01(timer / fadeDuration);
            fadeGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
        }

        fadeGroup.alpha = to;
        
        // ปิด blocksRaycasts ถ้า fade เป็นใส
        fadeGroup.blocksRaycasts = (to > 0.5f);
    }

    IEnumerator QuickFadeSequence()
    {
        // fade to black
        yield return StartCoroutine(Fade(0f, 1f));
        
        // wait a moment
        yield return new WaitForSeconds(0.1f);
        
        // fade back to clear
        yield return StartCoroutine(Fade(1f, 0f));
    }

    IEnumerator FadeOutAndLoad(string sceneName)
    {
        float currentAlpha = fadeGroup.alpha;
        // Starts from the current alpha so a fade interrupted halfway does not flash back to
        // clear.
        yield return StartCoroutine(Fade(currentAlpha, 1f));
        SceneManager.LoadScene(sceneName);
        // Wait a frame for the scene to load, then clear the overlay and time scale as OnEnable does.
        yield return null;
        OnEnable();
    }

    IEnumerator FadeOutAndLoadByIndex(int sceneIndex)
    {
        float currentAlpha = fadeGroup.alpha;
        yield return StartCoroutine(Fade(currentAlpha, 1f));
        // LoadScene completes on the next frame, and this object persists, so the coroutine
        // resumes in the new scene.
        SceneManager.LoadScene(sceneIndex);
        
        // Wait a frame for scene to load
        yield return null;
        
        // Reset ScreenFader on new scene
        if (fadeGroup != null)
        {
            fadeGroup.alpha = 0f;
            fadeGroup.blocksRaycasts = false;
        }
        
        // Reset Time.timeScale
        Time.timeScale = 1f;
    }

    // Method to fade out, load scene, apply settings, then fade back in (SMOOTH)
    public void FadeOutApplySettingsAndLoad(int sceneIndex)
    {
        if (fadeGroup != null)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOutApplySettingsAndLoadCoroutine(sceneIndex));
        }
    }

    IEnumerator FadeOutApplySettingsAndLoadCoroutine(int sceneIndex)
    {
        // Verify scene index
        Debug.Log($"ScreenFader: Starting fade sequence to scene {sceneIndex}");
        // An out-of-range index would throw on load; stopping here leaves the screen clear instead
        // of stuck black.
        if (sceneIndex < 0 || sceneIndex >= SceneManager.sceneCountInBuildSettings)
        {
            Debug.LogError($"ScreenFader: Invalid scene index {sceneIndex}! Scene count: {SceneManager.sceneCountInBuildSettings}");
            yield break;
        }

        // STEP 1: Fade to black smoothly
        float currentAlpha = fadeGroup.alpha;
        Debug.Log("ScreenFader: Step 1 - Fading to black...");
        yield return StartCoroutine(Fade(currentAlpha, 1f));
        Debug.Log("ScreenFader: Step 1 complete - screen is black");

        // STEP 2: Load scene while screen is black
        Debug.Log($"ScreenFader: Step 2 - Loading scene {sceneIndex}...");
        try
        {
            SceneManager.LoadScene(sceneIndex);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"ScreenFader: Error loading scene: {e.Message}");
            // Stops with the screen still black and raycasts blocked.
            yield break;
        }
        
        // STEP 3: Wait for scene to fully load
        Debug.Log("ScreenFader: Step 3 - Waiting for scene to load...");
        yield return null; // Wait 1 frame
        // Extra delay lets Start methods in the new scene run before settings are applied over
        // them.
        yield return new WaitForSeconds(0.2f); // Wait a bit more

        // STEP 4: Apply game settings while screen is black
        Debug.Log("ScreenFader: Step 4 - Applying game settings while screen is black...");
        try
        {
            GameSettingsApplier.ApplyAllSettings();
            Debug.Log("ScreenFader: Settings applied successfully");
        }
        catch (System.Exception e)
        {
            // A settings failure is only logged so the screen still fades back in.
            Debug.LogError($"ScreenFader: Error applying settings: {e.Message}");
        }
        
        // Wait a bit more for physics to stabilize
        yield return new WaitForSeconds(0.1f);

        // STEP 5: Make sure time scale is set
        Time.timeScale = 1f;
        Debug.Log("ScreenFader: Step 5 - Time scale set to 1");

        // STEP 6: Fade in from black
        Debug.Log("ScreenFader: Step 6 - Fading out from black...");
        yield return StartCoroutine(Fade(1f, 0f));
        
        // Reset blocksRaycasts
        if (fadeGroup != null)
        {
            fadeGroup.blocksRaycasts = false;
        }
        
        Debug.Log("ScreenFader: Fade complete - game ready!");
    }
}
