using UnityEngine;

/// <summary>
/// Simple player attack system - punch with a single mouse click
/// Each weapon has its own visual effect (punch, fire trail, lightning, beam)
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class PlayerAttack : MonoBehaviour
{
    [Header("Attack Settings")]
    [Tooltip("Damage dealt by the attack")]
    public int damage = 10;
    
    [Tooltip("Attack cooldown in seconds")]
    public float cooldown = 2f;
    
    [Tooltip("Attack speed (how fast the punch effect moves)")]
    public float attackSpeed = 5f;
    
    [Tooltip("Attack range (radius of the punch)")]
    public float attackRange = 1.5f;

    [Header("Visual Settings")]
    [Tooltip("Punch effect prefab or sprite (from punch_effect asset)")]
    public GameObject punchEffectPrefab;
    
    [Tooltip("Punch effect size multiplier")]
    public float punchEffectSize = 0.8f;

    [Header("References")]
    [Tooltip("Camera for world-to-screen conversion")]
    public Camera mainCamera;
    
    /// <summary>
    /// Zero means the first attack is allowed as soon as Time.time reaches the current cooldown,
    /// not at scene start.
    /// </summary>
    private float lastAttackTime = 0f;
    private SpriteRenderer playerSpriteRenderer;
    /// <summary>
    /// Each effect type appears at most once because AddSpecialEffect skips duplicates; the whole
    /// list is reapplied to every new attack type.
    /// </summary>
    private System.Collections.Generic.List<UpgradeSystem.UpgradeType> specialEffects = new System.Collections.Generic.List<UpgradeSystem.UpgradeType>();
    // Weapon type variable to track current weapon
    private UpgradeSystem.UpgradeType currentWeaponType = UpgradeSystem.UpgradeType.PunchAttack;
    // Dynamic attack type system
    private IAttackType currentAttackType;
    // Fracture mechanic tracking
    private int fractureKillCount = 0;
    // Rainbow effect tracking
    private float rainbowColorTimer = 0f;
    // Audio
    private AudioSource audioSource;
    private AudioClip attackSound;
    private AudioClip playerHealSound;

    void Start()
    {
        // Find camera
        if (mainCamera == null)
        {
            // Camera.main only finds a camera tagged MainCamera, so an untagged camera falls
            // through to the search below.
            mainCamera = Camera.main;
            if (mainCamera == null)
            {
                mainCamera = FindAnyObjectByType<Camera>();
            }
        }

        // Get player sprite renderer
        playerSpriteRenderer = GetComponent<SpriteRenderer>();
        
        // Subscribe to enemy death events for special effects
        EnemyKillTracker.SubscribeToKills(OnEnemyKilled);

        // Ensure punch effect is set from punch_effect asset
        if (punchEffectPrefab == null)
        {
            // Try to load from Resources folder
            punchEffectPrefab = Resources.Load<GameObject>("punch_effect");
            
            // If not found in Resources, try to find by name
            if (punchEffectPrefab == null)
            {
                // Loading every GameObject under Resources is costly and runs once at start only
                // when both the inspector field and the exact name lookup are empty. The first
                // name containing "punch" in any case wins, so the order of the returned assets
                // decides between several matches.
                GameObject[] allPrefabs = Resources.LoadAll<GameObject>("");
                foreach (GameObject prefab in allPrefabs)
                {
                    if (prefab.name.ToLower().Contains("punch"))
                    {
                        punchEffectPrefab = prefab;
                        break;
                    }
                }
            }
        }

        // Initialize attack type system
        currentAttackType = new PunchAttack(damage, attackRange, cooldown, punchEffectPrefab, punchEffectSize);
        // Initialize weapon type tracking
        currentWeaponType = UpgradeSystem.UpgradeType.PunchAttack;

        // Initialize audio
        audioSource = GetComponent<AudioSource>();
        // The sound fields stay null if neither path resolves, and every play call checks for
        // null, so missing clips only silence the attack.
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;

        // Load attack sound
        attackSound = Resources.Load<AudioClip>("attack");
        if (attackSound == null)
        {
            attackSound = Resources.Load<AudioClip>("my assets/attack");
        }

        // Load player heal sound (for lifesteal)
        playerHealSound = Resources.Load<AudioClip>("playerHeal");
        if (playerHealSound == null)
        {
            playerHealSound = Resources.Load<AudioClip>("my assets/playerHeal");
        }
    }

    /// <summary>
    /// Both input modes share lastAttackTime, so switching from auto-aim to a manual weapon keeps
    /// the remaining cooldown.
    /// </summary>
    void Update()
    {
        // Check if current attack is auto-aim (no manual input needed)
        bool isAutoAim = currentAttackType is AutoAimAttack;
        
        // Use current attack type cooldown if available, otherwise use base cooldown
        float currentCooldown = currentAttackType != null ? currentAttackType.GetCooldown() : cooldown;
        
        // For auto-aim, attack automatically when cooldown is ready
        if (isAutoAim)
        {
            // Auto-aim fires on the first frame the cooldown is ready, so its rate is bounded by
            // the cooldown plus up to one frame.
            if (Time.time >= lastAttackTime + currentCooldown)
            {
                PerformAttack();
            }
        }
        else
        {
            // Check for attack mouse button press (Mouse0)
            bool attackPressed = Input.GetMouseButtonDown(0);
            
            // Check cooldown
            if (attackPressed && Time.time >= lastAttackTime + currentCooldown)
            {
                PerformAttack();
            }
        }
        
        // Handle rainbow effect (continuous color change during attacks)
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
        {
            if (playerSpriteRenderer != null)
            {
                // At half speed a full hue cycle takes 2 seconds; the modulo keeps the hue in 0 to
                // 1 while the timer grows without bound.
                rainbowColorTimer += Time.deltaTime * 0.5f; // Slow rainbow cycle
                Color rainbowColor = Color.HSVToRGB((rainbowColorTimer % 1.0f), 0.8f, 1f);
                // This writes the sprite colour every frame, so it competes with PlayerHealth's
                // flash, which also writes the colour in its own Update; the script that runs last
                // in a frame decides the colour.
                playerSpriteRenderer.color = rainbowColor;
            }
        }
    }

    /// <summary>
    /// Auto-aim attacks also go through here, so the mouse direction is computed even when the
    /// attack type may ignore it.
    /// </summary>
    void PerformAttack()
    {
        // With no camera the attack is skipped before lastAttackTime is set, so an auto-aim weapon
        // retries every frame.
        if (mainCamera == null)
        {
            return;
        }

        // Get mouse position in world space (for direction)
        Vector3 mouseScreenPos = Input.mousePosition;
        Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(mouseScreenPos);
        // ScreenToWorldPoint keeps the camera's depth in z, which would tilt the direction vector
        // if it were not flattened.
        mouseWorldPos.z = 0f; // Ensure 2D
        
        // Calculate attack origin from player sprite center (leading from the player designed sprite)
        Vector3 attackOrigin;
        if (playerSpriteRenderer != null)
        {
            // Use the sprite's bounds center as the origin point (center of the visual/designed sprite)
            Bounds spriteBounds = playerSpriteRenderer.bounds;
            attackOrigin = spriteBounds.center;
            // Bounds centre may differ from the pivot, so attacks leave from the visual middle of
            // the sprite rather than transform.position.
            attackOrigin.z = 0f; // Ensure 2D
        }
        else
        {
            // Fallback to transform position if SpriteRenderer is not available
            attackOrigin = transform.position;
        }

        // Calculate attack direction from visual center to mouse cursor
        Vector2 attackDirection = (mouseWorldPos - attackOrigin).normalized;

        // Play attack sound
        if (audioSource != null && attackSound != null)
        {
            audioSource.PlayOneShot(attackSound, SoundEffectManager.GetVolume());
        }

        // Use attack type system if available
        if (currentAttackType != null)
        {
            // Perform attack using the current attack type strategy
            currentAttackType.PerformAttack(attackOrigin, attackDirection, this);
        }
        else
        {
            // Fallback to basic punch attack
            SpawnPunchEffect(attackOrigin, attackDirection);
            DealDamageToEnemies(attackOrigin, attackDirection);
        }
        
        // The timestamp is set after the attack, so an exception inside the attack type leaves the
        // cooldown unset and the attack is tried again next frame.
        lastAttackTime = Time.time;
    }

    /// <summary>
    /// Switch to a new attack type when player selects upgrade
    /// </summary>
    public void SwitchAttackType(UpgradeSystem.UpgradeType upgradeType)
    {
        // Preserve current stats before switching
        int preservedDamage = currentAttackType != null ? currentAttackType.GetDamage() : damage;
        // Stats are taken from the live attack type, so upgrades applied to it carry over to the
        // new weapon.
        float preservedRange = currentAttackType != null ? currentAttackType.GetRange() : attackRange;
        float preservedCooldown = currentAttackType != null ? currentAttackType.GetCooldown() : cooldown;

        // Stop any ongoing effects from previous attack type
        if (currentAttackType is TrailAttack)
        {
            (currentAttackType as TrailAttack).StopSpawning();
        }

        // Create new attack type based on upgrade type, preserving current stats
        switch (upgradeType)
        {
            case UpgradeSystem.UpgradeType.AutoAimAttack:
                // Only PunchAttack and AutoAimAttack receive the punch prefab; the other types
                // build their own visuals.
                currentAttackType = new AutoAimAttack(preservedDamage, preservedRange, preservedCooldown, punchEffectPrefab);
                currentWeaponType = UpgradeSystem.UpgradeType.AutoAimAttack;
                break;
            case UpgradeSystem.UpgradeType.BeamAttack:
                currentAttackType = new BeamAttack(preservedDamage, preservedRange, preservedCooldown);
                currentWeaponType = UpgradeSystem.UpgradeType.BeamAttack;
                break;
            case UpgradeSystem.UpgradeType.DashAttack:
                currentAttackType = new DashAttack(preservedDamage, preservedRange, preservedCooldown);
                currentWeaponType = UpgradeSystem.UpgradeType.DashAttack;
                break;
            case UpgradeSystem.UpgradeType.AreaAttack:
                currentAttackType = new AreaAttack(preservedDamage, preservedRange, preservedCooldown);
                currentWeaponType = UpgradeSystem.UpgradeType.AreaAttack;
                break;
            case UpgradeSystem.UpgradeType.TrailAttack:
                // TrailAttack uses a shorter cooldown
                float trailCooldown = preservedCooldown * 0.7f;
                // Each switch into TrailAttack multiplies by 0.7 and the result is written back
                // into cooldown below. A 2 s cooldown becomes 1.4 s, then 0.98 s after a second
                // switch, and later weapons inherit the shortened value.
                currentAttackType = new TrailAttack(preservedDamage, preservedRange, trailCooldown);
                currentWeaponType = UpgradeSystem.UpgradeType.TrailAttack;
                break;
            case UpgradeSystem.UpgradeType.PunchAttack:
                currentAttackType = new PunchAttack(preservedDamage, preservedRange, preservedCooldown, punchEffectPrefab, punchEffectSize);
                currentWeaponType = UpgradeSystem.UpgradeType.PunchAttack;
                break;
            default:
                currentAttackType = new PunchAttack(preservedDamage, preservedRange, preservedCooldown, punchEffectPrefab, punchEffectSize);
                currentWeaponType = UpgradeSystem.UpgradeType.PunchAttack;
                break;
        }

        // Apply current special effects to the new attack type
        if (specialEffects.Count > 0)
        {
            // The list is passed by reference, so the attack type sees effects added later through
            // AddSpecialEffect.
            currentAttackType.ApplySpecialEffects(specialEffects);
        }

        // Update the legacy stats to stay in sync (in case something references them)
        damage = preservedDamage;
        attackRange = preservedRange;
        // These fields are used by the fallback punch path, the fracture damage and the gizmo, so
        // they must follow the active weapon.
        cooldown = currentAttackType.GetCooldown();
    }

    /// <summary>
    /// Get the current weapon type to determine which effect to spawn
    /// </summary>
    public UpgradeSystem.UpgradeType GetCurrentWeaponType()
    {
        return currentWeaponType;
    }

    /// <summary>
    /// Update the cooldown of the current attack type (called by WeaponUpgradeManager when upgrading)
    /// </summary>
    public void UpdateAttackTypeCooldown(float newCooldown)
    {
        if (currentAttackType != null)
        {
            currentAttackType.SetCooldown(newCooldown);
        }
        // Also update the legacy cooldown variable
        cooldown = newCooldown;
    }

    /// <summary>
    /// Get the current attack type (for modular upgrades)
    /// </summary>
    public IAttackType GetCurrentAttackType()
    {
        return currentAttackType;
    }

    /// <summary>
    /// Get list of selected special effects for UI display
    /// </summary>
    public System.Collections.Generic.List<UpgradeSystem.UpgradeType> GetSelectedEffects()
    {
        // A copy is returned so callers cannot change the effect list behind this component.
        return new System.Collections.Generic.List<UpgradeSystem.UpgradeType>(specialEffects);
    }

    /// <summary>
    /// Add a special effect to the player's attack
    /// </summary>
    public void AddSpecialEffect(UpgradeSystem.UpgradeType effectType)
    {
        if (!specialEffects.Contains(effectType))
        {
            specialEffects.Add(effectType);
        }
        
        // Apply to current attack type if available
        if (currentAttackType != null)
        {
            // This reapplies the whole list even when the effect was already present, so
            // ApplySpecialEffects is expected to cope with repeated calls.
            currentAttackType.ApplySpecialEffects(specialEffects);
        }
    }

    void SpawnPunchEffect(Vector3 position, Vector2 direction)
    {
        GameObject punchObject;
        
        // Spawn the punch effect from the assigned prefab
        if (punchEffectPrefab != null)
        {
            punchObject = Instantiate(punchEffectPrefab, position, Quaternion.identity);
        }
        else
        {
            // Create a simple sprite-based effect instead of text
            punchObject = new GameObject("PunchEffect");
            SpriteRenderer sr = punchObject.AddComponent<SpriteRenderer>();
            sr.color = Color.yellow;
            sr.sortingOrder = 10;
            // Every fallback effect builds a new texture and sprite; these are not released when
            // the GameObject is destroyed.
            CreateEffectSprite(sr);
        }

        // Scale the punch effect
        punchObject.transform.localScale = Vector3.one * punchEffectSize;

        // Position and rotate the punch effect
        punchObject.transform.position = position;
        
        // Rotate to face the attack direction
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Atan2 gives the angle from the +x axis, so the effect art is expected to face right at
        // zero rotation.
        punchObject.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // Animate the punch effect moving in the direction (from the player designed sprite)
        // The effect starts from the visual center (where the player sprite is) and moves in the attack direction
        StartCoroutine(MoveAndDestroyEffect(punchObject, direction, position));
    }

    /// <summary>
    /// Create a simple sprite-based effect (no emojis) as fallback - yellow punch
    /// </summary>
    public void CreateEffectSprite(SpriteRenderer sr)
    {
        // Create a simple circle sprite texture
        int size = 32;
        Texture2D texture = new Texture2D(size, size);
        Color[] pixels = new Color[size * size];
        
        Vector2 center = new Vector2(size / 2f, size / 2f);
        // Radius is a third of the texture, leaving a transparent border; at 100 pixels per unit a
        // 32 px texture is 0.32 units across before scaling.
        float radius = size / 3f;
        
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float distance = Vector2.Distance(new Vector2(x, y), center);
                if (distance <= radius)
                {
                    // Yellow circle
                    pixels[y * size + x] = Color.yellow;
                }
                else
                {
                    pixels[y * size + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(pixels);
        texture.Apply();
        
        Sprite circleSprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        sr.sprite = circleSprite;
    }

    System.Collections.IEnumerator MoveAndDestroyEffect(GameObject effect, Vector2 direction, Vector3 startPosition)
    {
        // With the default range of 1.5 the effect travels 0.9 units in 0.15 seconds.
        float distance = attackRange * 0.6f; // Move a bit less than attack range
        float duration = 0.15f; // Quick punch (0.15 seconds)
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t can pass 1 on the last frame, so the effect may overshoot slightly before it is
            // destroyed.
            float t = elapsed / duration;

            // Move effect in the pointing direction
            effect.transform.position = startPosition + (Vector3)direction * distance * t;

            yield return null;
        }

        // If the effect is destroyed elsewhere first, the position write above would throw before
        // this line.
        Destroy(effect);
    }

    void DealDamageToEnemies(Vector3 attackPosition, Vector2 attackDirection)
    {
        // Find all enemies in range
        Enemy[] enemies = FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        
        foreach (Enemy enemy in enemies)
        {
            // The Unity null check also skips enemies destroyed earlier in the same frame.
            if (enemy == null || enemy.IsDead())
                continue;

            // Check if enemy is in front of player
            Vector3 toEnemy = enemy.transform.position - attackPosition;
            // Distance uses full 3D positions, so an enemy with a nonzero z can fall out of range.
            float distance = toEnemy.magnitude;
            
            if (distance <= attackRange)
            {
                // Check if enemy is roughly in the attack direction
                float dot = Vector2.Dot(attackDirection, toEnemy.normalized);
                // A dot product above zero accepts a 180-degree half-plane in front of the player,
                // not a narrow cone.
                if (dot > 0f) // In front of player
                {
                    enemy.TakeDamage(damage);
                }
            }
        }
    }

    /// <summary>
    /// This handler runs for every kill reported by the tracker, whichever weapon or source caused
    /// it.
    /// </summary>
    void OnEnemyKilled(Vector3 killPosition)
    {
        // Apply Lifesteal: Heal player a little on enemy kill
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.Lifesteal))
        {
            PlayerHealth playerHealth = GetComponent<PlayerHealth>();
            if (playerHealth != null)
            {
                // Heal returns early if the player is dead, but the flash and sound below still
                // play.
                playerHealth.Heal(2);
                playerHealth.FlashGreen();
                // Play player heal sound on lifesteal
                if (audioSource != null && playerHealSound != null)
                {
                    audioSource.PlayOneShot(playerHealSound, SoundEffectManager.GetVolume());
                }
            }
        }

        // Apply Fracture: Split projectiles on kill (simplified - spawn effect at kill location)
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.Fracture))
        {
            fractureKillCount++;
            // The counter only advances while Fracture is owned. Every fourth such kill fires, and
            // the count resets to zero, so kills beyond four are not carried over.
            if (fractureKillCount >= 4)
            {
                TriggerFractureAttack(killPosition);
                fractureKillCount = 0;
            }
        }
    }

    void TriggerFractureAttack(Vector3 position)
    {
        // Fracture: Split projectiles in 8 directions from kill location
        // Spawn fracture effect that deals damage in all directions
        Vector2[] directions = new Vector2[]
        {
            Vector2.up,
            new Vector2(1, 1).normalized,
            Vector2.right,
            new Vector2(1, -1).normalized,
            Vector2.down,
            new Vector2(-1, -1).normalized,
            Vector2.left,
            new Vector2(-1, 1).normalized
        };

        foreach (var dir in directions)
        {
            // Spawn projectile fracture effect in this direction
            CreateFractureProjectile(position, dir);
        }
    }

    void CreateFractureProjectile(Vector3 startPos, Vector2 direction)
    {
        GameObject projectile = new GameObject("FractureProjectile");
        projectile.transform.position = startPos;
        
        SpriteRenderer sr = projectile.AddComponent<SpriteRenderer>();
        // Create orange projectile sprite
        CreateFractureSprite(sr);
        
        Rigidbody2D rb = projectile.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        // With no drag the speed of 10 over the 1 second lifetime carries the projectile about 10
        // units, unless FractureProjectile removes it sooner.
        rb.linearVelocity = direction * 10f; // Fast projectile
        
        CircleCollider2D col = projectile.AddComponent<CircleCollider2D>();
        col.radius = 0.3f;
        col.isTrigger = true;
        
        // Add projectile component to handle damage
        FractureProjectile fractureProj = projectile.AddComponent<FractureProjectile>();
        // Damage is read at spawn time, so it follows the weapon stats synced in SwitchAttackType.
        fractureProj.Initialize(damage, 2.5f);
        
        // Projectile will destroy itself after range or time
        Destroy(projectile, 1f);
        Destroy(sr.sprite.texture, 1f);
        Destroy(sr.sprite, 1f);
    }

    /// <summary>
    /// Create fracture projectile sprite (orange)
    /// </summary>
    void CreateFractureSprite(SpriteRenderer sr)
    {
        // Create a simple circle sprite texture
        int size = 16;
        Texture2D texture = new Texture2D(size, size);
        Color[] pixels = new Color[size * size];
        
        Vector2 center = new Vector2(size / 2f, size / 2f);
        float radius = size / 3f;
        
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float distance = Vector2.Distance(new Vector2(x, y), center);
                if (distance <= radius)
                {
                    // Orange color
                    pixels[y * size + x] = new Color(1f, 0.5f, 0f, 1f);
                }
                else
                {
                    pixels[y * size + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(pixels);
        texture.Apply();
        
        Sprite circleSprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        sr.sprite = circleSprite;
    }


    /// <summary>
    /// Without unsubscribing, the static tracker would keep calling this handler after the player
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        // Unsubscribe from enemy death events
        EnemyKillTracker.UnsubscribeFromKills(OnEnemyKilled);
    }

    void OnDrawGizmosSelected()
    {
        // Draw attack range in editor (from visual center)
        Gizmos.color = Color.red;
        Vector3 attackOrigin = transform.position;
        // playerSpriteRenderer is only assigned in Start, so the edit-mode gizmo uses the
        // transform position.
        if (playerSpriteRenderer != null && Application.isPlaying)
        {
            attackOrigin = playerSpriteRenderer.bounds.center;
            attackOrigin.z = 0f;
        }
        Gizmos.DrawWireSphere(attackOrigin, attackRange);
        
        // Draw mouse direction if in play mode
        if (Application.isPlaying && mainCamera != null)
        {
            Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0f;
            Vector2 dir = (mousePos - attackOrigin).normalized;
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(attackOrigin, attackOrigin + (Vector3)(dir * attackRange));
        }
    }
}
