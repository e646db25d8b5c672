/*
 * Tracks an enemy's remaining hits. Each Hit stuns and throws the Enemy and spends one of three
 * points, raising OnHit until the last point starts death, while Kill throws and starts death at
 * once. Death raises OnDeath, calls Die, disables the collider and destroys the object 2.9 seconds
 * later.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
[RequireComponent(typeof(CapsuleCollider))]
public class Damageable : MonoBehaviour
{
    public event EventHandler OnHit;
    public event EventHandler OnDeath;

    private int health = 3;

    private Enemy enemy;
    private CapsuleCollider capsuleCollider;

    private void Start()
    {
        enemy = GetComponent<Enemy>();
        capsuleCollider = GetComponent<CapsuleCollider>();
    }

    public void Kill()
    {
        enemy.Throw();
        StartCoroutine(DestroySelf());
    }

    public void Hit()
    {
        enemy.Stun();

        enemy.Throw();

        // Starting from 3, the third Hit brings health to 0 and starts death instead of raising
        // OnHit.
        health--;

        if (health <= 0)
        {
            StartCoroutine(DestroySelf());
        }
        else
        {
            OnHit?.Invoke(this, EventArgs.Empty);
        }
    }

    private IEnumerator DestroySelf()
    {
        OnDeath?.Invoke(this, EventArgs.Empty);
        enemy.Die();
        capsuleCollider.enabled = false;
        yield return new WaitForSeconds(2.9f);
        Destroy(gameObject);
    }
}
