using UnityEngine;
using System.Collections;

/// <summary>
/// Switches between a ranged vampire form and a fast contact-damage bat form; reads health and
/// damage from the Enemy on the same object and drives the Rigidbody2D directly.
/// </summary>
public class BossAI : MonoBehaviour
{
    [Header("Boss Settings")]
    [Tooltip("Attack range (stays at this distance)")]
    public float attackRange = 8f;
    
    [Tooltip("Attack cooldown in vampire form")]
    public float vampireAttackCooldown = 2f;
    
    [Tooltip("Time spent in bat form (seconds)")]
    public float batFormDuration = 3f;
    
    [Tooltip("Time spent in vampire form before transforming (seconds)")]
    public float vampireFormDuration = 5f;
    
    [Tooltip("Bat movement speed (faster than vampire)")]
    public float batSpeed = 6f;
    
    [Tooltip("Vampire movement speed")]
    public float vampireSpeed = 2f;
    
    [Tooltip("Damage dealt in bat form")]
    public int batDamage = 20;
    
    [Header("Assets")]
    [Tooltip("Vampire enemy sprite/prefab")]
    public Sprite vampireSprite;
    
    [Tooltip("Bat enemy sprite/prefab")]
    public Sprite batSprite;
    
    private Enemy enemy;
    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;
    private Transform playerTarget;
    
    // State management
    private bool isBatForm = false;
    private float lastAttackTime = 0f;
    private float formChangeTimer = 0f;
    private Color originalColor;
    
    // Bat form attack tracking
    private int batFormDamageTaken = 0; // Track damage taken in bat form
    private float lastContactDamageTime = 0f;
    
    // Projectile settings
    private Sprite redProjectileSprite;
    
    // VFX settings
    private Sprite cloudVfxSprite;
    
    // Aiming position (aim at where player was when attack started, not current position)
    private Vector3 aimPosition;
    
    // Retreat behavior (vampire)
    private float retreatCooldown = 3f;
    private float lastRetreatTime = 0f;
    private int consecutiveMisses = 0; // Track consecutive missed shots
    
    // Bat color (dark red)
    private Color batColor = new Color(0.5f, 0f, 0f, 1f); // Dark red

    void Start()
    {
        enemy = GetComponent<Enemy>();
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color;
        }
        
