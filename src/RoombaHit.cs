/*
 * Handles a roomba's contacts. Touching something with Health on its parent deals one damage and
 * destroys the roomba. Other contacts count as bounces, and the fourth counted bounce destroys it.
 * Any destruction of the root plays a hit sound and a short-lived particle effect.
 */
using UnityEngine;

public class RoombaHit : MonoBehaviour
{
    [SerializeField]
    private Transform mesh;
    [SerializeField]
    private Transform rbCarrier;
    [SerializeField]
    private Transform disappearParticleEffect;
    int hitCounter;
    float timer;


	private void Start()
	{
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("RoombaShoot", transform.position);
    }

	private void Update()
	{
        // Time since the last counted bounce, or since spawn.
        timer += Time.deltaTime;
    }

	private void OnTriggerEnter(Collider other)
    {
        Health hp = other.transform.parent ? other.transform.parent.GetComponent<Health>() : null;
        if (hp)
        {
            hp.Damage(1);
            Destroy(transform.parent.gameObject);
        }
        else
        {
            // Contacts within 0.25 s of the previous counted one are ignored, so one collision is
            // not counted several times. Bounces 1 to 3 play a sound and the 4th destroys the
            // roomba.
            if(timer > 0.25)
            {
                hitCounter++;
                timer = 0;
                if(hitCounter > 3)
                    Destroy(transform.parent.gameObject);
                else
                    AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("RoombaBounce", transform);

            }              
        }
    }

    void OnDestroy()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("RoombaHit", transform);
        // The effect is spawned as its own object, so it outlives this destruction, and it is
        // removed after one second.
        GameObject go = Instantiate(disappearParticleEffect, transform.position, Quaternion.identity).gameObject;
        Destroy(go, 1f);
    }
}
