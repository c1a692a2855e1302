using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// While enabled, spawns a fast, weak Enemy named "Bat" every spawnInterval seconds at a random
/// point around the player, clamped to the map, up to maxBats alive at once.
/// </summary>
public class BatSpawner : MonoBehaviour
{
    [Tooltip("Maximum number of bats alive at once")]
    public int maxBats = 5;

    [Tooltip("Time between spawns (in seconds)")]
    public float spawnInterval = 4f;

    [Tooltip("Minimum distance from player to spawn")]
    public float minSpawnDistance = 15f;

    [Tooltip("Maximum distance from player to spawn")]
    public float maxSpawnDistance = 25f;

    [Header("Bat Stats")]
    [Tooltip("Health of each bat (basic enemy: 50)")]
    public int batHealth = 20;

    [Tooltip("Contact damage of each bat (basic enemy: 10)")]
    public int batDamage = 5;

    [Tooltip("Speed of each bat (basic enemy: 2)")]
    public float batSpeed = 4f;

    [Tooltip("Experience points awarded when a bat is defeated")]
    public int experienceValue = 5;

    private const float spawnPadding = 2f;

    private Transform player;
    private MapBounds mapBounds;
    private Sprite batSprite;
    private float spawnTimer = 0f;
    private List<GameObject> spawnedBats = new List<GameObject>();

    void Start()
    {
        mapBounds = FindAnyObjectByType<MapBounds>();

        batSprite = Resources.Load<Sprite>("bat_enemy");
        if (batSprite == null)
        {
            Debug.LogWarning($"BatSpawner ({gameObject.name}): bat_enemy sprite not found - bats use the default enemy visual");
        }
    }

    // Runs only while the component is enabled, so BossSpawner's disable stops spawning and
    // GameWinManager's enable resumes it; deltaTime is 0 while the game is paused.
    void Update()
    {
        // Destroyed bats compare equal to null, so the cap counts only living ones.
        spawnedBats.RemoveAll(bat => bat == null);

        spawnTimer += Time.deltaTime;
        if (spawnTimer < spawnInterval)
            return;
        spawnTimer = 0f;

        if (player == null)
        {
            FindPlayer();
        }
        if (player != null && spawnedBats.Count < maxBats)
        {
            spawnedBats.Add(SpawnBat(GetSpawnPosition()));
        }
    }

    void FindPlayer()
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj == null)
        {
            playerObj = GameObject.Find("player");
        }
        if (playerObj != null)
        {
            player = playerObj.transform;
        }
    }

    /// <summary>
    /// A point minSpawnDistance to maxSpawnDistance from the player (beyond the camera's view),
    /// clamped inside the map walls; near an edge the clamp can bring it closer.
    /// </summary>
    Vector2 GetSpawnPosition()
    {
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        float distance = Random.Range(minSpawnDistance, maxSpawnDistance);
        Vector2 pos = (Vector2)player.position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;

        // Same 100×100 default as EnemySpawner when there is no MapBounds.
        float halfWidth = mapBounds != null ? mapBounds.mapWidth / 2f : 50f;
        float halfHeight = mapBounds != null ? mapBounds.mapHeight / 2f : 50f;
        return new Vector2(
            Mathf.Clamp(pos.x, -halfWidth + spawnPadding, halfWidth - spawnPadding),
            Mathf.Clamp(pos.y, -halfHeight + spawnPadding, halfHeight - spawnPadding)
        );
    }

    /// <summary>
    /// Built like EnemySpawner.CreateBasicEnemy; Enemy does the chasing, contact damage, XP and
    /// kill count, and draws its own circle when there is no bat sprite.
    /// </summary>
    GameObject SpawnBat(Vector2 position)
    {
        GameObject bat = new GameObject("Bat");
        bat.transform.position = position;

        if (batSprite != null)
        {
            bat.AddComponent<SpriteRenderer>().sprite = batSprite;
        }

        // Rigidbody2D is added before Enemy, which requires one; Enemy.Start sets it up for
        // top-down movement.
        bat.AddComponent<Rigidbody2D>();
        bat.AddComponent<CircleCollider2D>();

        Enemy enemy = bat.AddComponent<Enemy>();
        enemy.maxHealth = batHealth;
        enemy.currentHealth = batHealth;
        enemy.damage = batDamage;
        enemy.moveSpeed = batSpeed;
        enemy.experiencePoints = experienceValue;
        return bat;
    }
}
