/*
 * Switches HUD elements between the hand and item crosshair, the pickup prompt, the throw hint and
 * an out-of-ammo message. It reacts to the player's ItemHolder and PlayerInteract events, which it
 * subscribes to in Start through Player.Instance. After an item is dropped, the pickup prompt is
 * held back for 0.1 s. A selection made in that window is remembered and shown once waitForPickup
 * finishes. The held Weapon's out-of-ammo event is subscribed while it is held and removed when
 * the hand empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHUDManager : MonoBehaviour
{
    [Header("Crosshair")]
    [SerializeField]private Transform CrosshaitItem;
    [SerializeField]private Transform CrosshairHand;
    [Header("Pickup")]
    [SerializeField]private Transform pickupIcon;
    [SerializeField]private Transform pickupText;
    [Header("Throw")]
    [SerializeField]private Transform throwText;
    [Header("Out of Ammo")]
    [SerializeField]private Transform outOfAmmoText;

    /// <summary>
    /// False during the 0.1 s after a drop, when new pickup prompts are deferred.
    /// </summary>
    private bool canShowPickup = true;
    /// <summary>
    /// Records that an item was selected during that lockout, so waitForPickup can show the prompt
    /// afterwards.
    /// </summary>
    private bool waitingForPickup = false;

    private Weapon weapon;
    private void Awake()
    {
        CrosshairHand.gameObject.SetActive(true);
        CrosshaitItem.gameObject.SetActive(false);
        pickupIcon.gameObject.SetActive(false);
        pickupText.gameObject.SetActive(false);
        throwText.gameObject.SetActive(false);
        outOfAmmoText.gameObject.SetActive(false);
    }
    private void Start()
    {
        Transform player = Player.Instance;
        player.GetComponent<ItemHolder>().OnItemChanged += ItemHolder_OnItemChanged;
        player.GetComponent<PlayerInteract>().OnItemSelected += PlayerInteract_OnItemSelected;
    }

    private void ItemHolder_OnItemChanged(object sender, ItemHolder.OnItemChangedEventArgs args)
    {
        if(args.item == null)
        {
            CrosshairHand.gameObject.SetActive(true);
            CrosshaitItem.gameObject.SetActive(false);
            outOfAmmoText.gameObject.SetActive(false);
            throwText.gameObject.SetActive(false);
            // The stored weapon is unsubscribed but kept in the field. A later unsubscribe of the
            // same handler has no effect.
            if(weapon != null)
            {
                weapon.OnOutOfAmmo -= Item_OnOutOfAmmo;
            }

            // If the player drops an item and an item is selected straight away, the prompt waits
            // until the coroutine re-enables it.
            canShowPickup = false;
            StartCoroutine(waitForPickup());
            
        }else{
            CrosshairHand.gameObject.SetActive(false);
            CrosshaitItem.gameObject.SetActive(true);
            pickupIcon.gameObject.SetActive(false);
            pickupText.gameObject.SetActive(false);

            // Only Weapon items raise out-of-ammo, so other items leave the subscription
            // untouched.
            if(args.item is Weapon _weapon)
            {
                weapon = _weapon;
                _weapon.OnOutOfAmmo += Item_OnOutOfAmmo;
            }
        }
    }
    private void PlayerInteract_OnItemSelected(object sender, PlayerInteract.EventArgsOnItemSelected args)
    {
        if( args.item != null)
        {
            if(!canShowPickup)
            {
                waitingForPickup = true;
            }
            else
            {
                pickupIcon.gameObject.SetActive(true);
                pickupText.gameObject.SetActive(true);
            }            
        }else{
            pickupIcon.gameObject.SetActive(false);
            pickupText.gameObject.SetActive(false);
            // Deselecting cancels a deferred prompt, so the coroutine will not show it when the
            // lockout ends.
            waitingForPickup = false;
        }
    }

    private void Item_OnOutOfAmmo(object sender, EventArgs e)
    {
        // The message flashes for one second, but the throw hint stays until the held item becomes
        // null.
        StartCoroutine(showOutOfAmmo());
        throwText.gameObject.SetActive(true);
    }
    
    private IEnumerator showOutOfAmmo()
    {
        outOfAmmoText.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        outOfAmmoText.gameObject.SetActive(false);
    }
    
    private IEnumerator waitForPickup()
    {
        yield return new WaitForSeconds(0.1f);
        canShowPickup = true;
        if(waitingForPickup)
        {
            pickupIcon.gameObject.SetActive(true);
            pickupText.gameObject.SetActive(true);
        }
    }
}
