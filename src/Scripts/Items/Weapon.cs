/*
 * Fires bullets from the holder's item center in bursts of pellet groups with random spread,
 * limited by a fire-rate timer. Attack calls Shoot only when the timer has run out. Shoot resets
 * the timer and restarts the FireBurst coroutine, which fires one pellet group per step. Ammo is
 * counted only when a player holds the weapon. At zero, one Attack raises OnOutOfAmmo and the next
 * Attack throws the weapon. A collision with ammo at zero or below destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : Item
{
    [Header("References")]
    [SerializeField] private GameObject bulletPrefab;


    private float shotTimer;
    /// <summary>
    /// For the player, 0 means the out-of-ammo event is still to fire, and -1 or less means Attack
    /// throws instead.
    /// </summary>
    private int remainingAmmo = 0;



    public event EventHandler OnOutOfAmmo;


    private void Start()
    {
        shotTimer = itemSO.weaponSO.fireRate;
        remainingAmmo = itemSO.weaponSO.maxAmmo;
    }

    private void Update()
    {
        // Stops decreasing once below zero; Attack treats any value of zero or less as ready.
        if(shotTimer >= 0)
        {
            shotTimer -= Time.deltaTime;
        }
    }



    public override void Attack()
    {
        if (itemParent.IsPlayer())
        {
            if (remainingAmmo == 0)
            {
                StopAllCoroutines();
                OnOutOfAmmo?.Invoke(this, EventArgs.Empty);
                // Dropping to -1 sends the next Attack to the throw branch, so OnOutOfAmmo fires
                // only once.
                remainingAmmo -= 1;
                return;
            }
            else if(remainingAmmo <= -1)
            {
                StopAllCoroutines();
                Throw();
                return;
            }
        }


        if (shotTimer <= 0)
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        shotTimer = itemSO.weaponSO.fireRate;

        // Cancels any burst still running, so a new shot never overlaps the previous one.
        StopAllCoroutines();
        StartCoroutine(FireBurst(itemSO.weaponSO.burstCount, itemSO.weaponSO.timeBetweenBurstBullets));
    }


    private IEnumerator FireBurst(int remainingBulletCount, float timeBetweenBullets)
    {
        if(remainingBulletCount == 0)
        {
            yield break;
        }


        FirePellet();
        remainingBulletCount -= 1;

        yield return new WaitForSeconds(timeBetweenBullets);


        // Each step starts a fresh coroutine for the remaining count. With a burstCount of 3 and a
        // gap t, it fires at 0, t and 2t, and the fourth step stops.
        StartCoroutine(FireBurst(remainingBulletCount, timeBetweenBullets));
    }
    private void FirePellet()
    {
        List<GameObject> pelletBullets = new List<GameObject>();
        for (int i = 0; i < itemSO.weaponSO.bulletsPerShot; i++)
        {
            pelletBullets.Add(FireBullet());
        }
        // Every pellet is handed the whole group, itself included, through AddIgnoredCollider.
        foreach(GameObject bullet in pelletBullets)
        {
            bullet.GetComponent<Bullet>().AddIgnoredCollider(pelletBullets);
        }
    }
    private GameObject FireBullet()
    {
        // Creating the spread effect
        float horizontalSpreadAmount = UnityEngine.Random.Range(-itemSO.weaponSO.spread, itemSO.weaponSO.spread);
        float verticalSpreadAmount = UnityEngine.Random.Range(-itemSO.weaponSO.spread, itemSO.weaponSO.spread);
        Vector3 spread = new Vector3(horizontalSpreadAmount, verticalSpreadAmount, 0);


        Transform itemCenter = itemParent.GetItemCenter();


        GameObject bullet = Instantiate(bulletPrefab, itemCenter.position, itemCenter.rotation);
        Rigidbody bulletRB = bullet.GetComponent<Rigidbody>();

        // Adds up to ±spread degrees to the x and y Euler angles around the item center's aim.
        bullet.transform.rotation = Quaternion.Euler(bullet.transform.rotation.eulerAngles + spread);
        bulletRB.linearVelocity = bullet.transform.forward * itemSO.weaponSO.bulletSpeed;

        bullet.GetComponent<Bullet>().AddIgnoredCollider(itemParent.gameObject);

        // Counted per bullet, so one group with a bulletsPerShot of 5 uses five rounds.
        if (itemParent.IsPlayer())
        {
            remainingAmmo -= 1;
        }
        return bullet;
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        if(remainingAmmo <= 0)
        {
            DestroySelf();
        }
    }
}