        // Find player target
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            player = GameObject.Find("player");
        }
        if (player != null)
        {
            playerTarget = player.transform;
        }
        
        // Load sprites
        LoadSprites();
        
        // Start in vampire form
        SetVampireForm();
    }
    
    private void LoadSprites()
    {
        // Load vampire sprite
        if (vampireSprite == null)
        {
            vampireSprite = Resources.Load<Sprite>("vampire_enemy");
            if (vampireSprite == null)
            {
                Sprite[] all = Resources.LoadAll<Sprite>("");
                foreach (Sprite sprite in all)
                {
                    if (sprite.name.ToLower().Contains("vampire"))
                    {
                        vampireSprite = sprite;
                        break;
                    }
                }
            }
        }
        
        // Load bat sprite
        if (batSprite == null)
        {
            batSprite = Resources.Load<Sprite>("bat_enemy");
            if (batSprite == null)
            {
                Sprite[] all = Resources.LoadAll<Sprite>("");
                foreach (Sprite sprite in all)
                {
                    if (sprite.name.ToLower().Contains("bat"))
                    {
                        batSprite = sprite;
                        break;
                    }
                }
            }
        }
        
        // Load red projectile sprite
        redProjectileSprite = Resources.Load<Sprite>("red_projectile");
        if (redProjectileSprite == null)
        {
            Sprite[] all = Resources.LoadAll<Sprite>("");
            foreach (Sprite sprite in all)
            {
                if (sprite.name.ToLower().Contains("red_projectile"))
                {
                    redProjectileSprite = sprite;
                    break;
                }
            }
        }
        
        // Load cloud VFX sprite
        cloudVfxSprite = Resources.Load<Sprite>("cloud_vfx");
        if (cloudVfxSprite == null)
        {
            Sprite[] all = Resources.LoadAll<Sprite>("");
            foreach (Sprite sprite in all)
            {
                if (sprite.name.ToLower().Contains("cloud_vfx"))
                {
                    cloudVfxSprite = sprite;
                    break;
                }
            }
        }
    }

    void Update()
    {
        // Nothing runs until Enemy and a player are found; the player lookup happens once in
        // Start, so a player spawned later is never targeted.
        if (enemy == null || enemy.IsDead() || playerTarget == null)
            return;
        
        // One timer serves both forms; every form switch resets it to zero, so it always measures
        // time in the current form.
        formChangeTimer += Time.deltaTime;
        
        if (isBatForm)
        {
            // Bat form behavior
            RushAtPlayer();
            
            // Check if should change back to vampire (timer expired OR 100 damage taken)
            if (batFormDamageTaken >= 100 || formChangeTimer >= batFormDuration)
            {
                SetVampireForm();
            }
        }
        else
        {
            // Vampire form behavior
            MaintainDistance();
            
            // Attack while in vampire form
            if (Time.time - lastAttackTime >= vampireAttackCooldown)
            {
                // The attack check uses 1.5x attackRange, the same outer edge MaintainDistance
                // approaches to, so the boss can fire from anywhere in its strafing band.
                if (Vector2.Distance(transform.position, playerTarget.position) <= attackRange * 1.5f)
                {
                    // 30% chance to change to bat form when player gets close
                    if (Random.value < 0.3f)
                    {
                        SetBatForm();
                    }
                    else
                    {
                        // Store player position at attack moment (aiming for current position)
                        aimPosition = playerTarget.position;
                        ShootProjectile();
                    }
                }
            }
            
            // Check if should change to bat form (unpredictable)
            if (formChangeTimer >= vampireFormDuration)
            {
                bool shouldChange = false;
                
                // Change if health is low (below 60%)
                if (enemy != null && enemy.currentHealth < enemy.maxHealth * 0.6f)
                {
                    shouldChange = true;
                }
                // Change after several consecutive missed shots
                else if (consecutiveMisses >= 3)
                {
                    shouldChange = true;
                    consecutiveMisses = 0; // Reset counter
                }
                // Base random chance (unpredictable)
                else
                {
                    // Base 20% chance
                    float randomFactor = Mathf.Clamp01(formChangeTimer / vampireFormDuration);
                    if (Random.value < randomFactor * 0.2f)
                    {
                        shouldChange = true;
                    }
                }
                
                if (shouldChange)
                {
                    SetBatForm();
                }
                else
                {
                    // Reset timer and continue in vampire form
                    formChangeTimer = 0f;
                }
            }
        }
    }
    
    private void SetVampireForm()
    {
        // Captured before the flag is cleared so the cloud effect plays only on a bat-to-vampire
        // switch, not on the first call from Start.
        bool wasBatForm = isBatForm;
        
        isBatForm = false;
        formChangeTimer = 0f;
        // Clearing the counter here stops damage from one bat phase ending the next one early.
        batFormDamageTaken = 0; // Reset damage counter
        
        if (enemy != null)
        {
            enemy.moveSpeed = vampireSpeed;
        }
        
        if (spriteRenderer != null)
        {
            if (vampireSprite != null)
            {
                spriteRenderer.sprite = vampireSprite;
            }
            // Restores the color captured in Start, undoing the dark-red tint set for bat form.
            spriteRenderer.color = originalColor;
        }
        
        // Show transformation VFX if transforming from bat
        if (wasBatForm)
        {
            ShowTransformationVfx();
        }
    }
    
    private void SetBatForm()
    {
        isBatForm = true;
        formChangeTimer = 0f;
        batFormDamageTaken = 0; // Reset damage counter
        
        if (enemy != null)
        {
            enemy.moveSpeed = batSpeed;
        }
        
        if (spriteRenderer != null)
        {
            if (batSprite != null)
            {
                spriteRenderer.sprite = batSprite;
            }
            spriteRenderer.color = batColor;
        }
        
        // Show transformation VFX
        ShowTransformationVfx();
    }
    
    private void ShowTransformationVfx()
    {
        if (cloudVfxSprite == null)
            return;
        
        // Create VFX at boss position
        GameObject vfx = new GameObject("TransformationVfx");
        vfx.transform.position = transform.position;
        
        SpriteRenderer vfxRenderer = vfx.AddComponent<SpriteRenderer>();
        vfxRenderer.sprite = cloudVfxSprite;
        vfxRenderer.sortingOrder = 5; // Above boss
        vfx.transform.localScale = Vector3.one * 2f; // Make it bigger
        
        // Fade out and destroy after short duration
        StartCoroutine(FadeOutVfx(vfx, vfxRenderer, 1f));
    }
    
    /// <summary>
    /// Runs on the boss, so if the boss is destroyed mid-fade the coroutine stops and the effect
    /// object stays in the scene.
    /// </summary>
    private System.Collections.IEnumerator FadeOutVfx(GameObject vfx, SpriteRenderer sr, float duration)
    {
        float elapsed = 0f;
        Color startColor = sr.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t can pass 1 on the last frame; Color.Lerp clamps it, so alpha ends at 0 before the
            // object is destroyed.
            float t = elapsed / duration;
            sr.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }
        
        Destroy(vfx);
    }
    

    private void MaintainDistance()
    {
        if (playerTarget == null || rb == null)
            return;
        
        Vector2 directionToPlayer = (playerTarget.position - transform.position);
        float distanceToPlayer = directionToPlayer.magnitude;
        
        // Maintain preferred distance (attack range)
        // Move away from player (with cooldown to prevent constant jittering)
        if (distanceToPlayer < attackRange && Time.time - lastRetreatTime >= retreatCooldown)
        {
            Vector2 retreatDirection = -directionToPlayer.normalized;
            rb.linearVelocity = retreatDirection * vampireSpeed * 0.5f; // Move slowly
            lastRetreatTime = Time.time;
        }
        else if (distanceToPlayer > attackRange * 1.5f)
        {
            // Move closer if too far
            Vector2 approachDirection = directionToPlayer.normalized;
            rb.linearVelocity = approachDirection * vampireSpeed;
        }
        else
        {
            // Maintain distance - move in circle strafing pattern
            float angle = Time.time * 0.5f; // Slow rotation
            Vector2 strafeDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            rb.linearVelocity = strafeDirection * vampireSpeed * 0.3f;
        }
        
        // Transform to bat form when health is below 50%
        if (enemy != null && enemy.currentHealth < enemy.maxHealth * 0.5f && !isBatForm)
        {
            if (formChangeTimer >= 2f) // Minimum 2 seconds in vampire form before transforming
            {
                SetBatForm();
            }
        }
    }
    
    private void RushAtPlayer()
    {
        if (playerTarget == null || rb == null)
            return;
        
        Vector2 directionToPlayer = (playerTarget.position - transform.position).normalized;
        
        // Rush fast towards player
        rb.linearVelocity = directionToPlayer * batSpeed;
    }

    private void ShootProjectile()
    {
        // Set before the null check so a failed shot still uses up the cooldown.
        lastAttackTime = Time.time;
        
        if (playerTarget == null)
            return;
        
        // Create projectile GameObject
        GameObject projectile = new GameObject("BossProjectile");
        projectile.transform.position = transform.position;
        
        // Add sprite renderer (red projectile)
        SpriteRenderer projSpriteRenderer = projectile.AddComponent<SpriteRenderer>();
        
        // Load red projectile sprite
        if (redProjectileSprite != null)
        {
            projSpriteRenderer.sprite = redProjectileSprite;
        }
        else
        {
            // Fallback: create red circle
            CreateRedProjectileSprite(projSpriteRenderer);
        }
        
        projSpriteRenderer.color = Color.red;
        projSpriteRenderer.sortingOrder = 5;
        
        // Add collider
        CircleCollider2D collider = projectile.AddComponent<CircleCollider2D>();
        collider.radius = 0.3f;
        collider.isTrigger = true;
        
        // Ignore collision with boss only (boss is source)
        Collider2D bossCollider = GetComponent<Collider2D>();
        if (bossCollider != null)
        {
            // The projectile is a trigger spawned on the boss; without this, its first trigger
            // event could be against the boss's own collider and OnTriggerEnter2D would destroy it
            // as a wall hit.
            Physics2D.IgnoreCollision(collider, bossCollider);
        }
        
        // Add rigidbody
        Rigidbody2D projRb = projectile.AddComponent<Rigidbody2D>();
        projRb.gravityScale = 0f;
        projRb.constraints = RigidbodyConstraints2D.FreezeRotation;
        
        // Add projectile script (NO auto-homing)
        BossProjectile projScript = projectile.AddComponent<BossProjectile>();
        // enemy is used here without a null check; Update only reaches this path when enemy
        // exists.
        projScript.Initialize(enemy.damage, aimPosition); // Pass damage and aim position (where player was when attack started)
        
        // Set velocity towards aim position (where player was when attack started, not where they are now)
        Vector2 direction = (aimPosition - transform.position).normalized;
        float speed = 8f; // Projectile speed
        projRb.linearVelocity = direction * speed;
        
        // Destroy after 5 seconds
        Destroy(projectile, 5f);
    }
    
    private void CreateRedProjectileSprite(SpriteRenderer sr)
    {
        int size = 32;
        Texture2D texture = new Texture2D(size, size);
        Color[] pixels = new Color[size * size];
        
        Vector2 center = new Vector2(size / 2f, size / 2f);
        // With size 32, radius is 14, leaving a 2 pixel clear margin so the circle edge is not cut
        // off.
        float radius = size / 2f - 2f;
        
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float distance = Vector2.Distance(new Vector2(x, y), center);
                if (distance <= radius)
                {
                    pixels[y * size + x] = Color.red;
                }
                else
                {
                    pixels[y * size + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(pixels);
        texture.Apply();
        
        // 100 pixels per unit makes the 32 pixel texture 0.32 units wide, close to the 0.3
        // collider radius.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        sr.sprite = sprite;
        // Made for this one shot, so released with the projectile 5 seconds after it is fired.
        Destroy(sprite, 5f);
        Destroy(texture, 5f);
    }
    
    void OnCollisionStay2D(Collision2D collision)
    {
        // Deal damage continuously while touching the player
        if (collision.gameObject.CompareTag("Player"))
        {
            PlayerHealth playerHealth = collision.gameObject.GetComponent<PlayerHealth>();
            if (playerHealth != null && !playerHealth.IsDead())
            {
                // Throttle damage to once per second
                if (Time.time - lastContactDamageTime >= 1f)
                {
                    // Use bat damage if in bat form
                    int damageToDeal = isBatForm ? batDamage : enemy.damage;
                    playerHealth.TakeDamage(damageToDeal);
                    lastContactDamageTime = Time.time;
                }
            }
        }
    }
    
    // Method called when boss takes damage (tracks damage while in bat form)
    public void OnDamageTaken(int damageAmount)
    {
        if (isBatForm)
        {
            batFormDamageTaken += damageAmount;
        }
    }
}
