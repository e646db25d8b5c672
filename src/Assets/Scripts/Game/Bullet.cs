/*
 * Moves as a gravity-free projectile that removes itself when its lifetime runs out or when it
 * hits something. Collisions with objects in the ignore list are skipped. Terrain hits make the
 * body kinematic so the bullet sticks in place, while any other hit kills a Damageable, calls Die
 * on a Player, then self-destructs. Self-destruction freezes the body, hides the visual, plays the
 * particle and destroys the object after one second.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{

    [Header("Bullet Settings")]
    [SerializeField] private float bulletLifeTime = 10f;

    [Header("References")]
    [SerializeField] private ParticleSystem destroyParticle;
    [SerializeField] private Transform bulletVisual;


    private Rigidbody rb;
    private float bulletLifeTimer;

    private List<GameObject> ignoredColliders = new List<GameObject>();

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        rb.freezeRotation = true;
        rb.useGravity = false;

        bulletLifeTimer = bulletLifeTime;
    }

    private void Update()
    {
        // A bullet stuck in terrain keeps counting down, so it is still removed after
        // bulletLifeTime seconds.
        bulletLifeTimer -= Time.deltaTime;

        if (bulletLifeTimer <= 0)
        {
            DestroySelf();
        }
    }

    public void AddIgnoredCollider(GameObject item) { ignoredColliders.Add(item); }
    public void AddIgnoredCollider(List<GameObject> bulletList) { ignoredColliders.AddRange(bulletList); }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the exact listed GameObject reference is matched.
        if (ignoredColliders.Contains(collision.gameObject)) return;

        if(collision.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            Freeze();
        }
        else
        {
            if (collision.gameObject.TryGetComponent(out Damageable damageable))
            {
                damageable.Kill();
            }
            if (collision.gameObject.TryGetComponent(out Player player))
            {
                player.Die();
            }
            DestroySelf();
        }
    }

    private void Freeze() {rb.isKinematic = true;}

    private void DestroySelf()
    {
        StartCoroutine(DestroySelfCR());
    }

    private System.Collections.IEnumerator DestroySelfCR()
    {
        Freeze();
        bulletVisual.gameObject.SetActive(false);
        destroyParticle.Play();
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

}
