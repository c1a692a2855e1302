using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon driven by PlayerAttack: it performs the attack and keeps its own damage, range,
/// cooldown and special effects, so stats carry over when SwitchAttackType swaps weapons.
/// </summary>
public interface IAttackType
{
    void PerformAttack(Vector3 playerPosition, Vector2 attackDirection, PlayerAttack attackComponent);

    int GetDamage();
    void SetDamage(int value);

    float GetRange();
    void SetRange(float value);

    float GetCooldown();
    void SetCooldown(float value);

    void ApplySpecialEffects(List<UpgradeSystem.UpgradeType> effects);
}
