/*
 * Watches the game timer's difficulty level and runs a one-time boss spawn once it reaches
 * requiredDifficultyLevel. Update polls every frame until SpawnBoss sets bossSpawned. SpawnBoss
 * then raises the shared GameSettings boss flags, disables the EnemySpawner and BatSpawner
 * components in the scene and freezes difficulty growth. It instantiates bossPrefab or, failing
 * that, a regular enemy prefab scaled up into a boss, and attaches and initializes a BossEnemy on
 * either. IsBossAlive reads the spawned object afterwards.
 */
using UnityEngine;

public class BossSpawner : MonoBehaviour
{
    [Header("Boss Settings")]
    [Tooltip("Boss enemy prefab")]
    public GameObject bossPrefab;

    [Tooltip("Required difficulty level to spawn boss")]
    public int requiredDifficultyLevel = 10;

    [Header("Spawn Position")]
    [Tooltip("Spawn position (if zero, spawns at center)")]
    public Vector3 spawnPosition = Vector3.zero;

    /// <summary>
    /// Looked up in Start and again in Update while null, so a timer created after this component
    /// still gets picked up.
    /// </summary>
    private GameTimer gameTimer;
    private EnemySpawner[] allSpawners;
    private GameObject currentBoss;
    /// <summary>
    /// Set before any spawning work, so neither Update nor a repeat SpawnBoss call can produce a
    /// second boss, even if the spawn itself fails.
    /// </summary>
    private bool bossSpawned = false;
    private bool difficultyIncreaseStopped = false;

    void Start()
    {
        gameTimer = FindAnyObjectByType<GameTimer>();
        RefreshSpawnerList();
    }

    void RefreshSpawnerList()
    {
        // The list taken in Start can go stale, so SpawnBoss calls this again just before
        // disabling spawners and reading their prefabs.
        allSpawners = FindObjectsByType<EnemySpawner>(FindObjectsSortMode.None);
        Debug.Log($"BossSpawner: Found {allSpawners.Length} enemy spawners");
    }

    void Update()
    {
        if (bossSpawned)
            return;

        if (gameTimer == null)
        {
            gameTimer = FindAnyObjectByType<GameTimer>();
        }

        if (gameTimer == null)
            return;

        if (gameTimer.GetDifficultyLevel() >= requiredDifficultyLevel)
        {
            SpawnBoss();
        }
    }

    void SpawnBoss()
    {
        if (bossSpawned)
            return;

        bossSpawned = true;
        GameSettings.bossFightActive = true;
        GameSettings.bossDefeated = false;

        Debug.Log("BossSpawner: Spawning boss at difficulty level " + requiredDifficultyLevel);

        RefreshSpawnerList();

        // Stop regular enemy spawning
        foreach (EnemySpawner spawner in allSpawners)
        {
            if (spawner != null)
            {
                // Disabling the component rather than its GameObject halts its Unity callbacks
                // such as Update while leaving the object in the scene.
                spawner.enabled = false;
                Debug.Log("BossSpawner: Disabled spawner " + spawner.name);
            }
        }

        BatSpawner[] batSpawners = FindObjectsByType<BatSpawner>(FindObjectsSortMode.None);
        foreach (BatSpawner batSpawner in batSpawners)
        {
            if (batSpawner != null)
            {
                batSpawner.enabled = false;
                Debug.Log("BossSpawner: Disabled bat spawner " + batSpawner.name);
            }
        }

        // difficultyIncreaseStopped keeps StopDifficultyIncrease to a single call; a null timer
        // skips it and leaves the flag false.
        if (gameTimer != null && !difficultyIncreaseStopped)
        {
            gameTimer.StopDifficultyIncrease();
            difficultyIncreaseStopped = true;
        }

        // Determine spawn position
        Vector3 spawnPos = spawnPosition;
        // A zero vector means "not set"; an intentional spawn at the origin is therefore
        // impossible and falls back to 10 units from the player toward the map's centre (the
        // origin; right of a player standing on it), or the origin if no player is found.
        if (spawnPos == Vector3.zero)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
            {
                player = GameObject.Find("player");
            }
            if (player != null)
            {
                // Example: a player at (3, 4) gives a direction of (-0.6, -0.8) and a spawn point
                // of (-3, -4). A player exactly on the origin normalizes to zero, hence the
                // right-hand fallback.
                Vector3 towardCentre = (Vector3.zero - player.transform.position).normalized;
                spawnPos = player.transform.position + (towardCentre == Vector3.zero ? Vector3.right : towardCentre) * 10f;
            }
        }

