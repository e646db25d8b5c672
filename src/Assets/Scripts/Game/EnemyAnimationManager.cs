/*
 * Turns damage and behaviour events from the enemy's Damageable and Enemy components into Animator
 * triggers and bools. Handlers are added in Awake and removed in OnDestroy for the same
 * components. Once the death handler runs, the dead flag blocks every later parameter change, so
 * stun, walk, attack or pickup events cannot override the death animation.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class EnemyAnimationManager : MonoBehaviour
{
    [SerializeField] private Transform enemyTransform;

    private Animator animator;
    /// <summary>
    /// Latched true by the first death event and never reset.
    /// </summary>
    private bool dead = false;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        // Subscribing in Awake means the handlers are in place before Enemy.Start raises OnPickup
        // for a starting item.
        enemyTransform.GetComponent<Damageable>().OnDeath += TriggerDeathAnimation;
        enemyTransform.GetComponent<Damageable>().OnHit += TriggerStunAnimation;

        enemyTransform.GetComponent<Enemy>().OnStartWalking += HandleOnStartWalking;
        enemyTransform.GetComponent<Enemy>().OnStopWalking += HandleOnStopWalking;

        enemyTransform.GetComponent<Enemy>().OnAttack += TriggerAttackAnimation;
        enemyTransform.GetComponent<Enemy>().OnPickup += TriggerPickupAnimation;
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnDestroy()
    {
        enemyTransform.GetComponent<Damageable>().OnDeath -= TriggerDeathAnimation;
        enemyTransform.GetComponent<Damageable>().OnHit -= TriggerStunAnimation;

        enemyTransform.GetComponent<Enemy>().OnStartWalking -= HandleOnStartWalking;
        enemyTransform.GetComponent<Enemy>().OnStopWalking -= HandleOnStopWalking;

        enemyTransform.GetComponent<Enemy>().OnAttack -= TriggerAttackAnimation;
        enemyTransform.GetComponent<Enemy>().OnPickup -= TriggerPickupAnimation;
    }

    private void TriggerDeathAnimation(object sender, System.EventArgs args)
    {
        if (dead) return;

        dead = true;

        // Also clears Walking and Pistol, so neither pose carries into the death animation.
        animator.SetTrigger("Death");
        animator.SetBool("Walking", false);
        animator.SetBool("Pistol", false);
    }

    private void TriggerStunAnimation(object sender, System.EventArgs args)
    {
        if (dead) return;

        // Clears Pistol as well, even though the enemy keeps its item.
        animator.SetTrigger("Stunned");
        animator.SetBool("Walking", false);
        animator.SetBool("Pistol", false);
    }

    private void TriggerAttackAnimation(object sender, System.EventArgs args)
    {
        if (dead) return;

        animator.SetTrigger("Attacking");
    }

    private void HandleOnStartWalking(object sender, System.EventArgs args)
    {
        if (dead) return;

        SetWalkAnimation(true);
    }

    private void HandleOnStopWalking(object sender, System.EventArgs args)
    {
        if (dead) return;

        SetWalkAnimation(false);
    }

    private void SetWalkAnimation(bool isWalking)
    {
        if (dead) return;

        animator.SetBool("Walking", isWalking);
    }

    private void TriggerPickupAnimation(object sender, Enemy.EventArgsOnPickup args)
    {
        if (dead) return;

        animator.SetTrigger("Pick Up");
        // A non-pistol pickup sets Pistol to false.
        SetPistolAnimation(args.isPistol);
    }

    private void SetPistolAnimation(bool hasPistol)
    {
        if(dead) return;

        animator.SetBool("Pistol", hasPistol);
    }
}
