using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player from the attack position along the direction over dashDuration and damages
/// every enemy the player touches on the sampled path, each at most once per dash.
/// </summary>
public class DashAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    /// <summary>
    /// Dash length in seconds; it also sets how far the player moves per frame (range * deltaTime /
    /// dashDuration).
    /// </summary>
    private float dashDuration = 0.3f;
    // Counts the dashes begun, so that only the latest one hands control back to the controller.
    private int dashesBegun = 0;

    //upgrade State
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();

    public DashAttack(int damage, float range, float cooldown)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
    }

    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        attackComponent.StartCoroutine(PerformDash(playerPosition, attackDirection, attackComponent));
        
        // Handle double hit for dash
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // The second dash starts 0.2s later from the same start position and direction, so it
            // replays the original path even if the player has moved. It uses its own hit set, so
            // enemies hit by the first dash can be hit again.
            attackComponent.StartCoroutine(DelayedDoubleHit(playerPosition, attackDirection, attackComponent, 0.2f));
        }
    }
    
    private IEnumerator DelayedDoubleHit(Vector3 position, Vector2 direction, PlayerAttack attackComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Yielding the IEnumerator runs the whole dash inside this coroutine before it ends.
        yield return PerformDash(position, direction, attackComponent);
    }

    private IEnumerator PerformDash(Vector3 startPosition, Vector2 direction, PlayerAttack attackComponent)
    {
        GameObject player = attackComponent.gameObject;
        Player2DController controller = player.GetComponent<Player2DController>();
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        
        // Without a Rigidbody2D nothing happens: no invincibility, no smoke, and the controller is
        // left enabled.
        if (rb == null) yield break;

        // Make player invincible during dash
        if (health != null)
        {
            // One second of invincibility outlasts the 0.3s dash.
            health.SetInvincibility(1f); // Give extra invincibility during dash
        }

        // Create smoke effect at start
        CreateSmokeEffect(startPosition);

        // Disable Player2DController during dash to prevent it from overriding velocity
        int dash = ++dashesBegun;
        if (controller != null)
        {
            // The controller is turned back on only after the loop of the latest dash completes, so
            // a double hit's second dash keeps it off. If the coroutine is stopped early, it stays
            // disabled.
            controller.enabled = false;
        }

        float elapsed = 0f;
        // Direction is not normalized here, so its length scales the distance. For example, start
        // (0,0), direction (1,0), range 5 gives a target of (5,0).
        Vector3 targetPosition = startPosition + (Vector3)(direction * range);
        // This set belongs to a single dash call, so each enemy takes dash damage at most once per
        // dash.
        HashSet<Enemy> hitEnemies = new HashSet<Enemy>();

        // Dash movement
        while (elapsed < dashDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / dashDuration;
            // On the last frame t can pass 1; Vector3.Lerp clamps it, so the dash ends exactly on
            // the target.
            Vector3 currentPosition = Vector3.Lerp(startPosition, targetPosition, t);
            // MovePosition is applied on the next physics step.
            rb.MovePosition(currentPosition);

            // Check for enemies during dash (using position along the path)
            CheckAndDamageEnemies(currentPosition, direction, hitEnemies, attackComponent);

            yield return null;
        }

        // Create smoke effect at end
        CreateSmokeEffect(targetPosition);

        // Re-enable Player2DController after dash, unless a later dash is still under way
        if (controller != null && dash == dashesBegun)
        {
            controller.enabled = true;
        }
    }

    private void CreateSmokeEffect(Vector3 position)
    {
        // Create a simple smoke effect using particles
        GameObject smokeObj = new GameObject("DashSmoke");
        smokeObj.transform.position = position;
        ParticleSystem ps = smokeObj.AddComponent<ParticleSystem>();
        
        // Configure particle system for smoke
        var main = ps.main;
        main.startLifetime = 0.3f;
        main.startSpeed = 2f;
        main.startSize = 0.3f;
        main.startColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);
        main.maxParticles = 20;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        
        var emission = ps.emission;
        emission.rateOverTime = 0;
        // All 20 particles are emitted at once at time 0; rateOverTime is 0, so nothing else is
        // emitted.
        emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, 20) });
        
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 0.2f;
        
        var velocityOverLifetime = ps.velocityOverLifetime;
        velocityOverLifetime.enabled = true;
        velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
        velocityOverLifetime.radial = new ParticleSystem.MinMaxCurve(1f);
        
        var sizeOverLifetime = ps.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
        
        var colorOverLifetime = ps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { 
                new GradientColorKey(new Color(0.5f, 0.5f, 0.5f), 0f), 
                new GradientColorKey(new Color(0.3f, 0.3f, 0.3f), 1f) 
            },
            new GradientAlphaKey[] { 
                new GradientAlphaKey(0.8f, 0f), 
                new GradientAlphaKey(0f, 1f) 
            }
        );
        colorOverLifetime.color = gradient;
        
        // Auto-destroy after lifetime
        Object.Destroy(smokeObj, 0.5f);
    }

    private void CheckAndDamageEnemies(Vector3 position, Vector2 direction, HashSet<Enemy> hitEnemies, PlayerAttack attackComponent)
    {
        // Check for enemies in path
        Enemy[] allEnemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Collider2D playerCollider = attackComponent.GetComponent<Collider2D>();
        float playerHalfWidth = playerCollider != null ? playerCollider.bounds.extents.x : 0f;
        
        foreach (Enemy enemy in allEnemies)
        {
            if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy)) continue;
            
            // Contact distance: the half-widths of the player's and the enemy's colliders, as scaled.
            Collider2D enemyCollider = enemy.GetComponent<Collider2D>();
            float checkRadius = playerHalfWidth + (enemyCollider != null ? enemyCollider.bounds.extents.x : 0f);
            float distance = Vector3.Distance(position, enemy.transform.position);
            if (distance <= checkRadius)
            {
                enemy.TakeDamage(damage);
                hitEnemies.Add(enemy);
                
                // Apply lingering damage
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
                {
                    attackComponent.StartCoroutine(PunchAttack.ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
                }
                
                // Apply rainbow effect
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
                {
                    // 50% chance per hit enemy.
                    if (Random.value < 0.5f)
                    {
                        ApplyRainbowEffect(enemy, attackComponent);
                    }
                }
                
                // Apply chain lightning
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
                {
                    Vector3 enemyPos = enemy.transform.position;
                    // Integer division: damage 7 gives 3, and damage 1 gives 0.
                    int chainDamage = damage / 2;
                    int maxChains = 4;
                    HashSet<Enemy> initialHitSet = new HashSet<Enemy>();
                    initialHitSet.Add(enemy);
                    
                    // Start chain lightning
                    ChainLightning(enemyPos, chainDamage, maxChains, initialHitSet, attackComponent);
                }
            }
        }
    }
    
    /// <summary>
    /// Jumps to the nearest unhit, living enemy within 3 units of the last hit, up to maxChains
    /// hops. Damage halves on each hop: starting from 10 gives 10, 5, 2, 1.
    /// </summary>
    private void ChainLightning(Vector3 position, int damage, int maxChains, HashSet<Enemy> hitEnemies, PlayerAttack attackComponent)
    {
        if (maxChains <= 0) return;
        
        Enemy[] allEnemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Enemy closestEnemy = null;
        float closestDistance = float.MaxValue;
        float chainRange = 3f;
        
        foreach (Enemy enemy in allEnemies)
        {
            if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy)) continue;
            
            // Use enemy center position
            Vector3 enemyCenter = enemy.transform.position;
            SpriteRenderer spriteRenderer = enemy.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null && spriteRenderer.bounds.size.magnitude > 0)
            {
                // Distance is measured to the sprite's bounds centre when one has a nonzero size,
                // and to the transform otherwise.
                enemyCenter = spriteRenderer.bounds.center;
            }
            
            float distance = Vector3.Distance(position, enemyCenter);
            if (distance <= chainRange && distance < closestDistance)
            {
                closestEnemy = enemy;
                closestDistance = distance;
            }
        }
        
        if (closestEnemy != null && maxChains > 0)
        {
            hitEnemies.Add(closestEnemy);
            closestEnemy.TakeDamage(damage);
            // The bolt is drawn to the transform position, not to the bounds centre used for
            // range.
            CreateLightningEffect(position, closestEnemy.transform.position);
            // Continue chain
            ChainLightning(closestEnemy.transform.position, damage / 2, maxChains - 1, hitEnemies, attackComponent);
        }
    }
    
    private void CreateLightningEffect(Vector3 start, Vector3 end)
    {
        GameObject lightningObj = new GameObject("Lightning");
        LineRenderer lr = lightningObj.AddComponent<LineRenderer>();
        // Each bolt creates a new Material instance, destroyed with the bolt.
        Material material = new Material(Shader.Find("Sprites/Default"));
        lr.material = material;
        Color lightningColor = new Color(1f, 1f, 0.5f, 1f);
        lr.startColor = lightningColor;
        lr.endColor = lightningColor;
        lr.startWidth = 0.1f;
        lr.endWidth = 0.05f;
        lr.positionCount = 2;
        lr.useWorldSpace = true;
        lr.sortingOrder = 100;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        
        Object.Destroy(lightningObj, 0.2f);
        Object.Destroy(material, 0.2f);
    }

    public int GetDamage()
    {
        return damage;
    }
    
    public void SetDamage(int value)
    {
        damage = value;
    }

    public float GetRange()
    {
        return range;
    }
    
    public void SetRange(float value)
    {
        range = value;
    }

    public float GetCooldown()
    {
        return cooldown;
    }
    
    public void SetCooldown(float value)
    {
        cooldown = value;
    }

    public void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects)
    {
        // The list is copied, so later edits to the caller's list do not change this attack. A
        // null list throws.
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }
    
    private void ApplyRainbowEffect(Enemy enemy, PlayerAttack attackComponent)
    {
        if (enemy == null || enemy.IsDead()) return;
        
        EnemyStatusEffects statusEffects = enemy.GetComponent<EnemyStatusEffects>();
        if (statusEffects == null)
        {
            statusEffects = enemy.gameObject.AddComponent<EnemyStatusEffects>();
            statusEffects.Initialize();
        }
        
        // Randomly apply one of: ice, poison, or slow
        int effectType = Random.Range(0, 3);
        switch (effectType)
        {
            case 0: // Ice/Freeze - stops all movement and attacks
                statusEffects.ApplyFreeze();
                break;
            case 1: // Poison - damage over time
                // Uses this attack's damage: 5 gives 1 per tick, and anything below 3 gives 0.
                statusEffects.ApplyPoison(damage / 3, 3f, 0.5f);
                break;
            case 2: // Slow - reduces movement speed
                statusEffects.ApplySlow(0.5f);
                break;
        }
    }
}
