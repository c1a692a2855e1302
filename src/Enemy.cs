/*
 * Drives a basic enemy that heads straight for the player each frame through its Rigidbody2D and
 * damages the player on sustained contact at most once per damageCooldown. It flashes red when
 * hit. On death it hands out experience, reports the kill and spawns sound and visual effects
 * before destroying itself. Start resets health and finds the player, a sprite and a death effect,
 * and BossAI or BossEnemy components on the same object change how hits and death are handled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Rigidbody2D))]
public class Enemy : MonoBehaviour
{
    [Header("Enemy Stats")]
    [Tooltip("Maximum health points")]
    public int maxHealth = 50;

    [Tooltip("Current health points")]
    public int currentHealth = 0;

    [Tooltip("Damage dealt to player on contact")]
    public int damage = 10;

    [Tooltip("Movement speed towards player")]
    public float moveSpeed = 2f;

    [Tooltip("How often the enemy can damage the player (in seconds)")]
    public float damageCooldown = 1f;

    [Tooltip("Experience points awarded when this enemy is defeated")]
    public int experiencePoints = 10;

    [Header("Visual")]
    [Tooltip("Sprite renderer for the enemy (will be set to green circle)")]
    public SpriteRenderer spriteRenderer;

    [Header("Death Effect")]
    [Tooltip("Death effect prefab (vfx_die asset)")]
    public GameObject deathEffectPrefab;

    private Transform playerTarget;
    private Rigidbody2D rb;
    private float lastDamageTime = 0f;
    private bool isDead = false;
    private Color originalColor;
    private float flashTimer = 0f;
    private const float flashDuration = 0.2f;
    /// <summary>
    /// The green circle made for this enemy alone when it has no sprite; released with it.
    /// </summary>
    private Sprite circleSprite;
    
    void Awake()
    {
        // Cached in Awake for Die and MoveTowardsPlayer; RequireComponent guarantees the
        // Rigidbody2D exists.
        rb = GetComponent<Rigidbody2D>();
    }

    void OnDestroy()
    {
        // Sprite.Create does not own its texture, so the texture is destroyed separately from the
        // sprite.
        if (circleSprite != null)
        {
            Destroy(circleSprite.texture);
            Destroy(circleSprite);
        }
    }

    void Start()
    {
        // Any value set before Start, such as a boss's 1000, is overwritten by maxHealth here.
        currentHealth = maxHealth;
        if (rb != null)
        {
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.gravityScale = 0f;
        }

        FindPlayer();
        // SetupVisual runs before originalColor is read, so the flash returns to the green or
        // white it assigns.
        SetupVisual();
        
        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color;
        }

        LoadDeathEffectIfNeeded();
    }

    /// <summary>
    /// Tries a Resources asset named vfx_die, then any GameObject in Resources whose lower-cased
    /// name contains vfx_die or die, taking the first match in load order; a prefab assigned in the
    /// Inspector skips the search.
    /// </summary>
    void LoadDeathEffectIfNeeded()
    {
        if (deathEffectPrefab != null)
            return;

        deathEffectPrefab = Resources.Load<GameObject>("vfx_die");
        
        if (deathEffectPrefab == null)
        {
            GameObject[] allObjects = Resources.LoadAll<GameObject>("");
            foreach (var obj in allObjects)
            {
                if (obj.name.ToLower().Contains("vfx_die") || obj.name.ToLower().Contains("die"))
                {
                    deathEffectPrefab = obj;
                    break;
                }
            }
        }
        
        if (deathEffectPrefab == null)
        {
            var allResources = Resources.LoadAll("", typeof(GameObject));
            foreach (var resource in allResources)
            {
                if (resource.name.ToLower().Contains("vfx_die") || resource.name.ToLower().Contains("die"))
                {
                    deathEffectPrefab = resource as GameObject;
                    break;
                }
            }
        }
    }

    void Update()
    {
        // Without a player, both movement and the hit flash pause, since the whole update returns
        // here.
        if (isDead || playerTarget == null)
            return;

        MoveTowardsPlayer();
        
        if (flashTimer > 0f && spriteRenderer != null)
        {
            flashTimer -= Time.deltaTime;
            // The sine maps into 0 to 1. Over the 0.2-second flash its argument falls from 6 to 0,
            // just under one full cycle, so the tint rises and falls roughly once; at the start,
            // sin(6) ≈ -0.28 gives a red blend of about 0.36.
            float flashAmount = (Mathf.Sin(flashTimer * 30f) * 0.5f + 0.5f);
            spriteRenderer.color = Color.Lerp(originalColor, Color.red, flashAmount);
        }
        else
        {
            // Resetting the colour only when it differs avoids writing it every frame once the
            // flash has ended.
            if (spriteRenderer != null && spriteRenderer.color != originalColor)
            {
                spriteRenderer.color = originalColor;
            }
        }
    }

    void FindPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            player = GameObject.Find("player");
        }
        if (player != null)
        {
            playerTarget = player.transform;
        }
    }

    void MoveTowardsPlayer()
    {
        if (playerTarget == null)
            return;

        Vector2 direction = (playerTarget.position - transform.position).normalized;
        
        // Velocity is overwritten each frame, so any velocity from collisions is replaced on the
        // next Update.
        rb.linearVelocity = direction * moveSpeed;
        
        if (spriteRenderer != null)
        {
            // Horizontal components within ±0.1 leave flipX as it was, so near-vertical movement
            // does not make the sprite flicker.
            if (direction.x < -0.1f)
            {
                spriteRenderer.flipX = false;
            }
            else if (direction.x > 0.1f)
            {
                spriteRenderer.flipX = true;
            }
        }
    }

    void SetupVisual()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            }
        }

        if (spriteRenderer.sprite == null)
        {
            CreateGreenCircleSprite();
        }
        else
        {
            // A supplied sprite is drawn untinted; only the generated circle is coloured green.
            spriteRenderer.color = Color.white;
        }
    }

    /// <summary>
    /// Same 64-pixel disc as the boss sprite, in green; the sprite is kept in circleSprite so
    /// OnDestroy can free it.
    /// </summary>
    void CreateGreenCircleSprite()
    {
        int size = 64;
        Texture2D texture = new Texture2D(size, size);
        Color[] pixels = new Color[size * size];
        Vector2 center = new Vector2(size / 2f, size / 2f);
        float radius = size / 2f - 2;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                Vector2 pos = new Vector2(x, y);
                if (Vector2.Distance(pos, center) <= radius)
                {
                    pixels[y * size + x] = Color.green;
                }
                else
                {
                    pixels[y * size + x] = Color.clear;
                }
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();

        circleSprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        spriteRenderer.sprite = circleSprite;
        spriteRenderer.color = Color.green;
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (isDead)
            return;

        PlayerHealth player = collision.gameObject.GetComponent<PlayerHealth>();
        if (player != null && !player.IsDead())
        {
            // Comparing against Time.time lets a continuous collision deal damage once per
            // damageCooldown seconds instead of every physics step.
            if (Time.time - lastDamageTime >= damageCooldown)
            {
                player.TakeDamage(damage);
                lastDamageTime = Time.time;
            }
        }
    }

    public void TakeDamage(int damageAmount)
    {
        if (isDead)
            return;

        currentHealth -= damageAmount;
        
        // A BossAI on the same object hears about every hit, including the one that kills.
        BossAI bossAI = GetComponent<BossAI>();
        if (bossAI != null)
        {
            bossAI.OnDamageTaken(damageAmount);
        }
        
        // Each hit restarts the flash at full length.
        flashTimer = flashDuration;

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    void Die()
    {
        // isDead is set first, so a second call or further damage after this point does nothing.
        if (isDead)
            return;

        isDead = true;
        rb.linearVelocity = Vector2.zero;

        BossEnemy bossEnemy = GetComponent<BossEnemy>();
        if (bossEnemy == null)
        {
            PlayerLevelSystem playerLevel = FindAnyObjectByType<PlayerLevelSystem>();
            if (playerLevel != null)
            {
                Debug.Log($"Enemy defeated! Awarding {experiencePoints} XP");
                if (GameSettings.godMode)
                {
                    // God mode replaces the normal award with enough to pass the requirement by
                    // one: at 30 of 100 the player receives 71.
                    int currentExp = playerLevel.GetExperience();
                    int requiredExp = playerLevel.GetRequiredExperience();
                    int expToLevelUp = requiredExp - currentExp + 1;
                    playerLevel.GainExperience(expToLevelUp);
                }
                else
                {
                    playerLevel.GainExperience(experiencePoints);
                }
            }
            else
            {
                Debug.LogWarning("Enemy: PlayerLevelSystem not found! Cannot award XP.");
            }
        }
        else
        {
            Debug.Log("Enemy: Boss defeated - no experience awarded.");
        }

        // Kill listeners run synchronously here, while this object and its position still exist.
        EnemyKillTracker.RegisterKill(transform.position);

        AudioClip dieSound = Resources.Load<AudioClip>("EnemyDie");
        if (dieSound == null)
        {
            dieSound = Resources.Load<AudioClip>("my assets/EnemyDie");
        }
        if (dieSound != null)
        {
            // The sound plays from a separate 2D object because this enemy is destroyed at the end
            // of the method; that object removes itself 0.1 seconds after the clip ends.
            GameObject soundObject = new GameObject("EnemyDieSound");
            soundObject.transform.position = transform.position;

            AudioSource source = soundObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.spatialBlend = 0f;

            source.PlayOneShot(dieSound, SoundEffectManager.GetVolume());
            Destroy(soundObject, dieSound.length + 0.1f);
        }

        if (deathEffectPrefab != null)
        {
            GameObject effect = Instantiate(deathEffectPrefab, transform.position, Quaternion.identity);
            
            // The effect is given an EffectDestroyer if it lacks one, so it removes itself after
            // its animation.
            EffectDestroyer destroyer = effect.GetComponent<EffectDestroyer>();
            if (destroyer == null)
            {
                destroyer = effect.AddComponent<EffectDestroyer>();
            }
            destroyer.Initialize();
        }

        Destroy(gameObject);
    }

    public bool IsDead()
    {
        return isDead;
    }
}
