/*
 * Implements an attack that damages every live enemy within a radius of the given position and
 * shows a fading purple disc there. PerformAttack first spawns the disc and then applies damage,
 * and each hit can trigger the upgrade effects held in specialEffects: a random status effect,
 * damage over time, or a chain of lightning hops. All delayed work runs as a coroutine on the
 * PlayerAttack passed in, so it lasts only as long as that component keeps running coroutines.
 * This includes the disc animation, the optional second hit and the lingering ticks. Damage and
 * range are read at the moment of each attack, so setter changes apply from the next hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    /// <summary>
    /// Starts empty so the Contains checks work before ApplySpecialEffects is ever called. The
    /// upgrade set is replaced as a whole, never merged.
    /// </summary>
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();

    public AreaAttack(int damage, float range, float cooldown)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
    }

    /// <summary>
    /// attackDirection is not read here; the area is centred on playerPosition alone.
    /// </summary>
    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // Create visual effect
        SpawnAreaEffect(playerPosition, attackComponent);

        // Deal damage to all enemies in range
        DealAreaDamage(playerPosition, attackComponent);

        // Apply double hit special effect
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // The coroutine captures playerPosition, so the second hit lands where the player
            // stood 0.15 s earlier, not where they are now. It runs every other on-hit upgrade
            // again but cannot start a third hit, since it does not come back through
            // PerformAttack.
            attackComponent.StartCoroutine(DelayedDoubleHit(playerPosition, attackComponent, 0.15f));
        }
    }

    private System.Collections.IEnumerator DelayedDoubleHit(Vector3 position, PlayerAttack attackComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        SpawnAreaEffect(position, attackComponent);
        DealAreaDamage(position, attackComponent);
    }

    private void SpawnAreaEffect(Vector3 position, PlayerAttack attackComponent)
    {
        GameObject areaEffect = new GameObject("AreaEffect");
        // The renderer tint multiplies the texture colour, and both are purple at half alpha, so
        // the disc shows at about 0.25 alpha. Order 10 draws it above sprites at order 0, and the
        // lightning line uses 100 to show above the disc.
        SpriteRenderer spriteRenderer = areaEffect.AddComponent<SpriteRenderer>();
        
        // Create a circular indicator
        spriteRenderer.color = new Color(1f, 0f, 1f, 0.5f); // Purple
        spriteRenderer.sortingOrder = 10;
        
        // Create circle sprite
        CreateAreaSprite(spriteRenderer);
        
        areaEffect.transform.position = position;
        // The generated disc is one unit across at scale 1, so a scale of range * 2 draws the true
        // 2 * range damage diameter.
        areaEffect.transform.localScale = Vector3.one * range * 2f;
        
        // The animation reads its starting scale from the transform, so the range-based scale must
        // be assigned before this call.
        attackComponent.StartCoroutine(AnimateAreaEffect(areaEffect));
    }

    /// <summary>
    /// Draws a 64 by 64 texture in which pixels within 30 of the point (32, 32) are purple at half
    /// alpha and the rest are clear. For example, (62, 32) is 30 away and filled, while (63, 32) is
    /// 31 away and clear.
    /// </summary>
    private void CreateAreaSprite(SpriteRenderer sr)
    {
        int circleSize = 64;
        Texture2D texture = new Texture2D(circleSize, circleSize);
        Color[] pixels = new Color[circleSize * circleSize];
        Vector2 center = new Vector2(circleSize / 2f, circleSize / 2f);
        // The two-pixel margin keeps the disc off the texture edge, and its 60-pixel diameter is
        // reused as pixels per unit below.
        float radius = circleSize / 2f - 2f;
        
        for (int y = 0; y < circleSize; y++)
        {
            for (int x = 0; x < circleSize; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                if (dist <= radius)
                {
                    // Index y * 64 + x fills whole rows from the bottom row up, the layout
                    // SetPixels expects.
                    pixels[y * circleSize + x] = new Color(1f, 0f, 1f, 0.5f);
                }
                else
                {
                    pixels[y * circleSize + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(pixels);
        // Apply uploads the pixel array to the GPU; without it the sprite would not show the drawn
        // disc.
        texture.Apply();
        
        // A new texture and sprite are built on every spawn, so each attack allocates a 64x64
        // texture.
        // Pixels per unit equal to the disc diameter make the disc exactly one unit across.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, circleSize, circleSize), new Vector2(0.5f, 0.5f), radius * 2f);
        sr.sprite = sprite;
    }

    /// <summary>
    /// Over 0.3 s the disc grows to 1.2 times its starting scale while its alpha falls to zero.
    /// With range 2 the diameter goes from 4 to 4.8 world units.
    /// </summary>
    private System.Collections.IEnumerator AnimateAreaEffect(GameObject effect)
    {
        // Expand and fade out
        float duration = 0.3f;
        float elapsed = 0f;
        Vector3 startScale = effect.transform.localScale;
        Vector3 endScale = startScale * 1.2f;
        SpriteRenderer sr = effect.GetComponent<SpriteRenderer>();
        Color startColor = sr.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t passes 1 on the last frame, but Vector3.Lerp and Color.Lerp clamp it, so that
            // frame shows exactly the end state.
            float t = elapsed / duration;
            effect.transform.localScale = Vector3.Lerp(startScale, endScale, t);
            sr.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }
        
        // Object.Destroy is deferred to the end of the frame, so sr.sprite can still be read after
        // the GameObject is queued. The runtime texture and sprite are not owned by the
        // GameObject, so they are destroyed separately.
        Object.Destroy(effect);
        Object.Destroy(sr.sprite.texture);
        Object.Destroy(sr.sprite);
    }

    /// <summary>
    /// Scans every Enemy in the scene on each call and hits those whose 3D distance to
    /// attackPosition is at most range, inclusive. With range 2, an enemy at offset (1.5, 1.5) is
    /// about 2.12 away and is missed. Upgrade effects are rolled or started separately for each
    /// enemy hit.
    /// </summary>
    private void DealAreaDamage(Vector3 attackPosition, PlayerAttack attackComponent)
    {
        Enemy[] enemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        foreach (Enemy enemy in enemies)
        {
            // An enemy killed earlier in this same loop, for instance by a chain lightning hop, is
            // skipped by IsDead; Unity's null check catches destroyed ones.
            if (enemy == null || enemy.IsDead()) continue;
            
            float distance = Vector3.Distance(attackPosition, enemy.transform.position);
            if (distance <= range)
            {
                enemy.TakeDamage(damage);
                
                // Apply rainbow effect (random status effect: freeze, poison, or slow)
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
                {
                    if (Random.value < 0.5f) // 50% chance
                    {
                        ApplyRainbowEffect(enemy, attackComponent);
                    }
                }
                
                // Apply lingering damage if enabled
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
                {
                    // damage / 2 is integer division taken now, so damage 5 gives 2 per tick and
                    // damage 1 gives 0. Later SetDamage calls do not change a tick already
                    // running.
                    attackComponent.StartCoroutine(ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
                }
                
                // Apply chain lightning if enabled
                if (specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
                {
                    Vector3 enemyPos = enemy.transform.position;
                    int chainDamage = damage / 2;
                    int maxChains = 4;
                    // Each primary target starts its own chain with a fresh set holding only
                    // itself. As a result, chains from different targets can strike the same
                    // enemy, including another primary target.
                    HashSet<Enemy> hitEnemies = new HashSet<Enemy> { enemy };
                    ChainLightning(enemyPos, chainDamage, maxChains, hitEnemies, attackComponent);
                }
            }
        }
    }

    /// <summary>
    /// Waits first, then hits, and counts elapsed in tickInterval steps rather than real time, so 3
    /// s at 0.5 s deals at most six ticks. It stops early once the enemy is dead or destroyed. The
    /// check after the wait is needed because the enemy may die during it.
    /// </summary>
    private System.Collections.IEnumerator ApplyLingeringDamage(Enemy enemy, int damagePerTick, float duration, float tickInterval)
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

    /// <summary>
    /// The setters change what later attacks use; effects already running keep the values they were
    /// started with.
    /// </summary>
    public int GetDamage() => damage;
    public void SetDamage(int value) => damage = value;

    public float GetRange() => range;
    public void SetRange(float value) => range = value;

    public float GetCooldown() => cooldown;
    public void SetCooldown(float value) => cooldown = value;
    
    /// <summary>
    /// Copies the list, so later edits to the caller's list do not change this attack, and replaces
    /// the previous set entirely.
    /// </summary>
    public void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects)
    {
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }
    
    /// <summary>
    /// Recursively jumps from position to the closest live, not yet hit enemy within 3 units,
    /// measured to its sprite bounds centre when the sprite has a non-zero size. Each hop marks the
    /// target in hitEnemies, deals the current damage and draws a bolt. It then recurses from the
    /// target's transform position with half the damage (integer division) and one hop fewer. With
    /// attack damage 20 the hops deal 10, 5, 2 and 1, and the chain ends early when no enemy is in
    /// reach.
    /// </summary>
    private void ChainLightning(Vector3 position, int damage, int maxChains, HashSet<Enemy> hitEnemies, PlayerAttack attackComponent)
    {
        if (maxChains <= 0) return;
        
        Enemy[] nearbyEnemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Enemy closestEnemy = null;
        float closestDistance = float.MaxValue;
        float chainRange = 3f; // Chain range for lightning
        
        foreach (Enemy enemy in nearbyEnemies)
        {
            if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy)) continue;
            
            // Use enemy center (renderer bounds) instead of transform position for more accurate distance
            Vector3 enemyCenter = enemy.transform.position;
            SpriteRenderer enemySprite = enemy.GetComponent<SpriteRenderer>();
            if (enemySprite != null)
            {
                Vector3 boundsCenter = enemySprite.bounds.center;
                if (enemySprite.bounds.size.magnitude > 0f)
                {
                    enemyCenter = boundsCenter;
                }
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
            // Marking the target before recursing keeps the next hop from coming back to it.
            hitEnemies.Add(closestEnemy);
            closestEnemy.TakeDamage(damage);
            
            // Visual lightning effect
            CreateLightningEffect(position, closestEnemy.transform.position);
            
            // Chain to next enemy
            ChainLightning(closestEnemy.transform.position, damage / 2, maxChains - 1, hitEnemies, attackComponent);
        }
    }
    
    /// <summary>
    /// Draws a yellow line tapering from 0.1 to 0.05 wide, at order 100 above the area disc, and
    /// removes it after 0.2 s.
    /// </summary>
    private void CreateLightningEffect(Vector3 start, Vector3 end)
    {
        GameObject lightning = new GameObject("Lightning");
        LineRenderer lr = lightning.AddComponent<LineRenderer>();
        // A new material is created for every bolt and is destroyed with the GameObject.
        Material material = new Material(Shader.Find("Sprites/Default"));
        lr.material = material;
        Color lightningColor = new Color(1f, 1f, 0.5f, 1f); // Yellow lightning
        lr.startColor = lightningColor;
        lr.endColor = lightningColor;
        lr.startWidth = 0.1f;
        lr.endWidth = 0.05f;
        lr.positionCount = 2;
        lr.useWorldSpace = true;
        lr.sortingOrder = 100;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        
        Object.Destroy(lightning, 0.2f);
        Object.Destroy(material, 0.2f);
    }
    
    /// <summary>
    /// Only a newly added EnemyStatusEffects is initialised; an existing one keeps its state.
    /// Random.Range with integer bounds excludes 3, so each of the three effects has an equal
    /// chance.
    /// </summary>
    private void ApplyRainbowEffect(Enemy enemy, PlayerAttack attackComponent)
    {
        if (enemy == null || enemy.IsDead()) return;
        
        // Get or add EnemyStatusEffects component
        EnemyStatusEffects statusEffects = enemy.GetComponent<EnemyStatusEffects>();
        if (statusEffects == null)
        {
            statusEffects = enemy.gameObject.AddComponent<EnemyStatusEffects>();
            statusEffects.Initialize();
        }
        
        // Randomly choose one of the three effects
        int effectChoice = Random.Range(0, 3);
        switch (effectChoice)
        {
            case 0: // Freeze
                statusEffects.ApplyFreeze();
                break;
            case 1: // Poison
                // Integer division: damage 10 gives 3 per tick, and any damage below 3 gives 0.
                int poisonDamage = damage / 3; // 1/3 of attack damage per tick
                statusEffects.ApplyPoison(poisonDamage, 3f, 0.5f); // 3 seconds, damage every 0.5 seconds
                break;
            case 2: // Slow
                statusEffects.ApplySlow(0.5f); // 50% slow
                break;
        }
    }
}
