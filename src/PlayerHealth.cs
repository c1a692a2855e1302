using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Player health management with visual feedback and events
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    [Header("Health Settings")]
    [Tooltip("Maximum health points")]
    public int maxHealth = 100;
    
    [Tooltip("Current health points")]
    public int currentHealth;
    
    [Header("Visual Feedback")]
    [Tooltip("Duration of damage flash (in seconds)")]
    public float damageFlashDuration = 0.3f;
    
    [Tooltip("Color to flash when taking damage")]
    public Color damageFlashColor = Color.red;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Captured once in Start, so a colour set later, including by the rainbow effect, is
    /// overwritten whenever a flash ends.
    /// </summary>
    private Color originalColor;
    private float flashTimer = 0f;
    private float greenFlashTimer = 0f;
    
    // Status effect timers
    private float dodgeChance = 0f; // 0-1, chance to dodge damage
    private float invincibilityTimer = 0f;
    private bool isInvincible = false;
    
    // God mode tracking
    private int originalMaxHealth;
    private bool godModeApplied = false;

    // Regeneration and armor
    private float healthRegenRate = 0f;
    private float armorReduction = 0f;
    /// <summary>
    /// The time accumulated toward the next regeneration tick.
    /// </summary>
    private float regenTimer = 0f;

    private const float greenFlashDuration = 0.3f;

    // Audio
    private AudioSource audioSource;
    private AudioClip hitHurtSound;

    [Header("Events")]
    [Tooltip("Called when health changes")]
    public UnityEvent<int, int> OnHealthChanged; // current, max
    
    [Tooltip("Called when player dies")]
    public UnityEvent OnPlayerDeath;
    
    [Tooltip("Called when player takes damage")]
    public UnityEvent OnDamageTaken;

    // Private fields
    private bool isDead = false;

    void Start()
    {
        // Initialize health
        originalMaxHealth = maxHealth;
        currentHealth = maxHealth;
        
        // Apply god mode if enabled
        if (GameSettings.godMode)
        {
            ApplyGodMode();
        }
        
        // Sent before the renderer and audio are looked up, so listeners get the starting values
        // even if setup below fails.
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
        
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color;
        }
        
        // Initialize audio
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        
        // Load hit/hurt sound
        hitHurtSound = Resources.Load<AudioClip>("hitHurt");
        if (hitHurtSound == null)
        {
            hitHurtSound = Resources.Load<AudioClip>("my assets/hitHurt");
        }
    }

    void Update()
    {
        // Check for god mode changes
        if (GameSettings.godMode && !godModeApplied)
        {
            ApplyGodMode();
        }
        else if (!GameSettings.godMode && godModeApplied)
        {
            RemoveGodMode();
        }
        
        // Keep health at max if god mode is enabled
        if (GameSettings.godMode && currentHealth < maxHealth)
        {
            // God mode already ignores damage in TakeDamage; this refill also covers direct writes
            // to currentHealth.
            currentHealth = maxHealth;
            OnHealthChanged?.Invoke(currentHealth, maxHealth);
        }
        
        // Update invincibility timer
        if (isInvincible && invincibilityTimer > 0f)
        {
            invincibilityTimer -= Time.deltaTime;
            // The timer is only counted down while it is positive, so SetInvincibility with zero
            // or less leaves the player invincible until a later positive duration runs out.
            if (invincibilityTimer <= 0f)
            {
                isInvincible = false;
                invincibilityTimer = 0f;
            }
        }
        
        // Update health regeneration
        if (healthRegenRate > 0f && currentHealth < maxHealth && !isDead)
        {
            regenTimer += Time.deltaTime;
            // Heals each whole HP as soon as the time accumulated at this rate has earned it, so
            // 0.5 HP/s heals 1 every 2 seconds; the time not yet turned into health is kept.
            int regenAmount = Mathf.FloorToInt(regenTimer * healthRegenRate);
            if (regenAmount > 0)
            {
                Heal(regenAmount);
                regenTimer -= regenAmount / healthRegenRate;
            }
        }
        
        // Handle damage flash effect
        if (flashTimer > 0f && spriteRenderer != null)
        {
            // The damage flash takes priority; a green flash started during it keeps counting only
            // after the red one has finished.
            flashTimer -= Time.deltaTime;
            
            // Flash between red and original color
            float flashAmount = Mathf.Sin(flashTimer * 20f) * 0.5f + 0.5f;
            spriteRenderer.color = Color.Lerp(originalColor, damageFlashColor, flashAmount);
        }
        // Handle green flash effect for lifesteal
        else if (greenFlashTimer > 0f && spriteRenderer != null)
        {
            greenFlashTimer -= Time.deltaTime;
            
            // Flash between green and original color
            float flashAmount = Mathf.Sin(greenFlashTimer * 20f) * 0.5f + 0.5f;
            spriteRenderer.color = Color.Lerp(originalColor, Color.green, flashAmount);
        }
        else if (spriteRenderer != null && spriteRenderer.color != originalColor)
        {
            spriteRenderer.color = originalColor;
        }
    }

    /// <summary>
    /// Deal damage to the player
    /// </summary>
    public void TakeDamage(int damage)
    {
        if (isDead)
            return;
        
        // God mode makes player invincible
        if (GameSettings.godMode)
        {
            return; // Ignore all damage in god mode
        }
        
        // Check invincibility
        if (isInvincible)
        {
            return; // Ignore damage while invincible
        }
        
        // Check dodge chance
        if (dodgeChance > 0f && UnityEngine.Random.value < dodgeChance)
        {
            // Dodged! Create smoke effect and ignore damage
            CreateDodgeSmokeEffect();
            return;
        }
        
        // Apply armor reduction
        int actualDamage = damage;
        if (armorReduction > 0f)
        {
            // With 0.25 armour a 10 damage hit becomes 8 after rounding, 7.5 to 8. Full armour
            // still lets 1 damage through because of the minimum.
            actualDamage = Mathf.RoundToInt(damage * (1f - armorReduction));
            actualDamage = Mathf.Max(1, actualDamage); // Minimum 1 damage
        }
        
        // Health is clamped at zero so the health bar never shows a negative value.
        currentHealth = Mathf.Max(0, currentHealth - actualDamage);
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
        OnDamageTaken?.Invoke();

        // Play hit/hurt sound
        if (audioSource != null && hitHurtSound != null)
        {
            audioSource.PlayOneShot(hitHurtSound, SoundEffectManager.GetVolume());
        }
        
        // Flash effect
        flashTimer = damageFlashDuration;
        
        // Check for death
        if (currentHealth <= 0)
        {
            Die();
        }
    }
    
    /// <summary>
    /// Set invincibility for a duration
    /// </summary>
    public void SetInvincibility(float duration)
    {
        invincibilityTimer = duration;
        isInvincible = true;
    }
    
    /// <summary>
    /// Check if player is invincible
    /// </summary>
    public bool IsInvincible()
    {
        return isInvincible;
    }
    
    /// <summary>
    /// Add dodge chance (stacks, 0-1)
    /// </summary>
    public void AddDodgeChance(float chance)
    {
        // Dodge stacks additively and is clamped, so 0.3 plus 0.8 gives 1.
        dodgeChance = Mathf.Clamp01(dodgeChance + chance);
    }
    
    /// <summary>
    /// Get current dodge chance
    /// </summary>
    public float GetDodgeChance()
    {
        return dodgeChance;
    }
    
    /// <summary>
    /// Add health regeneration per second
    /// </summary>
    public void AddHealthRegeneration(float rate)
    {
        // The rate is never clamped, and a negative value stops regeneration entirely because of
        // the greater-than-zero check in Update.
        healthRegenRate += rate;
        Debug.Log($"PlayerHealth: Health regeneration increased to {healthRegenRate} HP/second");
    }
    
    /// <summary>
    /// Add armor (reduces damage by percentage)
    /// </summary>
    public void AddArmor(float reduction)
    {
        armorReduction = Mathf.Clamp01(armorReduction + reduction);
        Debug.Log($"PlayerHealth: Armor increased to {armorReduction * 100f}% damage reduction");
    }
    
    /// <summary>
    /// Create smoke effect when dodging
    /// </summary>
    void CreateDodgeSmokeEffect()
    {
        GameObject smokeObj = new GameObject("DodgeSmoke");
        smokeObj.transform.position = transform.position;
        
        // Add particle system
        ParticleSystem smoke = smokeObj.AddComponent<ParticleSystem>();
        var main = smoke.main;
        main.startLifetime = 0.5f;
        main.startSpeed = 2f;
        main.startColor = new Color(0.6f, 0.6f, 0.6f, 0.8f);
        main.maxParticles = 15;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        
        var emission = smoke.emission;
        emission.rateOverTime = 0f;
        emission.SetBursts(new ParticleSystem.Burst[] {
            new ParticleSystem.Burst(0f, 15)
        });
        
        var shape = smoke.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 0.3f;
        
        var velocityOverLifetime = smoke.velocityOverLifetime;
        velocityOverLifetime.enabled = true;
        velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
        velocityOverLifetime.radial = new ParticleSystem.MinMaxCurve(1.5f);
        
        var sizeOverLifetime = smoke.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.5f),
            new Keyframe(1f, 1.5f)
        ));
        
        var colorOverLifetime = smoke.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { 
                new GradientColorKey(new Color(0.6f, 0.6f, 0.6f), 0f), 
                new GradientColorKey(new Color(0.3f, 0.3f, 0.3f), 1f) 
            },
            new GradientAlphaKey[] { 
                new GradientAlphaKey(0.8f, 0f), 
                new GradientAlphaKey(0f, 1f) 
            }
        );
        colorOverLifetime.color = gradient;
        
        // The object is kept 0.6 s, just past the 0.5 s particle lifetime, so the burst can fade
        // out.
        Destroy(smokeObj, 0.6f);
    }
    
    /// <summary>
    /// Heal the player
    /// </summary>
    public void Heal(int amount)
    {
        if (isDead)
            return;
            
        // A negative amount would lower health here without triggering death.
        currentHealth = Mathf.Min(maxHealth, currentHealth + amount);
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
    }
    
    /// <summary>
    /// Full heal
    /// </summary>
    public void FullHeal()
    {
        // Unlike Heal, this also runs after death, although isDead stays set.
        currentHealth = maxHealth;
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
    }

    /// <summary>
    /// Handle player death
    /// </summary>
    void Die()
    {
        if (isDead)
            return;
            
        isDead = true;
        // Listeners run before movement is stopped and the game over screen appears.
        OnPlayerDeath?.Invoke();
        
        // Disable player controller
        Player2DController controller = GetComponent<Player2DController>();
        if (controller != null)
        {
            controller.enabled = false;
        }

        // Stop movement
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.linearVelocity = Vector2.zero;
        }

        // Show Game Over UI
        GameOverManager gameOverManager = FindAnyObjectByType<GameOverManager>();
        if (gameOverManager != null)
        {
            gameOverManager.ShowGameOver();
        }
        else
        {
            Debug.LogWarning("PlayerHealth: GameOverManager not found! Create a GameObject with GameOverManager component.");
        }

        Debug.Log("Player Died!");
    }

    /// <summary>
    /// Check if player is dead
    /// </summary>
    public bool IsDead()
    {
        return isDead;
    }

    /// <summary>
    /// Get health percentage (0-1)
    /// </summary>
    public float GetHealthPercentage()
    {
        if (maxHealth <= 0)
            return 0f;
        return (float)currentHealth / maxHealth;
    }
    
    /// <summary>
    /// Apply god mode to player (infinite health)
    /// </summary>
    public void ApplyGodMode()
    {
        if (godModeApplied)
            return;
            
        // Set max health to very high value (but don't exceed int max)
        maxHealth = 999999;
        currentHealth = maxHealth;
        godModeApplied = true;
        
        Debug.Log("PlayerHealth: God mode applied - Max health set to " + maxHealth);
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
    }
    
    /// <summary>
    /// Remove god mode and restore original max health
    /// </summary>
    public void RemoveGodMode()
    {
        if (!godModeApplied)
            return;
        
        maxHealth = originalMaxHealth;
        // Health is capped to the restored maximum, so leaving god mode usually leaves the player
        // at full normal health.
        currentHealth = Mathf.Min(currentHealth, maxHealth);
        godModeApplied = false;
        
        Debug.Log("PlayerHealth: God mode removed - Max health restored to " + maxHealth);
        OnHealthChanged?.Invoke(currentHealth, maxHealth);
    }
    
    /// <summary>
    /// Flash green (for lifesteal effect)
    /// </summary>
    public void FlashGreen()
    {
        greenFlashTimer = greenFlashDuration;
    }
}
