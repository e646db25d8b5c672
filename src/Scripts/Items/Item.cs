/*
 * Defines the shared behaviour of holdable physics objects: spawning into a holder, picking up,
 * dropping with a throw and breaking on impact, with subclasses supplying only Attack.
 * SetItemParent is the single entry point: it sends a holder with a container to PickUp and a null
 * holder to Drop, and itemParent records the current holder. While held, the Rigidbody is
 * kinematic and follows the container; once dropped it is simulated and thrown along the holder's
 * item center. A free item that strikes a Damageable other than its last thrower calls Hit on it
 * and destroys itself after a particle burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Item : MonoBehaviour
{
    [Header("Base References")]
    [SerializeField] protected ItemSO itemSO;
    [SerializeField] protected Transform[] itemVisuals;
    [SerializeField] protected ParticleSystem destructionParticles;

    [Header("Base Item Settings")]
    [SerializeField] protected float horizontalThrowStrength = 10f;
    [SerializeField] protected float verticalThrowStrength = 5f;


    protected ItemHolder itemParent;

    protected Rigidbody rb;

    /// <summary>
    /// Transform of the last holder that threw this item; collisions with it are skipped, and it
    /// stays set after the item lands.
    /// </summary>
    protected Transform ignoreCollision;


    public abstract void Attack();


    /// <summary>
    /// Starts in the same free physics state that ToggleItemRigidbody(false) sets; SpawnItem can
    /// switch it to held right after Instantiate.
    /// </summary>
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();

        rb.isKinematic = false;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    public ItemHolder GetItemParent()
    {
        return itemParent;
    }

    /// <summary>
    /// Rejects a move from no holder to no holder and a grab while already held, so an item must be
    /// dropped before another holder takes it.
    /// </summary>
    public void SetItemParent(ItemHolder itemHolder)
    {
        Transform itemContainer;

        if (itemHolder != null)
        {
            itemContainer = itemHolder.GetItemContainer();
        }
        else
        {
            itemContainer = null;
        }


        if(itemParent == null && itemHolder == null)
        {
            Debug.LogError("Item parent and item holder are both null");
            return;
        }
        if (itemParent != null && itemHolder != null)
        {
            Debug.LogError("Item is already being held");
            return;
        }


        // A null holder reaches Drop, which throws the item from its current holder.
        if (itemContainer == null)
        {
            Drop(itemHolder);
        }
        else
        {
            PickUp(itemHolder);
        }
    }

    private void Drop(ItemHolder itemHolder)
    {
        // Stops any coroutine running on this item, including DestroySelfCR.
        StopAllCoroutines();

        itemParent.ClearItem();

        // Snaps to the holder's item center before unparenting; SetParent(null) keeps the world
        // pose, so the throw starts there and follows that center's forward axis.
        transform.SetParent(itemParent.GetItemCenter());
        itemParent = null;

        SetItemLayer("Item");
        SetItemShadows(true);

        // Must become non-kinematic before AddThrowForceToItem, since forces have no effect on a
        // kinematic body.
        ToggleItemRigidbody(false);

        transform.localRotation = Quaternion.Euler(Vector3.zero);
        transform.localPosition = Vector3.zero;

        transform.SetParent(null);


        AddThrowForceToItem();
    }

    private void PickUp(ItemHolder itemHolder)
    {
        itemHolder.SetItem(this);

        transform.SetParent(itemHolder.GetItemContainer());
        itemParent = itemHolder;

        // Only an item held by the player moves to the Hand layer and loses its shadows; other
        // holders leave the layer unchanged.
        if (itemHolder.IsPlayer())
        {
            SetItemLayer("Hand");
            SetItemShadows(false);
        }

        ToggleItemRigidbody(true);

        transform.localRotation = Quaternion.Euler(Vector3.zero);
        transform.localPosition = Vector3.zero;
    }

    public bool HasItemParent()
    {
        return itemParent != null;
    }

    private void SetItemLayer(string layer)
    {
        foreach(Transform item in itemVisuals)
        {
            item.gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }
    private void SetItemShadows(bool enableShadows)
    {
        foreach(Transform item in itemVisuals)
        {
            item.gameObject.GetComponent<MeshRenderer>().shadowCastingMode = enableShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
    private void ToggleItemRigidbody(bool toggleOn)
    {
        rb.isKinematic = toggleOn;
        rb.interpolation = toggleOn ? RigidbodyInterpolation.None : RigidbodyInterpolation.Interpolate;
        rb.collisionDetectionMode = toggleOn ? CollisionDetectionMode.Discrete : CollisionDetectionMode.ContinuousDynamic;
    }
    /// <summary>
    /// VelocityChange adds speed regardless of mass, so with the defaults the item leaves at 10
    /// along forward plus 5 upward.
    /// </summary>
    private void AddThrowForceToItem()
    {
        rb.AddForce(transform.forward * horizontalThrowStrength, ForceMode.VelocityChange);
        rb.AddForce(Vector3.up * verticalThrowStrength, ForceMode.VelocityChange);


        float verticalSpin;
        float horizontalSpin = 0.07f;

        if (itemSO.isWeapon)
        {
            horizontalSpin = itemSO.weaponSO.horizontalSpin;
            verticalSpin = itemSO.weaponSO.verticalSpin;
        }
        else
        {
            verticalSpin = 0.02f;
        }
        // The integer overload excludes its upper bound, so this yields -1 or 0 and flips the spin
        // about half the time; a non-weapon ends up with torque (0.02, ±0.07, 0).
        if (Random.Range(-1, 1) >= 0)
        {
            horizontalSpin *= -1;
        }
        rb.AddTorque(new Vector3(verticalSpin, horizontalSpin, 0), ForceMode.VelocityChange);
    }

    /// <summary>
    /// Frees the holder's slot at once, while the object itself lives one more second for the
    /// particle effect.
    /// </summary>
    protected void DestroySelf()
    {
        if (itemParent != null)
        {
            itemParent.ClearItem();
        }

        StartCoroutine(DestroySelfCR());
    }

    private IEnumerator DestroySelfCR()
    {
        foreach(Transform itemVisual in itemVisuals)
        {
            itemVisual.gameObject.SetActive(false);
        }
        destructionParticles.Play();

        // WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens
        // this delay.
        yield return new WaitForSeconds(1);

        Destroy(gameObject);
    }
    
    public static Item SpawnItem(ItemSO itemSO, ItemHolder itemHolder)
    {
        Transform itemTransform = Instantiate(itemSO.prefab);
        Item item = itemTransform.GetComponent<Item>();

        item.SetItemParent(itemHolder);

        return item;
    }

    public ItemSO GetItemSO()
    {
        return itemSO;
    }

    public Transform[] GetItemVisuals()
    {
        return itemVisuals;
    }

    /// <summary>
    /// Needs a current holder; its transform is remembered so the item does not hit the thrower as
    /// it leaves.
    /// </summary>
    public void Throw()
    {
        ignoreCollision = itemParent.gameObject.transform;

        SetItemParent(null);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // A held item never deals damage; only a free (thrown or dropped) item does.
        if (HasItemParent()) return;
        if (ignoreCollision == collision.gameObject.transform) return;


        if(collision.gameObject.TryGetComponent<Damageable>(out var damageable))
        {
            damageable.Hit();
            DestroySelf();
        }
    }
}
