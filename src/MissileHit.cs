/*
 * Handles a missile's impact. The first trigger contact not on layer 14 damages any Health on the
 * contact's parent, stops the trail, plays the explosion and freezes the missile. Update then
 * destroys the missile root once both visual effects have no live particles.
 */
using AlmenaraGames;
using UnityEngine;
using UnityEngine.VFX;

public class MissileHit : MonoBehaviour
{
    [SerializeField]
    private VisualEffect explosion;
    [SerializeField]
    private VisualEffect trail;
    [SerializeField]
    private Rigidbody rb;

    [SerializeField]
    private Collider trigger;
    [SerializeField]
    private MeshRenderer mesh;
    bool exploded;

    // Start is called before the first frame update
    void Start()
    {
        MultiAudioManager.PlayAudioObjectByIdentifier("MissileShoot", transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (exploded && explosion.aliveParticleCount == 0 && trail.aliveParticleCount == 0)
        {
            // The parent is the missile root, so this also removes the Missile item.
            Destroy(transform.parent.gameObject);
        }        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer != 14)
        {
            MultiAudioManager.PlayAudioObjectByIdentifier("MissileHit", transform);

            Health hp = other.transform.parent ? other.transform.parent.GetComponent<Health>() : null;
            if (hp != null)
            {
                hp.Damage(1);               
            }
            GetComponentInParent<SpawnMinimapSymbol>().ClearSymbol();
            // A zero spawn rate lets existing trail particles die out instead of vanishing.
            trail.SetFloat("SpawnRate", 0.0f);
            explosion.Play();
            exploded = true;
            mesh.enabled = false;
            // Disabling the trigger limits each missile to one hit.
            trigger.enabled = false;
            rb.velocity = Vector3.zero;
        }     
    }
}
