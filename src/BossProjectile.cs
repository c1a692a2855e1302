/*
 * Boss projectile that damages the first live player it touches and is destroyed on that hit, on
 * any solid collider, or after five seconds. Initialize supplies the damage and stamps the spawn
 * time the lifetime counts from.
 */
using UnityEngine;

public class BossProjectile : MonoBehaviour
{
    private int damage;
    private Vector3 targetPosition;
    private float lifetime = 5f;
    private bool hasHit = false;
    private float spawnTime;
    
    public void Initialize(int projectileDamage, Vector3 targetPos)
    {
        damage = projectileDamage;
        targetPosition = targetPos;
        spawnTime = Time.time;
    }
    
    void Start()
    {
        // Make sure collisions on the Default layer are enabled
        if (GetComponent<Collider2D>() != null)
        {
            // Changes the global physics matrix, re-enabling Default-to-Default contacts for every
            // body on that layer.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Default"), false);
        }
    }
    
    void Update()
    {
        // Destroy after lifetime
        if (Time.time - spawnTime >= lifetime)
        {
            Destroy(gameObject);
        }
    }
    
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Destroy takes effect only at the end of the frame, so this flag stops a second trigger
        // from damaging again.
        if (hasHit)
            return;
        
        // Hit player
        if (collision.gameObject.CompareTag("Player"))
        {
            PlayerHealth playerHealth = collision.gameObject.GetComponent<PlayerHealth>();
            // A player without PlayerHealth, or one already dead, is passed through, since the
            // next branch excludes the player tag.
            if (playerHealth != null && !playerHealth.IsDead())
            {
                playerHealth.TakeDamage(damage);
                hasHit = true;
                Destroy(gameObject);
            }
        }
        // Hit walls or obstacles
        else if (!collision.isTrigger && !collision.gameObject.CompareTag("Player"))
        {
            Destroy(gameObject);
        }
    }
    
    void OnTriggerExit2D(Collider2D collision)
    {
        // Do nothing - keep projectile going
    }
}
