using UnityEngine;
using System.Collections;

/// <summary>
/// Applies timed freeze, slow and poison effects to an Enemy, with a tint and an attached particle
/// object for each.
/// </summary>
public class EnemyStatusEffects : MonoBehaviour
{
    private Enemy enemy;
    private SpriteRenderer spriteRenderer;
    private Color originalColor;
    private float originalSpeed;
    /// <summary>
    /// Freeze and slow share this handle, so a new one cancels the other. Poison runs separately
    /// and can overlap either.
    /// </summary>
    private Coroutine currentEffectCoroutine;
    /// <summary>
    /// The particle object of the running freeze or slow, destroyed when a new one cancels it.
    /// </summary>
    private GameObject currentEffectParticles;
    
    void Start()
    {
        if (enemy == null) Initialize();
    }
    
    /// <summary>
    /// Public so a caller can capture the baseline before Start runs, which then leaves it; the
    /// color and speed taken here are what the effects restore.
    /// </summary>
    public void Initialize()
    {
        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }
        
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        
        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color;
        }
        
        if (enemy != null)
        {
            originalSpeed = enemy.moveSpeed;
        }
    }
    
    // Apply freeze effect - enemy cannot move
    public void ApplyFreeze()
    {
        if (currentEffectCoroutine != null)
        {
            // Stopping the coroutine skips its cleanup, so its particle object is destroyed here;
            // the earlier velocity and tint stay as they were.
            StopCoroutine(currentEffectCoroutine);
            Destroy(currentEffectParticles);
        }
        
        currentEffectCoroutine = StartCoroutine(FreezeEffect());
    }
    
    // Apply poison effect - damage over time
    public void ApplyPoison(int damagePerTick, float duration, float tickInterval)
    {
        StartCoroutine(PoisonEffect(damagePerTick, duration, tickInterval));
    }
    
    // Apply slow effect - reduces movement speed
    public void ApplySlow(float slowAmount)
    {
        if (currentEffectCoroutine != null)
        {
            StopCoroutine(currentEffectCoroutine);
            Destroy(currentEffectParticles);
        }
        
        currentEffectCoroutine = StartCoroutine(SlowEffect(slowAmount));
    }
    
    IEnumerator FreezeEffect()
    {
        if (enemy == null) yield break;
        
        // Disable movement
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // The speed is held at zero for the 2 seconds, as SlowEffect lowers it, so the enemy's
            // own movement cannot restart it.
            Vector2 savedVelocity = rb.linearVelocity;
            rb.linearVelocity = Vector2.zero;
            enemy.moveSpeed = 0f;
            
            // Visual effect - blue tint
            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.blue;
            }
            
            // Create ice particle effect
            GameObject iceEffect = CreateParticleEffect(Color.cyan, 0.3f, 20);
            currentEffectParticles = iceEffect;
            if (iceEffect != null)
            {
                iceEffect.transform.SetParent(transform);
                iceEffect.transform.localPosition = Vector3.zero;
            }
            
            // Freeze for 2 seconds
            yield return new WaitForSeconds(2f);
            
            // Clean up
            if (iceEffect != null)
            {
                Destroy(iceEffect);
            }
            
            if (enemy != null && rb != null)
            {
                rb.linearVelocity = savedVelocity;
                enemy.moveSpeed = originalSpeed;
            }
            
            if (spriteRenderer != null)
            {
                spriteRenderer.color = originalColor;
            }
        }
    }
    
    IEnumerator PoisonEffect(int damagePerTick, float duration, float tickInterval)
    {
        // Create poison particle effect
        GameObject poisonEffect = CreateParticleEffect(Color.green, 0.5f, 15);
        
        if (poisonEffect != null)
        {
            poisonEffect.transform.SetParent(transform);
            poisonEffect.transform.localPosition = Vector3.zero;
        }
        
        // Green tint for visual feedback
        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(0.5f, 1f, 0.5f, 1f);
        }
        
        float elapsed = 0f;
        // The first tick lands immediately, so a 3s duration with a 1s interval deals 3 ticks at
        // 0, 1 and 2 seconds.
        while (elapsed < duration && enemy != null && !enemy.IsDead())
        {
            // Deal poison damage
            enemy.TakeDamage(damagePerTick);
            
            elapsed += tickInterval;
            yield return new WaitForSeconds(tickInterval);
        }
        
        // Clean up
        if (poisonEffect != null)
        {
            Destroy(poisonEffect);
        }
        
        // The tint is left in place on a dead enemy.
        if (spriteRenderer != null && enemy != null && !enemy.IsDead())
        {
            spriteRenderer.color = originalColor;
        }
    }
    
    IEnumerator SlowEffect(float slowAmount)
    {
        if (enemy == null) yield break;
        
        // Reduce movement speed
        float slowedSpeed = originalSpeed * (1f - slowAmount);
        if (enemy != null)
        {
            enemy.moveSpeed = slowedSpeed;
        }
        
        // Visual effect - gray tint
        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(0.3f, 0.3f, 0.3f, 1f);
        }
        
        // Create slow effect particle
        GameObject slowEffect = CreateParticleEffect(Color.gray, 0.4f, 10);
        currentEffectParticles = slowEffect;
        
        if (slowEffect != null)
        {
            slowEffect.transform.SetParent(transform);
            slowEffect.transform.localPosition = Vector3.zero;
        }
        
        // Slow for 4 seconds
        yield return new WaitForSeconds(4f);
        
        // Restore original speed
        if (enemy != null)
        {
            // Restores the speed captured at initialization, discarding any change made elsewhere
            // since.
            enemy.moveSpeed = originalSpeed;
        }
        
        // Clean up
        if (slowEffect != null)
        {
            Destroy(slowEffect);
        }
        
        if (spriteRenderer != null)
        {
            spriteRenderer.color = originalColor;
        }
    }
    
    GameObject CreateParticleEffect(Color color, float size, int particlesPerSecond)
    {
        GameObject particleObj = new GameObject("StatusEffectParticles");
        
        ParticleSystem ps = particleObj.AddComponent<ParticleSystem>();
        
        var main = ps.main;
        main.startLifetime = 1.5f;
        main.startSpeed = 1f;
        main.startSize = size * 1.5f; // Bigger particles
        main.startColor = color;
        main.maxParticles = 100; // More particles
        // World simulation lets emitted particles trail behind the moving enemy.
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.loop = true;
        
        var emission = ps.emission;
        // Doubled here, so the 20 passed for freeze gives 40 per second.
        emission.rateOverTime = particlesPerSecond * 2; // Double rate
        
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 0.8f; // Bigger spread
        
        var velocityOverLifetime = ps.velocityOverLifetime;
        velocityOverLifetime.enabled = true;
        velocityOverLifetime.space = ParticleSystemSimulationSpace.World;
        velocityOverLifetime.radial = new ParticleSystem.MinMaxCurve(0.5f);
        
        // Add color fade over lifetime
        var colorOverLifetime = ps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient colorGradient = new Gradient();
        colorGradient.SetKeys(
            new GradientColorKey[] { 
                new GradientColorKey(color, 0f), 
                new GradientColorKey(color, 1f)
            },
            new GradientAlphaKey[] { 
                new GradientAlphaKey(1f, 0f), 
                new GradientAlphaKey(0.8f, 0.5f),
                new GradientAlphaKey(0f, 1f) 
            }
        );
        colorOverLifetime.color = colorGradient;
        
        // Add size fade over lifetime
        var sizeOverLifetime = ps.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.5f), 
            new Keyframe(0.5f, 1f), 
            new Keyframe(1f, 0.5f)
        ));
        
        ps.Play();
        
        return particleObj;
    }
}
