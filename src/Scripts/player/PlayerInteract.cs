/*
 * Lets the player pick up, use, throw and punch, based on a forward ray from the camera. Each
 * frame, while empty-handed, it advances two cooldown timers and updates which item is under the
 * crosshair, raising OnItemSelected. Attack input uses the held item if there is one, otherwise
 * picks up the selected item, otherwise punches; interact input throws the held item and restarts
 * the pickup cooldown. OnInteraction fires after each action that goes through.
 */
using System;
using System.Linq;
using UnityEngine;

public class PlayerInteract : MonoBehaviour
{
    [Header("References")]
    [SerializeField]private Transform cameraTransform;
    [SerializeField]private LayerMask itemLayer;
    [SerializeField]private LayerMask enemyLayer;

    [Header("Settings")]
    [SerializeField, Range(1,5)]private float interactDistance = 2.5f;
    [SerializeField]private float timeBetweenInteractions = 0.27f;
    [SerializeField]private float timeBetweenPunches = 0.5f;
    /// <summary>
    /// Count up from zero and stop growing once they reach their limits, so a value at or above the
    /// limit means the action is ready.
    /// </summary>
    private float timeSinceLastInteraction = 0f;
    private float timeSinceLastPunch = 0f;

    private ItemHolder itemHolder;
    private Item selectedItem;

    public event EventHandler OnInteraction;
    public event EventHandler<EventArgsOnItemSelected> OnItemSelected;
    public class EventArgsOnItemSelected : EventArgs
    {
        public Item item;
    }

    private void Awake()
    {
        InputManager.OnAttackPerformedEvent += Attack;
        InputManager.OnInteractPerformedEvent += Interact;
    }
    private void Start()
    {  
        itemHolder = transform.GetComponent<ItemHolder>();
    }
    private void Update()
    {
        // While holding an item, the timers and selection freeze, so selectedItem keeps whatever
        // it held at pickup.
        if(itemHolder.HasItem()) return;

        if(timeSinceLastInteraction < timeBetweenInteractions)
        {
            timeSinceLastInteraction += Time.deltaTime;
        }
        if (timeSinceLastPunch < timeBetweenPunches)
        {
            timeSinceLastPunch += Time.deltaTime;
        }
        UpdateSelectedItem();
    }
    private void OnDestroy()
    {
        InputManager.OnAttackPerformedEvent -= Attack;
        InputManager.OnInteractPerformedEvent -= Interact;
    }

    private void UpdateSelectedItem()
    {
        // The layer test shifts 1 by the layer index and masks it, e.g. layer 8 gives 256, which
        // must be set in itemLayer. Items that already have a parent are not selectable.
        if(Physics.Raycast(cameraTransform.position, cameraTransform.forward, out RaycastHit hit, interactDistance)
            && (1 << hit.transform.gameObject.layer & itemLayer) != 0
            && hit.transform.TryGetComponent<Item>(out Item item) && !item.HasItemParent())
        {
            selectedItem = item;  
            // Fires every frame the ray stays on a valid item, not just when the target changes.
            OnItemSelected?.Invoke(this, new EventArgsOnItemSelected
            {
                item = selectedItem
            });
        }else if(selectedItem != null){
            // Clears the selection and fires once with a null item, so listeners can hide any
            // highlight.
            selectedItem = null;
            OnItemSelected?.Invoke(this, new EventArgsOnItemSelected
            {
                item = selectedItem
            });
        }
    }
    private void Attack(object sender, EventArgs args)
    {
        // The held item takes priority and has no cooldown here.
        if(itemHolder.HasItem()) {
            itemHolder.GetItem().Attack();
            OnInteraction?.Invoke(this, EventArgs.Empty);
        } else if(selectedItem != null){
            if(timeSinceLastInteraction < timeBetweenInteractions) return;

            PickUp();
            OnInteraction?.Invoke(this, EventArgs.Empty);
        } else {
            // Punching only needs its own cooldown; a miss still resets the timer and raises
            // OnInteraction.
            if(timeSinceLastPunch < timeBetweenPunches) return;
            
            Punch();
            OnInteraction?.Invoke(this, EventArgs.Empty);
        }
    }
    
    private void Interact(object sender, EventArgs args)
    {
        if(itemHolder.HasItem()){
            // Resetting this timer stops an immediate pickup right after a throw for
            // timeBetweenInteractions seconds.
            timeSinceLastInteraction = 0f; 
            itemHolder.GetItem().Throw();
            OnInteraction?.Invoke(this, EventArgs.Empty);
        }
    }
    private void PickUp()
    {
        if(selectedItem == null) return;

        selectedItem.SetItemParent(itemHolder);
    }

    private void Punch()
    {
        timeSinceLastPunch = 0f;
        
        Debug.Log("Punching!");
        if(Physics.Raycast(cameraTransform.position, cameraTransform.forward, out RaycastHit hit, interactDistance))
        {
            // Anything outside enemyLayer blocks the punch, even if it has a Damageable.
            if((1 << hit.transform.gameObject.layer & enemyLayer) == 0) return;

            if(hit.transform.TryGetComponent<Damageable>(out Damageable damageable))
            {
                Debug.Log("Enemy hit!");
                damageable.Hit();
            }
        }
    }

    
    private void OnDrawGizmos()
    {
        // Editor-only helper: colours the reach sphere red if any enemy collider is within
        // interactDistance, green if only items are, and blue otherwise, then draws the
        // interaction ray in magenta.
        Collider[] hitColliders = Physics.OverlapSphere(cameraTransform.position, interactDistance);
        Collider[] inEnemyLayer = hitColliders.Where(collider => (1 << collider.gameObject.layer & enemyLayer) != 0).ToArray();
        Collider[] inItemLayer = hitColliders.Where(collider => (1 << collider.gameObject.layer & itemLayer) != 0).ToArray();
        
        if(inEnemyLayer.Length > 0)
        {
            Gizmos.color = Color.red;
        } else if(inItemLayer.Length > 0)
        {
            Gizmos.color = Color.green;
        } else {
            Gizmos.color = Color.blue;
        }
        Gizmos.DrawWireSphere(cameraTransform.position, interactDistance);
        Gizmos.color = Color.magenta;
        Gizmos.DrawRay(cameraTransform.position, cameraTransform.forward * interactDistance);
    }
}
