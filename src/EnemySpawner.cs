/*
 * Runs an endless coroutine that waits an interval scaled by the game's difficulty, then decides
 * through difficulty gating, a random roll and a player-level gate whether to place one enemy. The
 * enemy goes at a random point around the player, kept inside the map and preferably outside the
 * camera view. Each enemy is built from this spawner's prefab, from a prefab borrowed from another
 * spawner, or as a bare object, then given physics components and stats; special variants also get
 * scaled stats, size and tint. Start must find the camera, player, bounds, timer and level system
 * before the coroutine starts. Update prunes destroyed enemies so the cap counts only live ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour
{
    /// <summary>
    /// Compared against currentEnemyCount, which counts only enemies this spawner placed that are
    /// not yet destroyed; enemies from other spawners do not count.
    /// </summary>
    [Tooltip("Maximum number of enemies in the scene")]
    public int maxEnemies = 10;
    
    /// <summary>
    /// Copied into baseSpawnInterval in Start; once a GameTimer is found the loop reads only that
    /// copy, so later edits here take effect only when no timer exists.
    /// </summary>
    [Tooltip("Time between spawn attempts (in seconds)")]
    public float spawnInterval = 3f;
    
    /// <summary>
    /// Other spawners also read this field in SpawnSpecialVariant as the prefab to clone for their
    /// variants.
    /// </summary>
    [Header("Spawn Settings")]
    [Tooltip("Enemy prefab to spawn (if null, will create basic enemy)")]
    public GameObject enemyPrefab;
    
    /// <summary>
    /// Offsets are drawn between the two distances and then clamped to the map, so near an edge the
    /// final point can be closer than this minimum.
    /// </summary>
    [Tooltip("Minimum distance from player to spawn")]
    public float minSpawnDistance = 15f;
    
    [Tooltip("Maximum distance from player to spawn")]
    public float maxSpawnDistance = 25f;
    
    /// <summary>
    /// Only mapWidth and mapHeight are read, and the map is treated as centred on the world origin;
    /// when none is found a 100 by 100 square around the origin is used.
    /// </summary>
    [Header("Map Bounds")]
    [Tooltip("Reference to MapBounds component (auto-detected if null)")]
    public MapBounds mapBounds;
    
    [Header("Enemy Default Stats")]
    [Tooltip("Default health for spawned enemies")]
    public int defaultEnemyHealth = 50;
    
    [Tooltip("Default damage for spawned enemies")]
    public int defaultEnemyDamage = 10;
    
    [Tooltip("Default speed for spawned enemies")]
    public float defaultEnemySpeed = 2f;
    
    [Tooltip("Experience points awarded when enemies from this spawner are defeated")]
    public int experienceValue = 10;
    
    [Tooltip("Padding from map edges for spawning")]
    public float spawnPadding = 2f;
    
    /// <summary>
    /// Besides gating, zero versus non-zero picks the interval formula and chance rule in
    /// SpawnEnemies, and other spawners use it to tell type 1 from type 2.
    /// </summary>
    [Header("Difficulty Gating")]
    [Tooltip("Only spawn after this many difficulty increases (0 = spawn immediately)")]
    public int requiredDifficultyLevel = 0;
    
    /// <summary>
    /// Read only when requiredDifficultyLevel is above zero, where it sets how fast the interval
    /// shrinks per difficulty level.
    /// </summary>
    [Tooltip("Spawn chance multiplier based on difficulty (1.0 = normal, higher = more likely)")]
    public float difficultySpawnMultiplier = 1f;
    
    [Header("Special Enemy Variants")]
    [Tooltip("Required player level to spawn special variant (0 = disabled)")]
    public int requiredPlayerLevel = 0;
    
    /// <summary>
    /// With 0 a special variant still takes the normal prefab path but gets the multiplied stats
    /// and the visuals.
    /// </summary>
    [Tooltip("Enemy type to recycle (1 = Enemy1, 2 = Enemy2)")]
    public int enemyTypeToRecycle = 0;
    
    [Tooltip("Size multiplier for special variant (1.0 = normal size)")]
    public float sizeMultiplier = 1f;
    
    [Tooltip("Color tint for special variant (white = no change)")]
    public Color colorTint = Color.white;
    
    [Tooltip("Speed multiplier (1.0 = normal speed)")]
    public float speedMultiplier = 1f;
    
    [Tooltip("Damage multiplier (1.0 = normal damage)")]
    public float damageMultiplier = 1f;
    
    [Tooltip("Health multiplier (1.0 = normal health)")]
    public float healthMultiplier = 1f;
    
    /// <summary>
    /// Used only if it has a prefab; otherwise SpawnSpecialVariant searches the scene by type.
    /// </summary>
    [Header("Special Variant - Original Enemy Reference")]
    [Tooltip("Reference to the original enemy spawner to recycle (optional - will auto-detect if null)")]
    public EnemySpawner originalEnemySpawner;
    
    private Camera mainCamera;
    private Transform player;
    /// <summary>
    /// Divides the wait; the setter keeps it at 1 or more, so it can only shorten intervals.
    /// </summary>
    private float spawnRateMultiplier = 1f;
    private int currentEnemyCount = 0;
    /// <summary>
    /// Destroyed enemies compare equal to null under Unity's object equality, which lets Update
    /// drop them with a plain null test.
    /// </summary>
    private List<GameObject> spawnedEnemies = new List<GameObject>();
    private GameTimer gameTimer;
    private PlayerLevelSystem playerLevelSystem;
    private float baseSpawnInterval;
    
    void Start()
    {
        mainCamera = Camera.main;
        if (mainCamera == null)
        {
            // Fallback for scenes whose camera is not tagged MainCamera.
            mainCamera = FindAnyObjectByType<Camera>();
        }
        
        // Find player
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj == null)
        {
            // Name lookup used when no object carries the Player tag; if both fail, player stays
            // null and the loop never spawns.
            playerObj = GameObject.Find("player");
        }
        if (playerObj != null)
        {
            player = playerObj.transform;
        }
        
        // Find map bounds if not assigned
        if (mapBounds == null)
        {
            mapBounds = FindAnyObjectByType<MapBounds>();
        }
        
        // Find game timer for difficulty tracking
        gameTimer = FindAnyObjectByType<GameTimer>();
        
        // Find player level system
        playerLevelSystem = FindAnyObjectByType<PlayerLevelSystem>();
        
        // Captured before the coroutine starts so the difficulty formulas always scale from the
        // Inspector value.
        baseSpawnInterval = spawnInterval;
        StartCoroutine(SpawnEnemies());
    }
    
    IEnumerator SpawnEnemies()
    {
        while (true)
        {
            float currentInterval = spawnInterval;
            
            if (gameTimer != null)
            {
                int difficultyLevel = gameTimer.GetDifficultyLevel();
                
                if (requiredDifficultyLevel == 0)
                {
                    // Ungated spawners slow down as difficulty rises, e.g. base 3 at difficulty 2
                    // gives 3 × 1.6 = 4.8 seconds.
                    currentInterval = baseSpawnInterval * (1f + difficultyLevel * 0.3f);
                }
                else
                {
                    // Gated spawners speed up instead, e.g. base 3, multiplier 1, difficulty 2
                    // gives 3 / 3 = 1 second.
                    currentInterval = baseSpawnInterval / (1f + difficultyLevel * difficultySpawnMultiplier);
                }
            }
            
            // For example 4.8 seconds with a multiplier of 2 becomes 2.4 seconds.
            currentInterval = currentInterval / spawnRateMultiplier;
            
            // The wait comes before every check, so the first attempt happens one full interval
            // after Start, and difficulty is read again afterwards.
            yield return new WaitForSeconds(currentInterval);
            
            if (requiredDifficultyLevel > 0 && gameTimer != null)
            {
                int difficultyLevel = gameTimer.GetDifficultyLevel();
                if (difficultyLevel < requiredDifficultyLevel)
                {
                    continue;
                }
                
                int levelsAbove = difficultyLevel - requiredDifficultyLevel;
                float spawnChance = 1f;
                if (levelsAbove > 0)
                {
                    // For example 3 levels above gives min(1, 1.3) = 1; any level at or above the
                    // requirement yields 1, and Random.value never exceeds 1, so this roll does
                    // not skip.
                    spawnChance = Mathf.Min(1f, 1f + levelsAbove * 0.1f);
                }
                
                spawnChance = Mathf.Clamp01(spawnChance);
                
                if (Random.value > spawnChance)
                {
                    continue;
                }
            }
            else if (requiredDifficultyLevel > 0 && gameTimer == null)
            {
                // Repeats every interval for as long as the timer is missing, and no spawn
                // happens.
                Debug.LogWarning($"EnemySpawner ({gameObject.name}): GameTimer is null! Cannot check difficulty. Required level: {requiredDifficultyLevel}");
                continue;
            }
            else if (requiredDifficultyLevel == 0 && gameTimer != null)
            {
                int difficultyLevel = gameTimer.GetDifficultyLevel();
                // Ungated spawners thin out with difficulty, e.g. difficulty 3 gives a 0.7 chance
                // and difficulty 10 or more clamps to 0, skipping nearly every attempt.
                float spawnChance = 1f - difficultyLevel * 0.1f;
                spawnChance = Mathf.Clamp01(spawnChance);
                
                if (Random.value > spawnChance)
                {
                    continue;
                }
            }
            
            // Check player level requirement for special variants
            if (requiredPlayerLevel > 0 && playerLevelSystem != null)
            {
                // Without a level system this gate is bypassed, and SpawnEnemy then treats spawns
                // as normal.
                if (playerLevelSystem.GetLevel() < requiredPlayerLevel)
                {
                    continue;
                }
            }
            
            // An attempt at the cap, with no player, or while disabled (the coroutine keeps
            // running on a disabled component) is dropped rather than retried early.
            if (enabled && currentEnemyCount < maxEnemies)
            {
                if (player != null)
                {
                    SpawnEnemy();
                }
            }
        }
    }
    
    /// <summary>
    /// Picks the position first, builds the object from one of three sources, fills in missing
    /// components and stats, applies variant visuals last, and records the enemy.
    /// </summary>
    void SpawnEnemy()
    {
        Vector2 spawnPosition = GetSpawnPositionOutsideCamera();
        GameObject enemy;
        
        // Check if this is a special variant spawn
        bool isSpecialVariant = requiredPlayerLevel > 0 && playerLevelSystem != null && 
                                playerLevelSystem.GetLevel() >= requiredPlayerLevel;
        
        // isSpecialVariant repeats the loop's level gate, so for a spawner with
        // requiredPlayerLevel above zero and a level system, every enemy reaching here is special.
        if (isSpecialVariant && enemyTypeToRecycle > 0)
        {
            // Spawn special variant by recycling enemy type
            enemy = SpawnSpecialVariant(spawnPosition);
        }
        else
        {
            // Normal spawn
            if (enemyPrefab != null)
            {
                enemy = Instantiate(enemyPrefab, spawnPosition, Quaternion.identity);
            }
            else
            {
                // The bare object is created at the origin, so it is moved to the chosen point
                // afterwards.
                enemy = CreateBasicEnemy();
                enemy.transform.position = spawnPosition;
            }
        }
        
        // Ensure enemy has components
        Enemy enemyScript = enemy.GetComponent<Enemy>();
        if (enemyScript == null)
        {
            // Stats are written below, so an added Enemy starts from the spawner's defaults.
            enemyScript = enemy.AddComponent<Enemy>();
        }
        
        // Ensure has Rigidbody2D and Collider2D
        if (enemy.GetComponent<Rigidbody2D>() == null)
        {
            // Gravity is zeroed and rotation frozen so a top-down enemy neither falls nor spins on
            // collisions.
            Rigidbody2D rb = enemy.AddComponent<Rigidbody2D>();
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.gravityScale = 0f;
        }
        
        if (enemy.GetComponent<Collider2D>() == null)
        {
            CircleCollider2D col = enemy.AddComponent<CircleCollider2D>();
            // Don't set isTrigger - we need physical collision to prevent passing through player
        }
        
        // Set enemy stats using defaults (important for enemies created from prefabs)
        if (enemyScript != null)
        {
            if (isSpecialVariant)
            {
                // Mathf.RoundToInt rounds halves to even, e.g. 50 × 1.5 = 75, while 10 × 1.25 =
                // 12.5 becomes 12.
                enemyScript.maxHealth = Mathf.RoundToInt(defaultEnemyHealth * healthMultiplier);
                enemyScript.currentHealth = enemyScript.maxHealth;
                enemyScript.damage = Mathf.RoundToInt(defaultEnemyDamage * damageMultiplier);
                enemyScript.moveSpeed = defaultEnemySpeed * speedMultiplier;
                // Experience is not multiplied, so variants award the same points as normal
                // spawns.
                enemyScript.experiencePoints = experienceValue;
            }
            else
            {
                // These overwrite whatever stats the prefab carried.
                enemyScript.maxHealth = defaultEnemyHealth;
                enemyScript.currentHealth = defaultEnemyHealth;
                enemyScript.damage = defaultEnemyDamage;
                enemyScript.moveSpeed = defaultEnemySpeed;
                enemyScript.experiencePoints = experienceValue;
            }
        }
        
        // Apply special variant visual modifications (after components/stats to avoid being overwritten)
        if (isSpecialVariant)
        {
            ApplySpecialVariantVisuals(enemy);
        }
        
        // Counting right away keeps the cap correct for the next attempt even before Update runs.
        spawnedEnemies.Add(enemy);
        currentEnemyCount = spawnedEnemies.Count;
    }
    
    /// <summary>
    /// Source order is the explicit originalEnemySpawner, then a scene search by type, then a bare
    /// object, which always yields an enemy.
    /// </summary>
    GameObject SpawnSpecialVariant(Vector2 spawnPosition)
    {
        // Try to find and clone the original enemy spawner
        GameObject original = null;
        
        if (originalEnemySpawner != null && originalEnemySpawner.enemyPrefab != null)
        {
            original = originalEnemySpawner.enemyPrefab;
        }
        else
        {
            // Try to find another EnemySpawner that matches the type
            EnemySpawner[] spawners = FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None);
            // FindObjectsSortMode.None gives no defined order, so when several spawners match,
            // whichever comes first is cloned.
            foreach (var spawner in spawners)
            {
                // Skipping itself keeps a variant spawner from cloning its own prefab.
                if (spawner == this) continue;
                
                // Match by difficulty requirement as proxy for type
                // Enemy1: requiredDifficultyLevel = 0
                // Enemy2: requiredDifficultyLevel > 0
                if (enemyTypeToRecycle == 1 && spawner.requiredDifficultyLevel == 0 && 
                    spawner.requiredPlayerLevel == 0 && spawner.enemyPrefab != null)
                {
                    // Type 1 matches an ungated, non-variant spawner that has a prefab.
                    original = spawner.enemyPrefab;
                    break;
                }
                else if (enemyTypeToRecycle == 2 && spawner.requiredDifficultyLevel > 0 && 
                         spawner.requiredPlayerLevel == 0 && spawner.enemyPrefab != null)
                {
                    // Type 2 matches a difficulty-gated, non-variant spawner that has a prefab.
                    original = spawner.enemyPrefab;
                    break;
                }
            }
        }
        
        if (original != null)
        {
            GameObject clone = Instantiate(original, spawnPosition, Quaternion.identity);
            // Instantiate appends "(Clone)" to the name, e.g. "Enemy2(Clone)" becomes
            // "Enemy2_Special".
            clone.name = clone.name.Replace("(Clone)", "") + "_Special";
            return clone;
        }
        
        // Fallback: create basic enemy
        Debug.LogWarning($"EnemySpawner ({gameObject.name}): Could not find original enemy type {enemyTypeToRecycle} to recycle. Creating basic enemy.");
        // The bare object has no sprite, so the tint and glow steps later change nothing on it.
        GameObject fallback = CreateBasicEnemy();
        fallback.transform.position = spawnPosition;
        return fallback;
    }
    
    void ApplySpecialVariantVisuals(GameObject enemy)
    {
        // Apply size (must do before color to avoid being overwritten)
        if (sizeMultiplier != 1f)
        {
            // Multiplies the prefab's own scale, so a non-unit scale on the prefab is enlarged too.
            enemy.transform.localScale *= sizeMultiplier;
            // The collider is in local space, so it grows with the scale alone.
        }
        
        // Apply color tint
        if (colorTint != Color.white)
        {
            // Only a SpriteRenderer on the root object is tinted; child renderers are left as they
            // are.
            SpriteRenderer spriteRenderer = enemy.GetComponent<SpriteRenderer>();
            // Any channel below 1 multiplies the sprite color. Otherwise the tint differs from
            // white only in alpha or by a channel above 1, and the sprite is blended toward white
            // by (r − 1) × 0.5, e.g. r = 1.4 gives 0.2, while r = 1 leaves it unchanged.
            if (spriteRenderer != null)
            {
                // Store original color
                Color originalColor = spriteRenderer.color;
                
                // Apply tint - multiply for vibrant colors
                if (colorTint.r < 1f || colorTint.g < 1f || colorTint.b < 1f)
                {
                    // Dark tint multiplies
                    spriteRenderer.color = new Color(
                        originalColor.r * colorTint.r,
                        originalColor.g * colorTint.g,
                        originalColor.b * colorTint.b,
                        originalColor.a
                    );
                }
                else
                {
                    // Bright glow - preserve some original color, enhance overall brightness
                    spriteRenderer.color = Color.Lerp(originalColor, Color.white, (colorTint.r - 1f) * 0.5f);
                }
                
                // Add visual glow/outline effect
                GameObject glowObj = new GameObject("ColorGlow");
                // As a child its 1.1 local scale is relative to the enemy, so the glow also grows
                // with sizeMultiplier.
                glowObj.transform.SetParent(enemy.transform);
                glowObj.transform.localPosition = Vector3.zero;
                glowObj.transform.localScale = Vector3.one * 1.1f;
                
                SpriteRenderer glowSR = glowObj.AddComponent<SpriteRenderer>();
                glowSR.sprite = spriteRenderer.sprite;
                // The glow uses the raw tint at 30% alpha, independent of the blended main color.
                glowSR.color = new Color(colorTint.r, colorTint.g, colorTint.b, 0.3f);
                // One order lower draws the glow behind the main sprite as a halo.
                glowSR.sortingOrder = spriteRenderer.sortingOrder - 1;
                
                // Add crimson sparkle effect for red variant (Enemy2)
                if (enemyTypeToRecycle == 2)
                {
                    // Sparkles appear only for type 2 variants whose tint is not white and whose
                    // root has a SpriteRenderer.
                    CreateCrimsonSparkleEffect(enemy);
                }
            }
        }
    }
    
    /// <summary>
    /// Builds a looping particle child that spins off crimson sparks around the enemy.
    /// </summary>
    void CreateCrimsonSparkleEffect(GameObject enemy)
    {
        // Create particle system for crimson sparkle effect
        GameObject sparkleObj = new GameObject("CrimsonSparkle");
        sparkleObj.transform.SetParent(enemy.transform);
        sparkleObj.transform.localPosition = Vector3.zero;
        
        // Add particle system
        ParticleSystem ps = sparkleObj.AddComponent<ParticleSystem>();
        
        // Configure main module
        var main = ps.main;
        main.startLifetime = 1f;
        main.startSpeed = 0.5f;
        main.startColor = new Color(0.8f, 0f, 0.2f, 1f); // Dark red/crimson
        main.maxParticles = 50;
        // Local simulation space keeps the sparks attached to the enemy as it moves.
        main.simulationSpace = ParticleSystemSimulationSpace.Local;
        main.loop = true;
        main.startSize = 0.1f;
        
        // Configure emission module
        var emission = ps.emission;
        // At 20 per second with 1-second lifetimes about 20 particles are alive, well under the
        // cap of 50.
        emission.rateOverTime = 20f;
        
        // Configure shape module (circle around enemy)
        var shape = ps.shape;
        shape.shapeType = ParticleSystemShapeType.Circle;
        shape.radius = 0.5f;
        
        // Configure velocity over lifetime (particles spiral outward)
        var velocityOverLifetime = ps.velocityOverLifetime;
        velocityOverLifetime.enabled = true;
        velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
        // A positive radial velocity pushes each spark away from the centre.
        velocityOverLifetime.radial = new ParticleSystem.MinMaxCurve(0.3f);
        
        // Configure size over lifetime
        var sizeOverLifetime = ps.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        // The curve scales startSize 0.1 from half size at birth to full at mid-life and to zero
        // at death.
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
            new Keyframe(0f, 0.5f),
            new Keyframe(0.5f, 1f),
            new Keyframe(1f, 0f)
        ));
        
        // Configure color over lifetime (crimson to bright red fade)
        var colorOverLifetime = ps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient gradient = new Gradient();
        // The alpha keys fade each spark to fully transparent at the end of its life.
        gradient.SetKeys(
            new GradientColorKey[] {
                new GradientColorKey(new Color(0.8f, 0f, 0.2f), 0f), // Dark red
                new GradientColorKey(new Color(1f, 0.2f, 0.4f), 0.5f), // Bright red
                new GradientColorKey(new Color(0.6f, 0f, 0.1f), 1f) // Back to dark
            },
            new GradientAlphaKey[] {
                new GradientAlphaKey(1f, 0f),
                new GradientAlphaKey(0.8f, 0.5f),
                new GradientAlphaKey(0f, 1f)
            }
        );
        colorOverLifetime.color = gradient;
    }
    
    /// <summary>
    /// Draws a ring point around the player, clamps it into the map, and keeps it only if it is
    /// outside the view, trying up to 50 times before taking an unchecked point.
    /// </summary>
    Vector2 GetSpawnPositionOutsideCamera()
    {
        // SpawnEnemy only runs with a player, so in practice this branch covers a missing camera
        // and skips the view test.
        if (mainCamera == null || player == null)
        {
            float randomAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float spawnDistance = Random.Range(minSpawnDistance, maxSpawnDistance);
            Vector2 spawnOffset = new Vector2(Mathf.Cos(randomAngle), Mathf.Sin(randomAngle)) * spawnDistance;
            Vector2 pos = (Vector2)player.position + spawnOffset;
            return ClampToMapBounds(pos);
        }
        
        // Get map bounds - use mapBounds if available, otherwise use default
        float minX = -50f;
        float maxX = 50f;
        float minY = -50f;
        float maxY = 50f;
        
        // Builds the same padded rectangle that ClampToMapBounds uses.
        if (mapBounds != null)
        {
            float halfWidth = mapBounds.mapWidth / 2f;
            float halfHeight = mapBounds.mapHeight / 2f;
            minX = -halfWidth + spawnPadding;
            maxX = halfWidth - spawnPadding;
            minY = -halfHeight + spawnPadding;
            maxY = halfHeight - spawnPadding;
        }
        
        // Get camera view bounds
        float cameraHeight = mainCamera.orthographicSize * 2f;
        float cameraWidth = cameraHeight * mainCamera.aspect;
        
        // Try to find a position outside camera view but within map bounds
        int maxAttempts = 50;
        // Clamping can pull a point back into view near a map edge, which is why several
        // candidates are tried.
        for (int i = 0; i < maxAttempts; i++)
        {
            float randomAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float spawnDistance = Random.Range(minSpawnDistance, maxSpawnDistance);
            Vector2 spawnOffset = new Vector2(Mathf.Cos(randomAngle), Mathf.Sin(randomAngle)) * spawnDistance;
            Vector2 candidatePos = (Vector2)player.position + spawnOffset;
            
            // Clamp to map bounds
            candidatePos = ClampToMapBounds(candidatePos);
            
            // Check if position is outside camera view
            Vector3 viewportPos = mainCamera.WorldToViewportPoint(candidatePos);
            // A point is off screen when its viewport coordinate leaves 0 to 1 on either axis or
            // lies behind the camera.
            bool outsideCamera = viewportPos.x < 0f || viewportPos.x > 1f || 
                                  viewportPos.y < 0f || viewportPos.y > 1f || 
                                  viewportPos.z < 0f;
            
            // Check if within map bounds
            bool insideMapBounds = candidatePos.x >= minX && candidatePos.x <= maxX &&
                                  candidatePos.y >= minY && candidatePos.y <= maxY;
            
            // Since candidates are already clamped, the bounds test passes whenever the padding
            // leaves a non-empty range and only the view test rejects.
            if (outsideCamera && insideMapBounds)
            {
                return candidatePos;
            }
        }
        
        // Fallback: use position outside camera but still within map bounds
        float fallbackAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        // The fallback gets no view test, so when 50 tries fail the enemy may appear on screen.
        float fallbackDistance = Random.Range(minSpawnDistance, maxSpawnDistance);
        Vector2 fallbackOffset = new Vector2(Mathf.Cos(fallbackAngle), Mathf.Sin(fallbackAngle)) * fallbackDistance;
        Vector2 fallbackPos = (Vector2)player.position + fallbackOffset;
        return ClampToMapBounds(fallbackPos);
    }
    
    /// <summary>
    /// For example mapWidth 60 with padding 2 limits x to −28..28, so (35, 10) becomes (28, 10).
    /// </summary>
    Vector2 ClampToMapBounds(Vector2 position)
    {
        if (mapBounds == null)
        {
            return new Vector2(
                Mathf.Clamp(position.x, -50f + spawnPadding, 50f - spawnPadding),
                Mathf.Clamp(position.y, -50f + spawnPadding, 50f - spawnPadding)
            );
        }
        
        float halfWidth = mapBounds.mapWidth / 2f;
        float halfHeight = mapBounds.mapHeight / 2f;
        
        return new Vector2(
            Mathf.Clamp(position.x, -halfWidth + spawnPadding, halfWidth - spawnPadding),
            Mathf.Clamp(position.y, -halfHeight + spawnPadding, halfHeight - spawnPadding)
        );
    }
    
    /// <summary>
    /// The bare enemy has no sprite and sits at the origin until the caller moves it.
    /// </summary>
    GameObject CreateBasicEnemy()
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<CircleCollider2D>();
        return enemy;
    }
    
    public void SetSpawnRateMultiplier(float multiplier)
    {
        // Values below 1, including 0 and negatives, become 1, so a caller cannot slow spawning or
        // divide by zero; 2 halves every wait.
        spawnRateMultiplier = Mathf.Max(1f, multiplier);
    }
    
    // Remove destroyed enemies from list
    void Update()
    {
        // Runs every frame, so the count the loop checks drops as soon as an enemy is destroyed.
        spawnedEnemies.RemoveAll(enemy => enemy == null);
        currentEnemyCount = spawnedEnemies.Count;
    }
}
