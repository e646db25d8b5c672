/*
 * Weapon stats; burstCount and bulletsPerShot default to 1, holdRotation to identity.
 */
using UnityEngine;

public class WeaponSO : ScriptableObject
{
    public float fireRate;
    public int burstCount = 1;
    public float timeBetweenBurstBullets;
    public int bulletsPerShot = 1;
    public float spread;
    public float bulletSpeed;
    public int maxAmmo;
    public float horizontalSpin;
    public float verticalSpin;
    public Vector3 holdPosition;
    public Quaternion holdRotation = Quaternion.identity;
}
