/*
 * Item definition: name, prefab, and weapon stats when isWeapon.
 */
using UnityEngine;

public class ItemSO : ScriptableObject
{
    public Transform prefab;
    public string itemName;
    public bool isWeapon;
    public WeaponSO weaponSO;
}
