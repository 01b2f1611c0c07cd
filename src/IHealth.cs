/*
 * Contract for damageable objects: take damage, die, run a hit coroutine, play effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IHealth
{
    void TakeDamage(int damage);

    void Death();
    IEnumerator BeHit(int damage);

    void VFX();
}
