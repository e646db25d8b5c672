/*
 * Runs a NavMesh enemy as a state machine. Each Update first calls CheckForStateTransition, which
 * picks a state from line of sight to the player, whether a free weapon is nearby, and the stun
 * timer, then runs the method for the current state to steer or turn the enemy. ChangeState is the
 * only place the state changes: it stops every running coroutine, sets a new agent destination,
 * and starts the Attack or FindPath loops, which run until the next ChangeState stops them.
 * Walking, attack and pickup events are raised for listeners such as an animation manager. Static
 * enemies ignore all of this and only move when the camera's enemy-move event fires.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(ItemHolder))]
[RequireComponent(typeof(NavMeshAgent))]
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Raised by SetPath when the new destination is not the enemy's own position.
    /// </summary>
    public event System.EventHandler OnStartWalking;
    /// <summary>
    /// Raised by SetPath when the new destination equals the enemy's own position, which is how
    /// every stop is requested.
    /// </summary>
    public event System.EventHandler OnStopWalking;
    /// <summary>
    /// Raised at the start of each Attack cycle, whether the enemy fires its item or punches.
    /// </summary>
    public event System.EventHandler OnAttack;
    /// <summary>
    /// isPistol is true only when the item's name is exactly "Pistol".
    /// </summary>
    public class EventArgsOnPickup : System.EventArgs { public bool isPistol; }
    public event System.EventHandler<EventArgsOnPickup> OnPickup;

    /// <summary>
    /// Static and Dead are final: ChangeState returns at once from either, so no later state can be
    /// entered.
    /// </summary>
    private enum State { Static, Idle, Searching, Attacking, Stunned, GettingWeapon, Dead }


    [Header("Settings")]
    [SerializeField] private bool isStatic = false;
    [SerializeField] private bool showStateText = false;
    /// <summary>
    /// Radius of the OverlapSphere that TryFindItem searches for free weapons.
    /// </summary>
    [Range(5, 20)][SerializeField] private float weaponDetectionRadius = 10f;
    /// <summary>
    /// Longest ray from head height to the target weapon that still allows a pickup; the weapon
    /// must be the first thing the ray hits.
    /// </summary>
    [Range(1, 5)][SerializeField] private float pickUpDistance = 2.5f;
    /// <summary>
    /// Length of the punch ray, used both to detect punch range in AttackingState and to land the
    /// hit in Punch.
    /// </summary>
    [Range(1, 5)][SerializeField] private float punchDistance = 2.5f;

    [Header("References")]
    [SerializeField] private Transform stateTextContainer;
    [SerializeField] private TextMeshProUGUI stateText;

    [SerializeField] private ItemSO itemSO;

    /// <summary>
    /// Used as OverlapSphere filters and as bit masks tested against the layer of a raycast hit.
    /// </summary>
    [SerializeField] private LayerMask itemLayer, playerLayer;



    /// <summary>
    /// Starts as Idle, so the switch to Static in Start is accepted by ChangeState.
    /// </summary>
    private State state = State.Idle;

    private ItemHolder itemHolder;
    private NavMeshAgent agent;
    private Transform player;

    /// <summary>
    /// Counts down in StunnedState and is reset on every stun; Searching is entered once it reaches
    /// zero or below.
    /// </summary>
    private float stunTimer = MAX_STUN_TIME;
    private const float MAX_STUN_TIME = 2.167f;

    /// <summary>
    /// Weapon chosen by TryFindItem. ChangeState clears it on every change except into
    /// GettingWeapon, and Pickup clears it after a pickup.
    /// </summary>
    private Weapon closestWeapon;

    /// <summary>
    /// Edge flag for an unarmed attacker: it changes only when the player enters or leaves punch
    /// range, so the coroutines are swapped once per change and not every frame.
    /// </summary>
    private bool isInPunchingRange = false;

    private void Awake()
    {
        // Static event, so the handler is removed in OnDestroy.
        CameraController.OnEnemyMoveEvent += MoveTo;
    }

    private void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        itemHolder = GetComponent<ItemHolder>();

        // Optional starting item: it is spawned into the holder, the container is moved to the
        // weapon's hold pose, and OnPickup is raised so listeners can pick the pistol pose.
        if (itemSO != null)
        {
            itemHolder.SetItem(Item.SpawnItem(itemSO, itemHolder));

            itemHolder.GetItemContainer().transform.localPosition = itemHolder.GetItem().GetItemSO().weaponSO.holdPosition;
            itemHolder.GetItemContainer().transform.localRotation = itemHolder.GetItem().GetItemSO().weaponSO.holdRotation;

            OnPickup?.Invoke(this, new EventArgsOnPickup { isPistol = itemSO.itemName == "Pistol" });
        }

        player = Player.Instance;

        // Accepted because the state is still Idle; from now on ChangeState refuses every change.
        if (isStatic)
        {
            ChangeState(State.Static);
        }

        stateTextContainer.gameObject.SetActive(showStateText);
        stateText.text = state.ToString();

    }

    /// <summary>
    /// Transitions run first, so the state method below acts on the state chosen this frame. Static
    /// and Dead have no state method.
    /// </summary>
    private void Update()
    {
        CheckForStateTransition();

        switch (state)
        {
            case State.Idle: IdleState(); break;
            case State.Searching: SearchingState(); break;
            case State.Attacking: AttackingState(); break;
            case State.Stunned: StunnedState(); break;
            case State.GettingWeapon: GettingWeaponState(); break;
        }

        if (showStateText)
        {
            // Turns the label to face along the camera's view direction, so the text is not
            // mirrored.
            Vector3 lookDirection = (stateTextContainer.position - Camera.main.transform.position);
            stateTextContainer.LookAt(stateTextContainer.position + lookDirection);
        }
    }

    private void OnDestroy()
    {
        CameraController.OnEnemyMoveEvent -= MoveTo;
    }

    private void ChangeState(State newState)
    {
        if (state == State.Static) return;
        if (state == State.Dead) return;

        // Re-entering Stunned is allowed so that a repeated Stun restarts the timer. Any other
        // same-state change logs an error but still goes ahead.
        if (state == newState && newState != State.Stunned)
        {
            Debug.LogError("Trying to change to the same state");
        }

        // Attack, FindPath and Pickup never end by themselves, so this is how the previous state's
        // loops stop.
        StopAllCoroutines();
        // GettingWeapon keeps the target that TryFindItem set, because the case below paths to it.
        if (newState != State.GettingWeapon) closestWeapon = null;

        isInPunchingRange = false;

        switch (newState)
        {
            case State.Idle:
                // Setting the destination to the enemy's own position halts the agent and raises
                // OnStopWalking.
                SetPath(transform.position);
                break;

            case State.Attacking:
                // When armed, the enemy stands still and attacks every second. When unarmed, it
                // paths to the player every second until AttackingState finds it in punch range.
                if (itemHolder.HasItem())
                {
                    SetPath(transform.position);
                    StartCoroutine(Attack());
                }
                else
                {
                    StartCoroutine(FindPath());
                }
                break;

            case State.Stunned:
                SetPath(transform.position);
                stunTimer = MAX_STUN_TIME;
                break;

            case State.Searching:
                SetPath(player.position);
                break;

            case State.GettingWeapon:
                SetPath(closestWeapon.transform.position);
                break;

            case State.Dead:
                SetPath(transform.position);
                StopAllCoroutines();
                break;
        }

        // Assigned only after the switch, so the calls above still see the old state.
        state = newState;
        stateText.text = state.ToString();
    }

    private void CheckForStateTransition()
    {
        if (state == State.Static) return;
        if (state == State.Dead) return;

        // An unarmed enemy that is not stunned or already fetching looks for a weapon every frame.
        // This check comes before the sight check.
        if (state != State.Stunned && state != State.GettingWeapon && !itemHolder.HasItem())
        {
            if (TryFindItem())
            {
                ChangeState(State.GettingWeapon);
                return;
            }
        }

        if (state == State.Stunned)
        {
            if(stunTimer <= 0)
            {
                ChangeState(State.Searching);
            }
        }
        else
        {
            if (player == null) return;
            
            // Casts a 100-unit ray from 1.5 units above the feet toward the player. Only the first
            // hit counts, so any obstacle in between blocks sight. If nothing is hit, the state
            // does not change.
            if(Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), player.position - transform.position, out RaycastHit hit, 100f))
            {
                // Layer bit test. For example, a hit on layer 8 gives 1<<8 = 256, which is nonzero
                // only if playerLayer includes layer 8.
                if (((1 << hit.transform.gameObject.layer) & playerLayer) != 0)
                {
                    if (state == State.Idle || state == State.Searching)
                    {
                        ChangeState(State.Attacking);
                    }
                }
                else
                {
                    // When sight is lost, an attacker goes searching toward the player's current
                    // position. A searcher goes idle once it is within 0.5 units of its
                    // destination.
                    if (state == State.Attacking)
                    {
                        ChangeState(State.Searching);
                    }
                    else if (state == State.Searching)
                    {
                        if(agent.remainingDistance <= 0.5f)
                        {
                            ChangeState(State.Idle);
                        }
                    }
                }
            }
        }
    }

    private void IdleState()
    {
        if (player == null) return;

        transform.LookAt(player.position);
    }

    private void SearchingState() 
    {
        FollowPath();
    }

    private void AttackingState()
    {
        if (player == null) return;

        if (itemHolder.HasItem())
        {
            transform.LookAt(player.position);
        }
        else
        {
            // Only a hit within punchDistance counts. A first hit on a non-player layer leaves
            // everything unchanged this frame.
            if (Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), player.position - transform.position, out RaycastHit hit, punchDistance))
            {
                if(((1 << hit.transform.gameObject.layer) & playerLayer) == 0) return;

                // On entering range, repathing stops, the enemy halts and a single Attack loop
                // starts.
                if (!isInPunchingRange)
                {
                    isInPunchingRange = true;
                    StopAllCoroutines();
                    SetPath(transform.position);
                    StartCoroutine(Attack());
                }
            }
            else
            {
                // On leaving range, the Attack loop stops and the enemy paths to the player every
                // second again.
                if (isInPunchingRange)
                {
                    isInPunchingRange = false;
                    StopAllCoroutines();
                    StartCoroutine(FindPath());
                }

                FollowPath();
            }
        }
    }

    private void StunnedState()
    {
        stunTimer -= Time.deltaTime;
    }

    private void GettingWeaponState() 
    {
        TryPickUpItem();
        FollowPath();
    }

    /// <summary>
    /// An unchanged destination is skipped, so the walking events do not repeat every frame.
    /// Vector3 == compares within a small tolerance.
    /// </summary>
    private void SetPath(Vector3 destination)
    {
        if (destination == agent.destination) return;

        if(destination == transform.position)
        {
            OnStopWalking?.Invoke(this, System.EventArgs.Empty);
        }
        else
        {
            OnStartWalking?.Invoke(this, System.EventArgs.Empty);
        }

        agent.SetDestination(destination);
    }

    /// <summary>
    /// Turns the enemy to face its movement. Zero velocity is skipped because LookRotation needs a
    /// non-zero direction.
    /// </summary>
    private void FollowPath()
    {
        if (agent.velocity.normalized == Vector3.zero) return;

        transform.rotation = Quaternion.LookRotation(agent.velocity.normalized, Vector3.up);
    }

    /// <summary>
    /// Paths to the player's current position once a second, repeatedly, until StopAllCoroutines
    /// ends it.
    /// </summary>
    private IEnumerator FindPath()
    {
        yield return new WaitForSeconds(1f);

        SetPath(player.position);

        yield return FindPath();
    }

    private bool TryPickUpItem()
    {
        if(closestWeapon == null) return false;

        // Another holder already took the weapon, so the enemy gives up and searches for the
        // player.
        if (closestWeapon.HasItemParent())
        {
            ChangeState(State.Searching);
            return false;
        }

       // The ray is aimed from head height at the weapon, and the weapon must be its first hit
       // within pickUpDistance.
       if(Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), closestWeapon.transform.position - (transform.position + new Vector3(0, 1.5f, 0)), out RaycastHit hit, pickUpDistance))
        {
            if(hit.transform.gameObject == closestWeapon.gameObject)
            {
                StartCoroutine(Pickup());
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// After one second, checks again that the weapon still exists and is unclaimed before
    /// parenting it to this holder.
    /// </summary>
    private IEnumerator Pickup()
    {
        yield return new WaitForSeconds(1f);

        if (closestWeapon == null) yield break;

        if (closestWeapon.HasItemParent())
        {
            ChangeState(State.Searching);
            yield break;
        }

        closestWeapon.SetItemParent(itemHolder);
        OnPickup?.Invoke(this, new EventArgsOnPickup { isPistol = closestWeapon.GetItemSO().itemName == "Pistol" });
        closestWeapon = null;

        // The hold pose is applied after parenting, so the container takes the new item's offsets.
        itemHolder.GetItemContainer().transform.localPosition = itemHolder.GetItem().GetItemSO().weaponSO.holdPosition;
        itemHolder.GetItemContainer().transform.localRotation = itemHolder.GetItem().GetItemSO().weaponSO.holdRotation;

        // Now armed; the next sight check from Searching can move to Attacking, which fires
        // instead of punching.
        ChangeState(State.Searching);
    }

    /// <summary>
    /// Each cycle waits one second, raises OnAttack, then fires the held item or starts Punch. When
    /// unarmed it waits one more second, so the cycle lasts two seconds. It repeats by nesting a
    /// new Attack until StopAllCoroutines.
    /// </summary>
    private IEnumerator Attack()
    {
        yield return new WaitForSeconds(1f);

        OnAttack?.Invoke(this, System.EventArgs.Empty);

        if (itemHolder.HasItem())
        {
            itemHolder.GetItem().Attack();
        }
        else
        {
            StartCoroutine(Punch());
            yield return new WaitForSeconds(1f);
        }

        yield return StartCoroutine(Attack());
    }

    /// <summary>
    /// Runs separately from Attack. If the ray's first hit within punchDistance is on the player
    /// layer and has a Player component, Die is called one second later.
    /// </summary>
    private IEnumerator Punch()
    {
        if (Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), this.player.position - transform.position, out RaycastHit hit, punchDistance))
        {
            if (((1 << hit.transform.gameObject.layer) & playerLayer) == 0) yield break;

            if(hit.transform.TryGetComponent(out Player player))
            {
                yield return new WaitForSeconds(1f);
                player.Die();
            }
        }
    }

    private bool TryFindItem()
    {
        if(itemHolder.HasItem())
        {
            return false;
        }

        // A local variable with the same name as the field; the field is set only when a weapon is
        // found.
        Weapon closestWeapon = null;
        float weaponDistance = Mathf.Infinity;

        Collider[] colliders = Physics.OverlapSphere(transform.position, weaponDetectionRadius, itemLayer);


        List<Weapon> checkedWeapons = new List<Weapon>();

        foreach(Collider collider in colliders)
        {
            // Weapons are looked up through the attached rigidbody, so a weapon with several
            // colliders maps to one Weapon. checkedWeapons skips repeats.
            if (collider.attachedRigidbody == null)
            {
                continue;
            }

            if (collider.attachedRigidbody.TryGetComponent(out Weapon weapon))
            {
                if (checkedWeapons.Contains(weapon))
                {
                    continue;
                }
                if (weapon.HasItemParent())
                {
                    continue;
                }
                // Skips the weapon already stored in the field.
                if(weapon == this.closestWeapon)
                {
                    continue;
                }


                checkedWeapons.Add(weapon);

                // Keeps the nearest remaining weapon by straight-line distance from the enemy's
                // feet.
                float distance = Vector3.Distance(transform.position, weapon.transform.position);
                if (distance < weaponDistance)
                {
                    weaponDistance = distance;
                    closestWeapon = weapon;
                }
            }
        }

        if (closestWeapon == null) return false;

        this.closestWeapon = closestWeapon;
        return true;
    }

    public void Stun() {ChangeState(State.Stunned);}

    public void Die() {ChangeState(State.Dead);}

    public void Throw()
    {
        if (itemHolder.HasItem())
        {
            itemHolder.GetItem().Throw();
        }
    }

    /// <summary>
    /// Only static enemies follow the camera's move requests.
    /// </summary>
    private void MoveTo(object sender, CameraController.EnemyMoveEventArgs e)
    {
        if (state != State.Static) return;

        SetPath(e.position);
    }

    /// <summary>
    /// Editor gizmos. The detection sphere is green when items are in range and blue otherwise. The
    /// head-height pickup sphere is green for items, red for the player and blue otherwise. The
    /// sight ray is yellow, or red when its first hit is on the player layer. A cyan marker shows
    /// the agent's destination.
    /// </summary>
    private void OnDrawGizmos()
    {
        if(Physics.OverlapSphere(transform.position, weaponDetectionRadius, itemLayer).Length != 0)
        {
            Gizmos.color = Color.green;
        }
        else
        {
            Gizmos.color = Color.blue;
        }

        Gizmos.DrawWireSphere(transform.position, weaponDetectionRadius);

        Collider[] itemColliders = Physics.OverlapSphere(transform.position + new Vector3(0, 1.5f, 0), pickUpDistance, itemLayer);
        Collider[] playerColliders = Physics.OverlapSphere(transform.position + new Vector3(0, 1.5f, 0), pickUpDistance, playerLayer);

        if (itemColliders.Length != 0)
        {
            Gizmos.color = Color.green;
        }
        else if(playerColliders.Length != 0)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.blue;
        }
        Gizmos.DrawWireSphere(transform.position + new Vector3(0, 1.5f, 0), pickUpDistance);


        Gizmos.color = Color.yellow;

        if(player != null)
        {
            if(Physics.Raycast(transform.position + new Vector3(0, 1.5f, 0), player.position - transform.position, out RaycastHit hit))
            {
                if(((1 << hit.transform.gameObject.layer) & playerLayer) != 0)
                {
                    Gizmos.color = Color.red;
                }
            }

            Gizmos.DrawRay(transform.position + new Vector3(0, 1.5f, 0), player.position - transform.position);
        }

        if(agent != null)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawRay(agent.destination, Vector3.up * 2f);
        }
    }

}
