/*
 * Performs a melee punch. PerformAttack spawns a visual that slides forward and, in the same
 * frame, damages each enemy collider whose center is within range and in front of the attack
 * direction. Upgrades set through ApplySpecialEffects add a second punch 0.15 s later at the same
 * spot, lifesteal smoke, random status effects, damage over time and chain lightning. Coroutines
 * run on the PlayerAttack passed in, since this class is not a component. The public static
 * ApplyLingeringDamage and ChainLightning can also be started by other attack types.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PunchAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    /// <summary>
    /// When null, a sprite-based fallback is built instead, and MoveAndDestroyEffect later destroys
    /// its sprite and texture.
    /// </summary>
    private GameObject punchEffectPrefab;
    /// <summary>
    /// A uniform scale that replaces the prefab's own scale on every spawned effect.
    /// </summary>
    private float punchEffectSize;

    // Upgrade State
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();

    public PunchAttack(int damage, float range, float cooldown, GameObject punchEffectPrefab, float punchEffectSize)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
        this.punchEffectPrefab = punchEffectPrefab;
        this.punchEffectSize = punchEffectSize;
    }

    /// <summary>
    /// Position and direction are captured at the call, so a double hit lands where the first punch
    /// was thrown even if the player has moved since.
    /// </summary>
    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // Spawn punch effect
        SpawnPunchEffect(playerPosition, attackDirection, attackComponent);

        // Deal damage
        DealDamage(playerPosition, attackDirection, attackComponent);
        
        // Handle double hit for punch
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // Spawn another punch effect and deal damage again after a short delay
            attackComponent.StartCoroutine(DelayedDoubleHit(playerPosition, attackDirection, attackComponent, 0.15f));
        }
    }

    private GameObject SpawnPunchEffect(Vector3 position, Vector2 direction, PlayerAttack attackComponent)
    {
        GameObject effect;
        
        if (punchEffectPrefab != null)
        {
            effect = Object.Instantiate(punchEffectPrefab, position, Quaternion.identity);
        }
        else
        {
            // Create a simple visual effect if no prefab
            effect = new GameObject("PunchEffect");
            SpriteRenderer sr = effect.AddComponent<SpriteRenderer>();
            sr.color = Color.yellow;
            sr.sortingOrder = 10;
            // MoveAndDestroyEffect later reads the sprite this leaves on the renderer and destroys
            // it with its texture, so the fallback must carry a sprite by then.
            attackComponent.CreateEffectSprite(sr);
        }

        effect.transform.localScale = Vector3.one * punchEffectSize;
        // Set again after Instantiate because the fallback object is created at the origin.
        effect.transform.position = position;
        
        // Rotate effect to face attack direction
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Atan2 gives the angle in degrees about the z axis. For example, direction (0, 1) gives
        // 90°, so the effect faces up.
        effect.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        
        // Move the effect in the attack direction
        attackComponent.StartCoroutine(MoveAndDestroyEffect(effect, direction, position));

        return effect;
    }

    /// <summary>
    /// Slides the effect 60% of range over 0.15 s, so range 2 moves it 1.2 units. Range is read
    /// when the coroutine starts, so SetRange only affects later punches.
    /// </summary>
    private IEnumerator MoveAndDestroyEffect(GameObject effect, Vector2 direction, Vector3 startPosition)
    {
        // Move the punch effect in the attack direction
        float moveDistance = range * 0.6f;
        float moveDuration = 0.15f;
        float moveElapsed = 0f;
        
        while (moveElapsed < moveDuration)
        {
            moveElapsed += Time.deltaTime;
            float moveT = moveElapsed / moveDuration;
            effect.transform.position = startPosition + (Vector3)(direction * moveDistance * moveT);
            yield return null;
        }
        
        // Destroy effect
        Object.Destroy(effect);
        // Object.Destroy takes effect at the end of the frame, so the effect's SpriteRenderer can
        // still be read in the lines below.
        if (punchEffectPrefab == null)
        {
            // The fallback's texture and sprite were made for this effect alone.
            Sprite sprite = effect.GetComponent<SpriteRenderer>().sprite;
            Object.Destroy(sprite.texture);
            Object.Destroy(sprite);
        }
    }

    private void DealDamage(Vector3 attackPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // The overlap returns colliders that merely touch the circle. The center-distance check
        // below drops any whose bounds center lies outside range.
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(attackPosition, range);
        
        foreach (Collider2D col in hitColliders)
        {
            Enemy enemy = col.GetComponent<Enemy>();
            if (enemy != null && !enemy.IsDead())
            {
                // Use enemy center position for direction check (better accuracy)
                Vector3 enemyCenter = col.bounds.center;
                Vector3 attackToEnemy = enemyCenter - attackPosition;
                float distance = attackToEnemy.magnitude;
                
                // Only hit enemies within range
                if (distance > range)
                    continue;
                
                // Check if enemy is in attack direction
                Vector2 enemyDirection = attackToEnemy.normalized;
                
                // If enemy is very close (within 0.01 units), always hit regardless of direction
                if (distance < 0.01f)
                {
                    // Within 0.01 units the direction to the enemy is too short to trust, so the
                    // facing test is skipped. This hit gets base damage and lingering damage only,
                    // none of the other upgrades.
                    enemy.TakeDamage(damage);
                    
                    // Apply lingering damage for point-blank hits
                    if (specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
                    {
                        attackComponent.StartCoroutine(ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
                    }
                    continue;
                }
                
                // Check direction with dot product
                float dot = Vector2.Dot(attackDirection, enemyDirection);
                // Only the sign of the dot product matters, so attackDirection need not be unit
                // length. An enemy exactly to the side gives a dot of 0 and is missed.
                if (dot > 0f) // Hit if enemy is in front (within 90° of the attack direction)
                {
                    enemy.TakeDamage(damage);
                    
                    // Apply special effects
                    
                    // Apply lifesteal - smoke effect
                    if (specialEffects.Contains(UpgradeSystem.UpgradeType.Lifesteal))
                    {
                        // The smoke is centered on the enemy's collider bounds.
                        CreateLifestealSmoke(enemyCenter, attackComponent);
                    }
                    
                    // Apply rainbow effect - random status effect
                    if (specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
                    {
                        if (Random.value < 0.5f) // 50% chance
                        {
                            ApplyRainbowEffect(enemy, attackComponent);
                        }
                    }
                    
                    // Apply lingering damage
                    if (specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
                    {
                        attackComponent.StartCoroutine(ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
                    }
                    
                    // Apply chain lightning
                    if (specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
                    {
                        // For example, damage 20 gives links of 10, 5, 2 and 1 across at most four
                        // enemies.
                        int chainDamage = damage / 2;
                        int maxChains = 4;
                        HashSet<Enemy> hitEnemies = new HashSet<Enemy>();
                        // Seeding the struck enemy starts the chain at its center without letting
                        // the chain strike it again.
                        hitEnemies.Add(enemy);
                        
                        // Start chain lightning
                        ChainLightning(enemyCenter, chainDamage, maxChains, hitEnemies, attackComponent);
                    }
                }
            }
        }
    }

    private IEnumerator DelayedDoubleHit(Vector3 position, Vector2 direction, PlayerAttack attackComponent, float delay)
    {
        // WaitForSeconds uses scaled time, so a slowed or paused timeScale delays the second punch
        // as well.
        yield return new WaitForSeconds(delay);
        
        // Spawn punch effect again
        SpawnPunchEffect(position, direction, attackComponent);
        
        // Deal damage again (double hit)
        DealDamage(position, direction, attackComponent);
    }

    /// <summary>
    /// Deals damagePerTick every tickInterval while elapsed stays under duration, so 3 s at 0.5 s
    /// gives six ticks. Damage 7 halved gives 3 per tick, 18 in total, and damage 1 gives 0 per
    /// tick. The checks end the loop early once the enemy is destroyed or dead.
    /// </summary>
    public static IEnumerator ApplyLingeringDamage(Enemy enemy, int damagePerTick, float duration, float tickInterval)
    {
        float elapsed = 0f;
        while (elapsed < duration && enemy != null && !enemy.IsDead())
        {
            yield return new WaitForSeconds(tickInterval);
            elapsed += tickInterval;
            if (enemy != null && !enemy.IsDead())
            {
                enemy.TakeDamage(damagePerTick);
            }
        }
    }

    public int GetDamage()
    {
        return damage;
    }
    
    /// <summary>
    /// Damage is read at each hit, so a change also alters the halved and third values that later
    /// hits pass to lingering damage, chain lightning and poison.
    /// </summary>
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
        // Copying means later changes to the caller's list have no effect until this method is
        // called again.
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }
    
    /// <summary>
    /// Emits one burst of 25 particles at time zero with no steady emission. They live 0.8 s and
    /// the object is destroyed at 1 s, after the last particle has faded.
    /// </summary>
    private void CreateLifestealSmoke(Vector3 position, PlayerAttack attackComponent)
    {
        // Create red smoke effect
        GameObject smokeObj = new GameObject("LifestealSmoke");
        smokeObj.transform.position = position;
        ParticleSystem ps = smokeObj.AddComponent<ParticleSystem>();
        
        var main = ps.main;
        main.startLifetime = 0.8f;
        main.startSpeed = 1.5f;
        main.startColor = new Color(1f, 0.2f, 0.2f, 0.9f);
        main.maxParticles = 25;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        
        var emission = ps.emission;
        emission.rateOverTime = 0;
        emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, 25) });
        
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 0.4f;
        
        var velocityOverLifetime = ps.velocityOverLifetime;
        velocityOverLifetime.enabled = true;
        velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
        velocityOverLifetime.radial = new ParticleSystem.MinMaxCurve(1.2f);
        
        var sizeOverLifetime = ps.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        // Size grows from 0.6 to 1.8 times the start size while the gradient below fades alpha
        // from 0.9 to 0.
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 1.8f)));
        
        var colorOverLifetime = ps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { 
                new GradientColorKey(new Color(1f, 0.2f, 0.2f), 0f), 
                new GradientColorKey(new Color(0.5f, 0f, 0f), 1f) 
            },
            new GradientAlphaKey[] { 
                new GradientAlphaKey(0.9f, 0f), 
                new GradientAlphaKey(0f, 1f) 
            }
        );
        colorOverLifetime.color = gradient;
        
        Object.Destroy(smokeObj, 1f);
    }
    
    private void ApplyRainbowEffect(Enemy enemy, PlayerAttack attackComponent)
    {
        if (enemy == null || enemy.IsDead()) return;
        
        // The component is added and initialized on first use, so later rainbow hits reuse the
        // same one.
        EnemyStatusEffects statusEffects = enemy.GetComponent<EnemyStatusEffects>();
        if (statusEffects == null)
        {
            statusEffects = enemy.gameObject.AddComponent<EnemyStatusEffects>();
            statusEffects.Initialize();
        }
        
        // Randomly apply one of: ice, poison, or slow
        int effectType = Random.Range(0, 3);
        // Random.Range with ints excludes 3, giving equal odds of 0, 1 or 2. Poison ticks for a
        // third of the punch damage, so 10 gives 3.
        switch (effectType)
        {
            case 0: // Ice/Freeze - stops all movement and attacks
                statusEffects.ApplyFreeze();
                break;
            case 1: // Poison - damage over time
                statusEffects.ApplyPoison(damage / 3, 3f, 0.5f);
                break;
            case 2: // Slow - reduces movement speed
                statusEffects.ApplySlow(0.5f);
                break;
        }
    }
    
    /// <summary>
    /// Each step picks the nearest living enemy not in hitEnemies within 3 units, measured to its
    /// sprite bounds center when it has a SpriteRenderer with nonzero size, and to its transform
    /// otherwise. It damages that enemy, draws a bolt from position and recurses from the enemy's
    /// transform with half the damage and one link fewer. The shared set stops any enemy from being
    /// struck twice in one chain, and the chain ends at zero links or when no enemy is in range.
    /// </summary>
    public static void ChainLightning(Vector3 position, int damage, int maxChains, HashSet<Enemy> hitEnemies, PlayerAttack attackComponent)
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
            CreateLightningEffect(position, closestEnemy.transform.position);
            // Continue chain
            ChainLightning(closestEnemy.transform.position, damage / 2, maxChains - 1, hitEnemies, attackComponent);
        }
    }
    
    private static void CreateLightningEffect(Vector3 start, Vector3 end)
    {
        GameObject lightningObj = new GameObject("Lightning");
        LineRenderer lr = lightningObj.AddComponent<LineRenderer>();
        Material material = new Material(Shader.Find("Sprites/Default"));
        lr.material = material;
        Color lightningColor = new Color(1f, 1f, 0.5f, 1f);
        lr.startColor = lightningColor;
        lr.endColor = lightningColor;
        lr.startWidth = 0.1f;
        lr.endWidth = 0.05f;
        lr.positionCount = 2;
        lr.useWorldSpace = true;
        // Order 100 draws the bolt over the punch fallback sprite at order 10 when both share a
        // sorting layer.
        lr.sortingOrder = 100;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        
        Object.Destroy(lightningObj, 0.2f);
        Object.Destroy(material, 0.2f);
    }
}
