/*
 * Implements a ranged attack that fires one projectile at the nearest live enemy, or along the
 * given direction when no enemy is alive. PerformAttack picks a direction and calls
 * ShootProjectile. ShootProjectile builds or instantiates the projectile, adds glow and trail
 * children, and hands damage, speed, range and the upgrade list to a Projectile component. Sprites
 * created for a shot collect in shotSprites while that shot is built, then pass to its Projectile
 * before the list is cleared, so the building steps must run before that hand-off. An optional
 * second shot re-aims after a short delay through a coroutine on the PlayerAttack.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoAimAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    /// <summary>
    /// Optional. When null, every shot is assembled from code with generated sprites and a trigger
    /// collider.
    /// </summary>
    private GameObject projectilePrefab;
    /// <summary>
    /// Passed to every Projectile; nothing in this class changes it.
    /// </summary>
    private float projectileSpeed = 10f;
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();
    // The sprites made for the shot being fired, handed to its Projectile to destroy with it.
    private List<Sprite> shotSprites = new List<Sprite>();

    public AutoAimAttack(int damage, float range, float cooldown, GameObject projectilePrefab = null)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
        this.projectilePrefab = projectilePrefab;
    }

    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // Find nearest enemy
        Enemy nearestEnemy = FindNearestEnemy(playerPosition);
        
        Vector2 direction;
        if (nearestEnemy != null)
        {
            // Aim at nearest enemy - use center of enemy sprite bounds for better aiming
            Vector3 enemyCenter = nearestEnemy.transform.position;
            // The bounds centre is used only when the sprite has a non-zero size; otherwise the
            // shot aims at the transform position.
            SpriteRenderer enemySprite = nearestEnemy.GetComponent<SpriteRenderer>();
            if (enemySprite != null)
            {
                Vector3 boundsCenter = enemySprite.bounds.center;
                if (enemySprite.bounds.size.magnitude > 0f)
                {
                    enemyCenter = boundsCenter;
                }
            }
            direction = (enemyCenter - playerPosition).normalized;
        }
        else if (attackDirection.magnitude > 0.1f)
        {
            // Fallback to aim direction
            direction = attackDirection;
        }
        else
        {
            // Fallback to right
            direction = Vector2.right;
        }

        ShootProjectile(playerPosition, direction, attackComponent);
        
        // Apply double hit special effect
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // The delayed shot starts from the position captured now, not from where the player is
            // later.
            attackComponent.StartCoroutine(DelayedDoubleHit(playerPosition, direction, attackComponent, 0.15f));
        }
    }

    /// <summary>
    /// Re-targets after the delay because the first target may have died or moved. Unlike the first
    /// shot, it aims at the transform position, and it keeps the first direction if no enemy is
    /// left.
    /// </summary>
    private System.Collections.IEnumerator DelayedDoubleHit(Vector3 position, Vector2 direction, PlayerAttack attackComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Find nearest enemy again for second shot
        Enemy nearestEnemy = FindNearestEnemy(position);
        Vector2 newDirection;
        if (nearestEnemy != null)
        {
            newDirection = (nearestEnemy.transform.position - position).normalized;
        }
        else
        {
            newDirection = direction;
        }
        ShootProjectile(position, newDirection, attackComponent);
    }

    /// <summary>
    /// Returns the live enemy with the smallest 3D distance, or null when none is alive. On equal
    /// distances the one found first wins, since the comparison is strict.
    /// </summary>
    private Enemy FindNearestEnemy(Vector3 position)
    {
        Enemy[] enemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Enemy nearest = null;
        float nearestDistance = float.MaxValue;

        foreach (Enemy enemy in enemies)
        {
            if (enemy == null || enemy.IsDead()) continue;
            
            float distance = Vector3.Distance(position, enemy.transform.position);
            if (distance < nearestDistance)
            {
                nearest = enemy;
                nearestDistance = distance;
            }
        }

        return nearest;
    }

    /// <summary>
    /// Builds the object, then adds glow and trail children, then configures the Projectile. The
    /// glow and trail are added to prefab instances as well as to the default projectile.
    /// </summary>
    private void ShootProjectile(Vector3 position, Vector2 direction, PlayerAttack attackComponent)
    {
        GameObject projectile;
        if (projectilePrefab != null)
        {
            // The position, scale and rotation set after this branch override the prefab's own
            // transform values.
            projectile = Object.Instantiate(projectilePrefab, position, Quaternion.identity);
        }
        else
        {
            // Create default cyan projectile
            projectile = new GameObject("Projectile");
            SpriteRenderer sr = projectile.AddComponent<SpriteRenderer>();
            sr.color = new Color(0f, 1f, 1f, 1f); // Cyan
            sr.sortingOrder = 10;
            CreateProjectileSprite(sr);
            // A trigger collider lets the shot pass through instead of colliding physically. At
            // the 1.5 scale set below, its 0.3 radius covers 0.45 world units.
            CircleCollider2D collider = projectile.AddComponent<CircleCollider2D>();
            collider.radius = 0.3f;
            collider.isTrigger = true;
        }

        projectile.transform.position = position;
        // At 100 pixels per unit the 24-pixel core sprite is 0.24 units wide, so this scale makes
        // it 0.36 units; the children inherit the factor.
        projectile.transform.localScale = Vector3.one * 1.5f;
        projectile.transform.rotation = Quaternion.identity; // Keep sparkle facing upward
        
        // Add glow effect
        CreateGlowEffect(projectile);
        
        // Add trail effect for more boldness
        CreateTrailEffect(projectile, direction);

        // A prefab may already carry a Projectile; one is added only when missing, so Initialize
        // always has a target.
        Projectile proj = projectile.GetComponent<Projectile>();
        if (proj == null)
        {
            proj = projectile.AddComponent<Projectile>();
        }

        // damage and range are passed by value, so later setter calls affect only later shots.
        // This class never edits specialEffects in place; it only swaps in a new copy.
        proj.Initialize(damage, direction, projectileSpeed, range, specialEffects);
        // Must follow the sprite-building calls above so this shot's sprites are all collected:
        // two for a prefab, three for the default projectile. The Clear keeps them from being
        // handed to the next shot as well.
        proj.madeSprites.AddRange(shotSprites);
        shotSprites.Clear();
    }
    
    /// <summary>
    /// Adds a child ring glow covering pixels between radius 8 and about 10.9 of a 24-pixel
    /// texture. Its alpha falls linearly from 0.6 at the inner edge to 0 at the outer edge; at
    /// distance 9.45, midway, alpha is 0.3.
    /// </summary>
    private void CreateGlowEffect(GameObject parent)
    {
        // Create a glow/aura around the projectile
        GameObject glow = new GameObject("Glow");
        glow.transform.SetParent(parent.transform);
        glow.transform.localPosition = Vector3.zero;
        // Combined with the parent's 1.5 scale, this shows the 0.24-unit sprite about 0.47 units
        // wide.
        glow.transform.localScale = Vector3.one * 1.3f; // Larger glow
        glow.transform.rotation = Quaternion.identity; // Keep sparkle facing upward
        
        SpriteRenderer glowSr = glow.AddComponent<SpriteRenderer>();
        glowSr.color = new Color(0.3f, 0.8f, 1f, 0.6f); // Brighter cyan with transparency
        // Orders 8 here and 7 for the trail place both under the default projectile's order 10. A
        // prefab's renderer keeps whatever order it has.
        glowSr.sortingOrder = 8; // Behind main projectile
        
        // Create circular glow sprite
        int circleSize = 24;
        Texture2D glowTexture = new Texture2D(circleSize, circleSize);
        Color[] pixels = new Color[circleSize * circleSize];
        Vector2 center = new Vector2(circleSize / 2f, circleSize / 2f);
        float radius = circleSize / 2.2f; // Larger than main projectile
        float innerRadius = circleSize / 3f;
        
        for (int y = 0; y < circleSize; y++)
        {
            for (int x = 0; x < circleSize; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                if (dist <= radius && dist >= innerRadius)
                {
                    float alpha = (1f - ((dist - innerRadius) / (radius - innerRadius))) * 0.6f;
                    pixels[y * circleSize + x] = new Color(0.3f, 0.8f, 1f, alpha);
                }
                else
                {
                    pixels[y * circleSize + x] = Color.clear;
                }
            }
        }
        
        glowTexture.SetPixels(pixels);
        glowTexture.Apply();
        
        Sprite glowSprite = Sprite.Create(glowTexture, new Rect(0, 0, circleSize, circleSize), new Vector2(0.5f, 0.5f), 100);
        glowSr.sprite = glowSprite;
        shotSprites.Add(glowSprite);
    }
    
    /// <summary>
    /// Adds a small soft dot offset against the launch direction. localPosition is in the parent's
    /// space, so with a unit direction it sits 0.3 world units behind the centre. Its sprite fades
    /// from alpha 0.4 at the centre to 0 at radius 4 of the 12-pixel texture.
    /// </summary>
    private void CreateTrailEffect(GameObject parent, Vector2 direction)
    {
        // Create trailing effect behind projectile
        GameObject trail = new GameObject("Trail");
        trail.transform.SetParent(parent.transform);
        trail.transform.localPosition = -direction * 0.2f; // Slightly behind
        trail.transform.localScale = Vector3.one * 0.6f; // Smaller trail
        trail.transform.rotation = Quaternion.identity; // Keep sparkle facing upward
        
        SpriteRenderer trailSr = trail.AddComponent<SpriteRenderer>();
        trailSr.color = new Color(0.2f, 0.6f, 1f, 0.4f); // Darker cyan with lower alpha
        trailSr.sortingOrder = 7; // Behind glow
        
        // Create small circular trail sprite
        int circleSize = 12;
        Texture2D trailTexture = new Texture2D(circleSize, circleSize);
        Color[] pixels = new Color[circleSize * circleSize];
        Vector2 center = new Vector2(circleSize / 2f, circleSize / 2f);
        float radius = circleSize / 3f;
        
        for (int y = 0; y < circleSize; y++)
        {
            for (int x = 0; x < circleSize; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                if (dist <= radius)
                {
                    float alpha = (1f - (dist / radius)) * 0.4f;
                    pixels[y * circleSize + x] = new Color(0.2f, 0.6f, 1f, alpha);
                }
                else
                {
                    pixels[y * circleSize + x] = Color.clear;
                }
            }
        }
        
        trailTexture.SetPixels(pixels);
        trailTexture.Apply();
        
        Sprite trailSprite = Sprite.Create(trailTexture, new Rect(0, 0, circleSize, circleSize), new Vector2(0.5f, 0.5f), 100);
        trailSr.sprite = trailSprite;
        shotSprites.Add(trailSprite);
    }

    /// <summary>
    /// Fills a 24-pixel texture with a solid cyan core out to radius 6 and a glow band out to 9.6
    /// whose alpha falls from 0.8 to 0. At distance 7.8, halfway through the band, alpha is 0.5 ×
    /// 0.8 = 0.4; pixels beyond 9.6 stay clear.
    /// </summary>
    private void CreateProjectileSprite(SpriteRenderer sr)
    {
        // Create cyan projectile sprite with a bright core and soft outer glow
        int circleSize = 24;
        Texture2D texture = new Texture2D(circleSize, circleSize);
        Color[] pixels = new Color[circleSize * circleSize];
        Vector2 center = new Vector2(circleSize / 2f, circleSize / 2f);
        
        for (int y = 0; y < circleSize; y++)
        {
            for (int x = 0; x < circleSize; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                if (dist <= circleSize / 4f) // Core (half the total radius)
                {
                    pixels[y * circleSize + x] = new Color(0f, 1f, 1f, 1f); // Bright cyan
                }
                else if (dist <= circleSize / 2.5f) // Outer glow
                {
                    float alpha = 1f - ((dist - circleSize / 4f) / (circleSize / 2.5f - circleSize / 4f));
                    pixels[y * circleSize + x] = new Color(0.5f, 1f, 1f, alpha * 0.8f); // Lighter cyan glow
                }
                else
                {
                    pixels[y * circleSize + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(pixels);
        texture.Apply();
        
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, circleSize, circleSize), new Vector2(0.5f, 0.5f), 100);
        sr.sprite = sprite;
        shotSprites.Add(sprite);
    }

    public int GetDamage() => damage;
    public void SetDamage(int value) => damage = value;

    public float GetRange() => range;
    public void SetRange(float value) => range = value;

    public float GetCooldown() => cooldown;
    public void SetCooldown(float value) => cooldown = value;
    
    /// <summary>
    /// Copies the list, so shots fired afterwards receive the new copy while earlier ones keep
    /// their reference to the old list.
    /// </summary>
    public void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects)
    {
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }
}
