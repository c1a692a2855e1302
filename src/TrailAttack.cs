using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fire trail: each attack drops a puddle at the player's position every spawnInterval for
/// spawnDuration seconds. A puddle lasts puddleLifetime seconds and hits every living enemy within
/// range * 0.5 of it once per tick.
/// </summary>
public class TrailAttack : IAttackType
{
    private int damage;
    private float range;
    private float cooldown;
    private float spawnDuration = 0.8f;
    private float spawnInterval = 0.2f;
    private float puddleLifetime = 3f;
    private float puddleTickInterval = 0.5f;
    // Set by StopSpawning on a weapon switch; puddles already dropped keep ticking until they dry
    // up.
    private bool stopped = false;
    // Built on first use and shared by every puddle of this attack.
    private Sprite puddleSprite;
    private List<UpgradeSystem.UpgradeType> specialEffects = new List<UpgradeSystem.UpgradeType>();

    public TrailAttack(int damage, float range, float cooldown)
    {
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
    }

    public void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent)
    {
        // Puddles follow the moving player, so the captured position and direction are not used.
        attackComponent.StartCoroutine(SpawnPuddles(attackComponent));

        // Apply double hit special effect
        if (specialEffects.Contains(UpgradeSystem.UpgradeType.DoubleHit))
        {
            // A second run of puddles starts 0.15 s after the first.
            attackComponent.StartCoroutine(DelayedDoubleHit(attackComponent, 0.15f));
        }
    }

    /// <summary>
    /// Stops new puddles after a weapon switch; safe to call before any attack.
    /// </summary>
    public void StopSpawning()
    {
        stopped = true;
    }

    private IEnumerator DelayedDoubleHit(PlayerAttack attackComponent, float delay)
    {
        yield return new WaitForSeconds(delay);
        yield return SpawnPuddles(attackComponent);
    }

    private IEnumerator SpawnPuddles(PlayerAttack attackComponent)
    {
        // With 0.8 s and 0.2 s this drops 4 puddles, at 0, 0.2, 0.4 and 0.6 s.
        float elapsed = 0f;
        while (elapsed < spawnDuration && !stopped)
        {
            SpawnPuddle(attackComponent.transform.position, attackComponent);
            yield return new WaitForSeconds(spawnInterval);
            elapsed += spawnInterval;
        }
    }

    private void SpawnPuddle(Vector3 position, PlayerAttack attackComponent)
    {
        GameObject puddle = new GameObject("TrailPuddle");
        SpriteRenderer spriteRenderer = puddle.AddComponent<SpriteRenderer>();
        if (puddleSprite == null)
        {
            puddleSprite = CreatePuddleSprite();
        }
        spriteRenderer.sprite = puddleSprite;
        spriteRenderer.color = new Color(1f, 0.4f, 0f, 0.6f); // Orange
        // Below the other attack effects (10), as the puddle lies on the ground.
        spriteRenderer.sortingOrder = 1;

        position.z = 0f; // Ensure 2D
        puddle.transform.position = position;
        // The disc is one unit across at scale 1, so this matches the damage radius range * 0.5.
        puddle.transform.localScale = Vector3.one * range;

        attackComponent.StartCoroutine(PuddleRoutine(puddle, spriteRenderer, position, attackComponent));
    }

    private Sprite CreatePuddleSprite()
    {
        int circleSize = 64;
        Texture2D texture = new Texture2D(circleSize, circleSize);
        Color[] pixels = new Color[circleSize * circleSize];
        Vector2 center = new Vector2(circleSize / 2f, circleSize / 2f);
        float radius = circleSize / 2f - 2f;

        for (int y = 0; y < circleSize; y++)
        {
            for (int x = 0; x < circleSize; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);
                if (dist <= radius)
                {
                    // White, so the renderer colour tints it; alpha drops to half at the rim.
                    pixels[y * circleSize + x] = new Color(1f, 1f, 1f, 1f - 0.5f * dist / radius);
                }
                else
                {
                    pixels[y * circleSize + x] = Color.clear;
                }
            }
        }

        texture.SetPixels(pixels);
        texture.Apply();

        // Pixels per unit equal to the disc diameter make the disc exactly one unit across.
        return Sprite.Create(texture, new Rect(0, 0, circleSize, circleSize), new Vector2(0.5f, 0.5f), radius * 2f);
    }

    private IEnumerator PuddleRoutine(GameObject puddle, SpriteRenderer spriteRenderer, Vector3 position, PlayerAttack attackComponent)
    {
        Color startColor = spriteRenderer.color;
        float elapsed = 0f;
        // The first tick lands as the puddle is dropped; 3 s at 0.5 s gives 6 ticks.
        while (elapsed < puddleLifetime)
        {
            DealPuddleDamage(position, attackComponent);
            yield return new WaitForSeconds(puddleTickInterval);
            elapsed += puddleTickInterval;
            // Fade out as the puddle dries up
            spriteRenderer.color = new Color(startColor.r, startColor.g, startColor.b, startColor.a * (1f - elapsed / puddleLifetime));
        }

        Object.Destroy(puddle);
    }

    private void DealPuddleDamage(Vector3 position, PlayerAttack attackComponent)
    {
        float radius = range * 0.5f;
        Enemy[] enemies = Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
        foreach (Enemy enemy in enemies)
        {
            // Skip destroyed and dead enemies
            if (enemy == null || enemy.IsDead()) continue;

            if (Vector3.Distance(position, enemy.transform.position) > radius) continue;

            enemy.TakeDamage(damage);

            // Apply rainbow effect (random status effect: freeze, poison, or slow)
            if (specialEffects.Contains(UpgradeSystem.UpgradeType.Rainbow))
            {
                if (Random.value < 0.5f) // 50% chance
                {
                    ApplyRainbowEffect(enemy);
                }
            }

            // Apply lingering damage: damage/2 every 0.5 s for 3 s
            if (specialEffects.Contains(UpgradeSystem.UpgradeType.LingeringDamage))
            {
                attackComponent.StartCoroutine(PunchAttack.ApplyLingeringDamage(enemy, damage / 2, 3f, 0.5f));
            }

            // Apply chain lightning: up to 4 hops at half damage, never back to the struck enemy
            if (specialEffects.Contains(UpgradeSystem.UpgradeType.ChainLightning))
            {
                PunchAttack.ChainLightning(enemy.transform.position, damage / 2, 4, new HashSet<Enemy> { enemy }, attackComponent);
            }
        }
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

        // Randomly choose one of the three effects
        switch (Random.Range(0, 3))
        {
            case 0: // Freeze
                statusEffects.ApplyFreeze();
                break;
            case 1: // Poison: 1/3 of attack damage every 0.5 s for 3 s
                statusEffects.ApplyPoison(damage / 3, 3f, 0.5f);
                break;
            case 2: // Slow
                statusEffects.ApplySlow(0.5f); // 50% slow
                break;
        }
    }

    public int GetDamage() => damage;
    public void SetDamage(int value) => damage = value;

    public float GetRange() => range;
    public void SetRange(float value) => range = value;

    public float GetCooldown() => cooldown;
    public void SetCooldown(float value) => cooldown = value;

    public void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects)
    {
        // Copied, as in the other attacks
        specialEffects = new List<UpgradeSystem.UpgradeType>(effects);
    }
}