        if (bossPrefab != null)
        {
            currentBoss = Instantiate(bossPrefab, spawnPos, Quaternion.identity);
            currentBoss.name = "Boss";

            BossEnemy bossEnemy = currentBoss.GetComponent<BossEnemy>();
            if (bossEnemy == null)
            {
                bossEnemy = currentBoss.AddComponent<BossEnemy>();
            }
            bossEnemy.Initialize();

            if (FindAnyObjectByType<GameWinManager>() == null)
            {
                GameObject winManagerObject = new GameObject("GameWinManager");
                winManagerObject.AddComponent<GameWinManager>();
                Debug.Log("BossSpawner: Created GameWinManager to check for boss death");
            }

            Debug.Log("BossSpawner: Boss spawned and initialized from prefab");
            return;
        }

        // Fall back to a scaled-up regular enemy
        GameObject enemyPrefab = Resources.Load<GameObject>("Enemy");
        // Without a Resources asset named Enemy, the first live spawner with an assigned
        // enemyPrefab supplies it; the spawners are disabled by now, but their fields can still be
        // read.
        if (enemyPrefab == null)
        {
            foreach (EnemySpawner spawner in allSpawners)
            {
                if (spawner != null && spawner.enemyPrefab != null)
                {
                    enemyPrefab = spawner.enemyPrefab;
                    break;
                }
            }
        }

        if (enemyPrefab != null)
        {
            currentBoss = Instantiate(enemyPrefab, spawnPos, Quaternion.identity);
            currentBoss.name = "Boss";

            Enemy enemy = currentBoss.GetComponent<Enemy>();
            if (enemy != null)
            {
                // These overwrite the prefab's values on the new instance; Enemy.Start later
                // copies maxHealth into currentHealth, so both end at 1000.
                enemy.maxHealth = 1000;
                enemy.currentHealth = 1000;
                enemy.damage = 50;
                enemy.moveSpeed = 1.5f;
            }

            // Each component is added only when missing, so a prefab's own physics, collider and
            // renderer are kept.
            if (currentBoss.GetComponent<Rigidbody2D>() == null)
            {
                Rigidbody2D rb = currentBoss.AddComponent<Rigidbody2D>();
                rb.constraints = RigidbodyConstraints2D.FreezeRotation;
                rb.gravityScale = 0f;
            }

            if (currentBoss.GetComponent<Collider2D>() == null)
            {
                CircleCollider2D collider = currentBoss.AddComponent<CircleCollider2D>();
                collider.radius = 0.5f;
            }

            if (currentBoss.GetComponent<SpriteRenderer>() == null)
            {
                SpriteRenderer sr = currentBoss.AddComponent<SpriteRenderer>();
                CreateBossSprite(sr);
            }

            // The doubled scale also doubles the added collider, so radius 0.5 becomes 1 world
            // unit, and the 64-pixel sprite at 100 pixels per unit spans 1.28 units.
            currentBoss.transform.localScale = Vector3.one * 2f;

            BossEnemy bossEnemy = currentBoss.AddComponent<BossEnemy>();
            bossEnemy.Initialize();

            Debug.Log("BossSpawner: Boss created from enemy prefab and initialized");
            return;
        }

        // Reached only when neither bossPrefab, the Enemy resource nor any spawner prefab exists;
        // bossSpawned stays true, so no retry happens.
        Debug.LogError("BossSpawner: Could not find enemy prefab to create boss!");
    }

    public bool IsBossAlive()
    {
        // A destroyed boss compares equal to null under Unity's object equality, so once Enemy.Die
        // destroys it this returns false.
        return currentBoss != null && !currentBoss.GetComponent<Enemy>().IsDead();
    }

    /// <summary>
    /// Builds a 64×64 texture with an opaque red disc of radius 30 pixels centred in it and
    /// transparent corners, then wraps it in a centre-pivoted sprite at 100 pixels per unit.
    /// </summary>
    void CreateBossSprite(SpriteRenderer sr)
    {
        int size = 64;
        Texture2D texture = new Texture2D(size, size);
        Color[] pixels = new Color[size * size];
        Vector2 center = new Vector2(size / 2f, size / 2f);
        float radius = size / 2f - 2;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                Vector2 pos = new Vector2(x, y);
                if (Vector2.Distance(pos, center) <= radius)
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

        sr.sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        sr.color = Color.red;
    }
}
