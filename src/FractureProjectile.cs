/*
 * Damages enemies within a 0.3-unit radius of the projectile each frame and destroys the
 * projectile once it is maxDistance from its starting point.
 */
using UnityEngine;
using System.Collections.Generic;

public class FractureProjectile : MonoBehaviour
{
    private int damage;
    private float maxDistance;
    private Vector3 startPosition;
    /// <summary>
    /// Remembers which enemies were already damaged, so an enemy that stays inside the circle is
    /// not hit again every frame.
    /// </summary>
    private HashSet<Enemy> hitEnemies = new HashSet<Enemy>();

    public void Initialize(int dmg, float maxDist)
    {
        damage = dmg;
        maxDistance = maxDist;
        // The start point is captured here, so Initialize must be called after the projectile is
        // placed. Without Initialize, maxDistance stays 0 and the first Update destroys the
        // projectile.
        startPosition = transform.position;
    }

    void Update()
    {
        // Check distance
        if (Vector3.Distance(transform.position, startPosition) >= maxDistance)
        {
            Destroy(gameObject);
            return;
        }

        // Check for enemies in range
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, 0.3f);
        foreach (Collider2D col in hitColliders)
        {
            Enemy enemy = col.GetComponent<Enemy>();
            if (enemy != null && !enemy.IsDead() && !hitEnemies.Contains(enemy))
            {
                enemy.TakeDamage(damage);
                hitEnemies.Add(enemy);
            }
        }
    }
}
