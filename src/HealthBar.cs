/*
 * Shows the player's health as a row of coloured blocks on a UI canvas. Start locates a
 * PlayerHealth from the assigned field, then by the Player tag, then by the name player. It then
 * calls SetupHealthBar, which finds or builds a background Image and fills it with maxHealthBlocks
 * child Images. Start subscribes UpdateHealthBar to the health-changed event and also calls it
 * once, so the bar shows the current values at once; OnDestroy removes that subscription.
 * UpdateHealthBar turns the health fraction into a count of visible blocks that all share one
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Reference to the PlayerHealth component")]
    public PlayerHealth playerHealth;

    [Tooltip("The background image for the health bar (like difficulty bar background)")]
    public Image healthBarBackground;

    [Tooltip("Health blocks (individual blocks like difficulty bar)")]
    public System.Collections.Generic.List<Image> healthBlocks = new System.Collections.Generic.List<Image>();

    [Header("Health Bar Settings")]
    [Tooltip("Number of blocks to display (like maxDifficultyLevel)")]
    public int maxHealthBlocks = 10;
    [Tooltip("Color when health is high (>66%)")]
    public Color healthyColor = Color.green;
    [Tooltip("Color when health is medium (33-66%)")]
    public Color mediumColor = Color.yellow;
    [Tooltip("Color when health is low (<=33%)")]
    public Color lowColor = Color.red;

    private void Start()
    {
        // Find player reference
        if (playerHealth == null)
        {
            // The tag lookup comes first and the name lookup is the fallback; if both fail,
            // playerHealth stays null and the error below is logged.
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
            {
                player = GameObject.Find("player");
            }
            
            if (player != null)
            {
                playerHealth = player.GetComponent<PlayerHealth>();
            }
        }

        // Setup health bar
        SetupHealthBar();

        // Subscribe to health changes
        if (playerHealth != null)
        {
            // Setup has already run, so the blocks exist before the first callback; the direct
            // call draws the current health without waiting for the event.
            playerHealth.OnHealthChanged.AddListener(UpdateHealthBar);
            UpdateHealthBar(playerHealth.currentHealth, playerHealth.maxHealth);
        }
        else
        {
            Debug.LogError("HealthBar: PlayerHealth not found!");
        }
    }

    private void SetupHealthBar()
    {
        // Find canvas
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            // Falls back to any canvas in the scene when this object is not under one; with none
            // at all, setup stops before any blocks are made, so UpdateHealthBar returns early on
            // every call.
            canvas = FindAnyObjectByType<Canvas>();
        }

        if (canvas == null)
        {
            Debug.LogError("HealthBar: No canvas found!");
            return;
        }

        // Setup health bar background
        GameObject bgObj = null;
        if (healthBarBackground == null)
        {
            // A scene object named HealthBarBackground is reused before a new one is created;
            // either way the colour, anchoring and size below are applied to it, overwriting its
            // previous layout.
            bgObj = GameObject.Find("HealthBarBackground");
            if (bgObj == null)
            {
                bgObj = new GameObject("HealthBarBackground");
                bgObj.transform.SetParent(canvas.transform, false);
            }
            healthBarBackground = bgObj.GetComponent<Image>();
            if (healthBarBackground == null)
            {
                healthBarBackground = bgObj.AddComponent<Image>();
            }
            healthBarBackground.color = new Color(0.2f, 0.2f, 0.2f, 0.5f);

            RectTransform bgRect = bgObj.GetComponent<RectTransform>();
            if (bgRect == null)
            {
                bgRect = bgObj.AddComponent<RectTransform>();
            }
            // Anchors and pivot at the parent's top-left corner, so the offset below puts the bar
            // 10 units right of and 220 units below that corner, 200 by 15 units.
            bgRect.anchorMin = new Vector2(0f, 1f);
            bgRect.anchorMax = new Vector2(0f, 1f);
            bgRect.pivot = new Vector2(0f, 1f);
            bgRect.anchoredPosition = new Vector2(10f, -220f); // Below difficulty bar
            bgRect.sizeDelta = new Vector2(200f, 15f);

            bgObj.SetActive(true);
        }
        else
        {
            // An assigned background keeps its own layout; the blocks below size themselves from
            // its actual rect width.
            bgObj = healthBarBackground.gameObject;
        }

        // Create health blocks if they don't exist
        if (healthBlocks == null || healthBlocks.Count == 0)
        {
            healthBlocks = new System.Collections.Generic.List<Image>();
            // Rebuilding first removes any leftover HealthBlock children under the background so
            // blocks are not stacked twice. In play mode Destroy is deferred to the end of the
            // frame, so those objects still exist while the new ones are added.
            System.Collections.Generic.List<GameObject> blocksToDestroy = new System.Collections.Generic.List<GameObject>();
            
            for (int i = 0; i < bgObj.transform.childCount; i++)
            {
                Transform child = bgObj.transform.GetChild(i);
                if (child.name.Contains("HealthBlock"))
                {
                    blocksToDestroy.Add(child.gameObject);
                }
            }
            
            foreach (GameObject block in blocksToDestroy)
            {
                if (Application.isPlaying)
                {
                    Destroy(block);
                }
                else
                {
                    DestroyImmediate(block);
                }
            }

            // Leaves 5 units of padding on each side: a 200-wide background gives 190 across, and
            // 10 blocks give 19 each.
            float totalWidth = bgObj.GetComponent<RectTransform>().rect.width - 10f;
            float blockWidth = totalWidth / maxHealthBlocks;
            float spacing = 1f;

            for (int i = 0; i < maxHealthBlocks; i++)
            {
                GameObject blockObj = new GameObject("HealthBlock_" + i);
                blockObj.transform.SetParent(bgObj.transform, false);
                
                Image blockImage = blockObj.AddComponent<Image>();
                blockImage.color = healthyColor;
                blockImage.enabled = true;
                
                // Adding an Image already gives the object a RectTransform, which is why no
                // AddComponent is needed here.
                RectTransform blockRect = blockObj.GetComponent<RectTransform>();
                // Anchored to the left edge and stretched to the background's full height; the -4
                // height delta insets each block 2 units top and bottom, and the 1-unit width
                // reduction leaves a gap between neighbours.
                blockRect.anchorMin = new Vector2(0f, 0f);
                blockRect.anchorMax = new Vector2(0f, 1f);
                blockRect.pivot = new Vector2(0f, 0.5f);
                // Block i starts at 5 + i * 19, so block 9 ends at 5 + 171 + 18 = 194, its gap and
                // the 5-unit padding filling the rest of the 200.
                blockRect.anchoredPosition = new Vector2(5f + (i * blockWidth), 0f);
                blockRect.sizeDelta = new Vector2(blockWidth - spacing, -4f);
                
                healthBlocks.Add(blockImage);
            }
        }
    }

    private void UpdateHealthBar(int currentHealth, int maxHealth)
    {
        if (healthBlocks == null || healthBlocks.Count == 0) return;

        // Calculate filled blocks based on health percentage
        float healthPercent = maxHealth > 0 ? (float)currentHealth / maxHealth : 0f;
        // Rounds up so any health above zero lights at least one block: 45 of 100 gives 0.45 * 10
        // = 4.5, so 5 blocks. A maxHealth of 0 gives a fraction of 0 and no blocks; health above
        // the maximum lights every block.
        int filledBlocks = Mathf.CeilToInt(healthPercent * maxHealthBlocks);

        Color barColor;
        // One colour for the whole bar, chosen by the fraction with inclusive upper bounds: 0.33
        // is low, 0.45 medium, 0.66 still medium, 0.67 healthy.
        if (healthPercent <= 0.33f)
        {
            barColor = lowColor;
        }
        else if (healthPercent <= 0.66f)
        {
            barColor = mediumColor;
        }
        else
        {
            barColor = healthyColor;
        }

        for (int i = 0; i < healthBlocks.Count; i++)
        {
            // Null entries are skipped. Hidden blocks keep their last colour, which is overwritten
            // once they are shown again.
            if (healthBlocks[i] != null)
            {
                // Show filled blocks up to filledBlocks count
                healthBlocks[i].enabled = i < filledBlocks;
                
                if (healthBlocks[i].enabled)
                {
                    healthBlocks[i].color = barColor;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (playerHealth != null)
        {
            // Removes the same method added in Start, so the event no longer calls into a
            // destroyed bar.
            playerHealth.OnHealthChanged.RemoveListener(UpdateHealthBar);
        }
    }
}
