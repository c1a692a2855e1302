/*
 * Moves a shot in a straight line each frame and damages the enemies it passes, piercing through
 * them so that each enemy is hit at most once per shot. Initialize sets the shot's direction,
 * speed, range and upgrade list. Update then moves it, searches for enemies and destroys it once
 * its distance from the start reaches maxDistance. Hits from the per-frame search and from trigger
 * contacts all go through HitEnemy, which records the enemy in hitEnemies before applying damage
 * and upgrade effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    private int damage;
    private Vector2 direction;
    private float speed;
    private float maxDistance;
    private List<UpgradeSystem.UpgradeType> specialEffects;

    private Vector3 startPosition;
    /// <summary>
    /// Shared by the frame search and trigger contacts. An enemy is added before it takes damage,
    /// so this shot never damages the same enemy twice.
    /// </summary>
    private HashSet<Enemy> hitEnemies = new HashSet<Enemy>();
    // Sprites made for this shot alone; they and their textures are destroyed with it.
    public List<Sprite> madeSprites = new List<Sprite>();

    /// <summary>
    /// Must run before the first Update. With the default fields, maxDistance is 0, so that Update
    /// would measure 0 &gt;= 0 and destroy the shot. The start point is read from the transform
    /// here, so the object must already be placed. A null effect list becomes an empty one.
    /// </summary>
    public void Initialize(int damage, Vector2 direction, float speed, float maxDistance, List<UpgradeSystem.UpgradeType> effects)
    {
        this.damage = damage;
        // Normalizing makes speed mean units per second whatever the input length. A zero
        // direction stays zero, so the shot does not move.
        this.direction = direction.normalized;
        this.speed = speed;
        this.maxDistance = maxDistance;
        this.specialEffects = effects ?? new List<UpgradeSystem.UpgradeType>();
        this.startPosition = transform.position;
    }

    /// <summary>
    /// The hit check runs after the move, so an enemy at the final position is still hit in the
    /// frame the shot reaches its range.
    /// </summary>
    void Update()
    {
        // Move projectile
        transform.position += (Vector3)(direction * speed * Time.deltaTime);

        // Check for enemies along the path
        CheckForEnemies();

        // Check if projectile has traveled max distance
        float distanceTraveled = Vector3.Distance(transform.position, startPosition);
        // Direction never changes, so straight-line distance equals path length. For example,
        // speed 10 and maxDistance 5 end the shot after about 0.5 s.
        if (distanceTraveled >= maxDistance)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        foreach (Sprite sprite in madeSprites)
        {
            Destroy(sprite.texture);
            Destroy(sprite);
        }
    }

    /// <summary>
    /// Two passes can hit up to two different enemies in one frame: the first unhit enemy found
    /// among colliders within 0.4 units, then the enemy whose transform is nearest and strictly
    /// under 0.4 units away.
    /// </summary>
    void CheckForEnemies()
    {
        // Check in a small radius around projectile
        float checkRadius = 0.4f;
        Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(transform.position, checkRadius);
        
        // Also check for enemies directly by distance
        Enemy[] allEnemies = FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Enemy closestEnemy = null;
        // Starting at the radius means only enemies strictly closer than 0.4 units qualify. If
        // none does, closestEnemy stays null.
        float closestDistance = checkRadius;
        
        foreach (Enemy enemy in allEnemies)
        {
            if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy))
                continue;
            
            float distToEnemy = Vector3.Distance(transform.position, enemy.transform.position);
            if (distToEnemy < closestDistance)
            {
                closestEnemy = enemy;
                closestDistance = distToEnemy;
            }
        }
        
        // First check colliders
        foreach (Collider2D col in nearbyColliders)
        {
            if (col == null) continue;
            
            Enemy enemy = col.GetComponent<Enemy>();
            if (enemy != null && !enemy.IsDead() && !hitEnemies.Contains(enemy))
            {
                HitEnemy(enemy);
                break; // Hit one collider, done
            }
        }
        
        // Then hit the closest enemy by distance if not already hit
        if (closestEnemy != null && !hitEnemies.Contains(closestEnemy))
        {
            // closestEnemy was chosen before the collider pass. If that pass already hit it, the
            // check above skips a second hit.
            HitEnemy(closestEnemy);
        }
    }
    
    void HitEnemy(Enemy enemy)
    {
        if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy)) return;
        
        hitEnemies.Add(enemy);
        enemy.TakeDamage(damage);
        
        // Apply special effects
        
        // Apply rainbow effect
        if (specialEffects != null && specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
        {
            if (Random.value < 0.5f) // 50% chance
            {
                ApplyRainbowEffect(enemy);
            }
        }
        
        // Apply lingering damage
        if (specialEffects != null && specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
        {
            // Deals damage/2 every 0.5s for 3s, which is 6 ticks: damage 10 gives 5 per tick, 30
            // total. The coroutine runs on the player's attack component, which outlives this
            // projectile.
            FindAnyObjectByType<PlayerAttack>().StartCoroutine(ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
        }
        
        // Apply chain lightning
        if (specialEffects != null && specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
        {
            Vector3 enemyPos = enemy.transform.position;
            // Links deal half the hit damage and halve again at each step with integer division,
            // so damage 10 gives 5, 2, 1 and 0 over at most four links.
            int chainDamage = damage / 2;
            int maxChains = 4;
            // This set is separate from hitEnemies, so an enemy struck by the chain can still be
            // hit by the shot itself later.
            HashSet<Enemy> initialHitSet = new HashSet<Enemy>();
            initialHitSet.Add(enemy);
            
            // Start chain lightning
            ChainLightning(enemyPos, chainDamage, maxChains, initialHitSet);
        }
        
        // Note: Projectiles continue through enemies (pierce)
    }

    /// <summary>
    /// Unity calls this only when one of the colliders is a trigger. Contacts go through HitEnemy,
    /// so the once-per-shot rule holds here too.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        Enemy enemy = collision.GetComponent<Enemy>();
        if (enemy != null && !enemy.IsDead() && !hitEnemies.Contains(enemy))
        {
            HitEnemy(enemy);
        }
    }

    private IEnumerator ApplyLingeringDamage(Enemy enemy, int damagePerTick, float duration, float tickInterval)
    {
        float elapsed = 0f;
        // The checks before and after each wait end the ticks once the enemy is destroyed or dead.
        // The first tick lands one interval after the start.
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
    /// Each step picks the nearest living enemy not yet in the chain's set within 3 units, measured
    /// to its transform position. It damages that enemy, draws a bolt and recurses from there with
    /// half the damage and one link fewer, stopping at zero links or when no enemy is in range.
    /// </summary>
    private void ChainLightning(Vector3 position, int damage, int maxChains, HashSet<Enemy> hitEnemies)
    {
        if (maxChains <= 0) return;
        
        Enemy[] allEnemies = FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        Enemy closestEnemy = null;
        float closestDistance = float.MaxValue;
        float chainRange = 3f;
        
        foreach (Enemy enemy in allEnemies)
        {
            if (enemy == null || enemy.IsDead() || hitEnemies.Contains(enemy)) continue;
            
            float distance = Vector3.Distance(position, enemy.transform.position);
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
            ChainLightning(closestEnemy.transform.position, damage / 2, maxChains - 1, hitEnemies);
        }
    }
    
    private void CreateLightningEffect(Vector3 start, Vector3 end)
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
        lr.sortingOrder = 100;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        
        Destroy(lightningObj, 0.2f);
        Destroy(material, 0.2f);
    }
    
    private void ApplyRainbowEffect(Enemy enemy)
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
        // Random.Range with int arguments excludes the upper bound, so the cases 0, 1 and 2 are
        // equally likely. Poison ticks for a third of the shot's damage, so damage 10 gives 3.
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
}
