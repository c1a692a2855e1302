/*
 * Darkens the screen with a black image on a top-level screen-space overlay canvas whose alpha is
 * 1 minus GameSettings.brightness, so brightness 0.8 gives alpha 0.2 and brightness 1 leaves it
 * clear. ApplyBrightness finds or builds the overlay once, and Update then re-tints it every
 * frame, so setting changes show without another call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BrightnessManager : MonoBehaviour
{
    private GameObject brightnessOverlay;
    private Image overlayImage;

    void Start()
    {
        ApplyBrightness();
    }

    void Update()
    {
        // Update overlay brightness if settings change
        if (brightnessOverlay != null && overlayImage != null)
        {
            float overlayAlpha = 1f - GameSettings.brightness;
            overlayImage.color = new Color(0, 0, 0, overlayAlpha);
        }
    }

    public void ApplyBrightness()
    {
        // An object already named BrightnessOverlay is reused; if it has no Image, overlayImage
        // stays null and neither method tints anything.
        if (brightnessOverlay == null)
        {
            // Create or find brightness overlay
            brightnessOverlay = GameObject.Find("BrightnessOverlay");
            
            if (brightnessOverlay == null)
            {
                brightnessOverlay = new GameObject("BrightnessOverlay");
                Canvas canvas = brightnessOverlay.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 1000; // Render on top of everything
                
                Image image = brightnessOverlay.AddComponent<Image>();
                image.color = new Color(0, 0, 0, 0);
            }
            
            overlayImage = brightnessOverlay.GetComponent<Image>();
        }

        if (overlayImage != null)
        {
            float overlayAlpha = 1f - GameSettings.brightness;
            overlayImage.color = new Color(0, 0, 0, overlayAlpha);
        }
    }
}
