/*
 * Implements a straight beam that damages every live enemy within a band in front of the given
 * position and shows a fading orange bar along it. The band reaches range * 3 from the origin and
 * extends 1.5 * beamWidth on either side of the aim line. The visual uses the same length and
 * starts at the origin. Each hit may roll a random status effect, start damage over time, or set
 * off a chain of lightning hops, and an optional second beam follows after 0.15 s. All delayed
 * work runs as coroutines on the PlayerAttack passed in.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeamAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    /// <summary>
    /// Sets both the damage band, which is 1.5 times this value on each side of the line, and the
    /// visual's vertical scale, which is twice it.
    /// </summary>
    private float beamWidth = 1f;
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();

    public BeamAttack(int damage, float range, float cooldown)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
    }

    /// <summary>
    /// A zero attackDirection hits nothing, because every dot product is then 0. It still draws a
    /// horizontal beam centred on the player, since Atan2(0, 0) is 0 and the offset vanishes.
    /// </summary>
    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // Create beam visual effect
        SpawnBeamVisual(playerPosition, attackDirection, attackComponent);

        // Deal damage to enemies in beam path
        DealBeamDamage(playerPosition, attackDirection, attackComponent);
        
        // Apply double hit special effect
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // Reuses the original position and direction, so the second beam fires where the first
            // did even if the player has moved or turned.
            attackComponent.StartCoroutine(DelayedDoubleHit(playerPosition, attackDirection, attackComponent, 0.15f));
        }
    }

    private System.Collections.IEnumerator DelayedDoubleHit(Vector3 position, Vector2 direction, PlayerAttack attackComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        SpawnBeamVisual(position, direction, attackComponent);
        DealBeamDamage(position, direction, attackComponent);
    }

    private void SpawnBeamVisual(Vector3 position, Vector2 direction, PlayerAttack attackComponent)
    {
        GameObject beam = new GameObject("Beam");
        SpriteRenderer spriteRenderer = beam.AddComponent<SpriteRenderer>();
        
        // Create a line-based beam effect
        spriteRenderer.color = new Color(1f, 0.5f, 0f, 0.8f); // Orange
        spriteRenderer.sortingOrder = 10;
        
        // Create beam sprite
        CreateBeamSprite(spriteRenderer);
        
        // Position and rotate beam
        float beamLength = range * 3f;
        // The sprite is 0.64 x 0.08 units at scale 1; it is stretched to beamLength, and drawn
        // 0.16 * beamWidth thick, far thinner than the 3 * beamWidth damage band.
        beam.transform.localScale = new Vector3(beamLength / spriteRenderer.sprite.bounds.size.x, beamWidth * 2f, 1f);
        
        // Rotating about z turns the sprite's long x axis onto the aim direction; for example,
        // direction (0, 1) gives 90 degrees.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        beam.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Offsetting the centre by half the length makes the beam start at the player instead of
        // straddling them. Normalising keeps that offset exact for a direction of any length.
        beam.transform.position = position + (Vector3)(direction.normalized * beamLength * 0.5f);
        
        // Fade out effect
        attackComponent.StartCoroutine(FadeOutBeam(beam, spriteRenderer, 0.3f));
    }

    /// <summary>
    /// Fades only the alpha over duration, and Color.Lerp clamps t so the last frame is fully
    /// transparent. Destruction is deferred to the end of the frame, so sr.sprite is still readable
    /// after the GameObject is queued, and the runtime texture and sprite are freed separately.
    /// </summary>
    private System.Collections.IEnumerator FadeOutBeam(GameObject beam, SpriteRenderer sr, float duration)
    {
        float elapsed = 0f;
        Color startColor = sr.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            sr.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }
        
        Object.Destroy(beam);
        Object.Destroy(sr.sprite.texture);
        Object.Destroy(sr.sprite);
    }

    /// <summary>
    /// Fills an 8-pixel-high strip with one flat orange, using beamSize as the row stride. The
    /// renderer tint multiplies it, giving about 0.64 alpha on screen.
    /// </summary>
    private void CreateBeamSprite(SpriteRenderer sr)
    {
        int beamSize = 64;
        Texture2D texture = new Texture2D(beamSize, beamSize / 8);
        Color[] pixels = new Color[beamSize * (beamSize / 8)];
        
        for (int y = 0; y < beamSize / 8; y++)
        {
            for (int x = 0; x < beamSize; x++)
            {
                pixels[y * beamSize + x] = new Color(1f, 0.5f, 0f, 0.8f);
            }
        }
        
        texture.SetPixels(pixels);
        texture.Apply();
        
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, beamSize, beamSize / 8), new Vector2(0.5f, 0.5f), 100);
        sr.sprite = sprite;
    }

    /// <summary>
    /// Tests each live enemy against three conditions: its 3D distance is at most range * 3, it
    /// lies in front, and its distance from the aim line is at most 1.5 * beamWidth. The reach test
    /// is radial, so the far end of the band is rounded. With range 2 and direction (1, 0), an
    /// enemy at (4, 1) is 4.12 away and 1 off the line, so it is hit; one at (5.9, 1.4) is 6.06
    /// away and is missed.
    /// </summary>
    private void DealBeamDamage(Vector3 attackPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        Enemy[] enemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        foreach (Enemy enemy in enemies)
        {
            if (enemy == null || enemy.IsDead()) continue;
            
            Vector3 enemyPos = enemy.transform.position;
            Vector3 toEnemy = enemyPos - attackPosition;
            
            // Check if enemy is within beam range and in the beam path
            if (toEnemy.magnitude <= range * 3f) // 3x range for beam length
            {
                // The Vector3 offset is converted to Vector2 here, so only x and y count for the
                // front test; a dot of exactly 0 counts as not in front.
                float dot = Vector2.Dot(attackDirection, toEnemy.normalized);
                if (dot > 0f) // In front of beam
                {
                    // Check if enemy is within beam width
                    Vector3 projection = attackDirection * Vector2.Dot(attackDirection, toEnemy);
                    Vector3 distanceFromBeam = toEnemy - projection;
                    
                    if (distanceFromBeam.magnitude <= beamWidth * 1.5f)
                    {
                        enemy.TakeDamage(damage);
                        
                        // Apply rainbow effect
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
                            // The tick amount is damage / 2 with integer division, fixed when the
                            // coroutine starts. For damage 7 that is 3 per tick, for up to six
                            // ticks.
                            attackComponent.StartCoroutine(ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
                        }
                        
                        // Apply chain lightning if enabled
                        if (specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
                        {
                            Vector3 hitPos = enemy.transform.position;
                            int chainDamage = damage / 2;
                            int maxChains = 4;
                            // Each enemy struck by the beam starts its own chain with a set
                            // holding only itself, so separate chains may strike the same enemy.
                            HashSet<Enemy> hitEnemies = new HashSet<Enemy> { enemy };
                            ChainLightning(hitPos, chainDamage, maxChains, hitEnemies, attackComponent);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each loop waits, then deals a tick, adding tickInterval to elapsed instead of measuring
    /// time, so 3 s at 0.5 s gives up to six ticks. It ends early once the enemy is dead or
    /// destroyed; the second check covers a death during the wait.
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
    /// Setters affect later beams only; a running lingering coroutine keeps the tick value it was
    /// started with.
    /// </summary>
    public int GetDamage() => damage;
    public void SetDamage(int value) => damage = value;

    public float GetRange() => range;
    public void SetRange(float value) => range = value;

    public float GetCooldown() => cooldown;
    public void SetCooldown(float value) => cooldown = value;
    
    /// <summary>
    /// Copies the list, so the caller's later edits do not reach this attack, and replaces the
    /// previous set entirely.
    /// </summary>
    public void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects)
    {
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }

    /// <summary>
    /// Changes both the damage band and the drawn thickness, starting with the next beam.
    /// </summary>
    public void SetBeamWidth(float width) => beamWidth = width;
    public float GetBeamWidth() => beamWidth;
    
    /// <summary>
    /// Picks the closest enemy within 3 units of position from all live enemies not in hitEnemies,
    /// using the sprite bounds centre when the sprite has size. It adds that enemy to hitEnemies,
    /// damages it, draws a bolt, and calls itself from the target's transform position with damage
    /// halved (integer) and one hop fewer. Starting from attack damage 9, the hops deal 4, 2, 1 and
    /// 0. The chain ends after four hops or when no enemy is in reach, and a hop still lands when
    /// its damage is 0.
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
            hitEnemies.Add(closestEnemy);
            // Adding to hitEnemies before recursing keeps the next hop from returning to this
            // enemy.
            closestEnemy.TakeDamage(damage);
            
            // Visual lightning effect
            CreateLightningEffect(position, closestEnemy.transform.position);
            
            // Chain to next enemy
            ChainLightning(closestEnemy.transform.position, damage / 2, maxChains - 1, hitEnemies, attackComponent);
        }
    }
    
    /// <summary>
    /// Draws a yellow two-point line from the previous position to the target, at order 100 so it
    /// shows above the beam. The line and its material are removed after 0.2 s.
    /// </summary>
    private void CreateLightningEffect(Vector3 start, Vector3 end)
    {
        GameObject lightning = new GameObject("Lightning");
        LineRenderer lr = lightning.AddComponent<LineRenderer>();
        // A new material is created per bolt and is destroyed when the object is.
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
    /// An existing EnemyStatusEffects is reused without calling Initialize again; a new one is
    /// initialised before use. Random.Range(0, 3) returns 0, 1 or 2 with equal chance.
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
                // Integer division: damage 10 gives 3, and damage under 3 gives 0.
                int poisonDamage = damage / 3; // 1/3 of attack damage per tick
                statusEffects.ApplyPoison(poisonDamage, 3f, 0.5f); // 3 seconds, damage every 0.5 seconds
                break;
            case 2: // Slow
                statusEffects.ApplySlow(0.5f); // 50% slow
                break;
        }
    }
}
