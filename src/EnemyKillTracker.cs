/*
 * Keeps a static kill count and a set of callbacks that Enemy.Die triggers with each dead enemy's
 * position.
 */
using UnityEngine;
using System;

public static class EnemyKillTracker
{
    private static int totalKills = 0;
    private static Action<Vector3> onEnemyKilled;

    public static void RegisterKill(Vector3 position)
    {
        totalKills++;
        onEnemyKilled?.Invoke(position);
    }

    public static int GetTotalKills()
    {
        return totalKills;
    }

    public static void SubscribeToKills(Action<Vector3> callback)
    {
        onEnemyKilled += callback;
    }

    public static void UnsubscribeFromKills(Action<Vector3> callback)
    {
        onEnemyKilled -= callback;
    }

    /// <summary>
    /// Only the count is cleared; subscribers stay registered.
    /// </summary>
    public static void Reset()
    {
        totalKills = 0;
    }
}
