/*
 * Declares a single damage call carrying an amount, knockback vector and stun duration.
 */
using UnityEngine;

public interface IDamageable
{
    void Damage(int damage, Vector2 knockback, float stunTime);
}
