/*
 * Runs an item crate that gives a random item to a player who touches it and respawns after
 * spawnTime. Event handlers switch it on at game start and off on a win or at round end;
 * globalEnable gates Update. After a pickup, disabled makes Update count spawnTimeCtr up. Once the
 * counter reaches spawnTime, the crate grows back and can be touched again. DelayedEnable presets
 * the counter to spawnTime, so the first appearance needs no wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class LootCrate : MonoBehaviour
{

    [SerializeField]
    private Transform[] itemPrefabs;
    [SerializeField]
    private ParticleSystem popParticles;
    [SerializeField]
    private ParticleSystem appearParticles;
    [SerializeField]
    private float rotationSpeed = 0.1f;
    [SerializeField]
    private float spawnTime = 5f;
    public Transform box;
    public Transform questionMark;

    private float spawnTimeCtr;
    private bool disabled;
    private bool globalEnable;

    /// <summary>
    /// Scale the crate reaches when it is fully visible.
    /// </summary>
    Vector3 scale = new Vector3(2f, 2f, 2f);

    void Start()
    {
        EventBus.Subscribe<PlayerWonEvent>(OnPlayerWon);
        EventBus.Subscribe<GameStartedEvent>(OnGameStarted);
        EventBus.Subscribe<RoundEndedEvent>(OnResetRound);
        // Starts invisible and grows only after the game-start event enables it.
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (globalEnable)
        {
            if (disabled)
            {
                spawnTimeCtr += Time.deltaTime;
            }
            // Regrows at 1.3 per second, so from zero it reaches 2 in about 1.5 s. Renderers and
            // the collider are enabled at once, while the scale is still growing.
            if (spawnTimeCtr >= spawnTime)
            {
                if (transform.localScale.x < scale.x)
                    transform.localScale = transform.localScale + Vector3.one * Time.deltaTime * 1.3f;
                foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
                {
                    m.enabled = true;
                }
                GetComponent<Collider>().enabled = true;
                disabled = false;
            }

            // Rotates by rotationSpeed degrees per frame on each axis.
            box.Rotate(new Vector3(rotationSpeed, rotationSpeed, rotationSpeed));
            // The question mark bobs between 0.05 and 0.15 local height.
            questionMark.localPosition = new Vector3(0, 0.1f + Mathf.Sin(Time.time) / 20, 0);
        }
    }

    void OnGameStarted(GameStartedEvent e)
    {
        appearParticles.Play();
        StartCoroutine(DelayedEnable());
    }

    void OnPlayerWon(PlayerWonEvent e)
    {
        DisableLootCrate();
    }

    void OnResetRound(RoundEndedEvent e)
    {
        DisableLootCrate();
    }

    void DisableLootCrate()
    {
        // Pop particles play only if the crate is currently shown and not already picked up.
        if (!disabled)
        {
            popParticles.Play();
        }
        disabled = false;
        spawnTimeCtr = 0f;
        box.gameObject.SetActive(false);
        questionMark.gameObject.SetActive(false);
        // Stops Update; the box and question mark stay hidden until DelayedEnable runs.
        globalEnable = false;
    }

    IEnumerator DelayedEnable()
    {
        yield return new WaitForSeconds(0.01f);
        box.gameObject.SetActive(true);
        questionMark.gameObject.SetActive(true);
        disabled = false;
        // Presetting the counter makes Update start the grow-in at once.
        spawnTimeCtr = spawnTime;
        globalEnable = true;
    }

    IEnumerator AppearParticles()
    {
        yield return new WaitForSeconds(spawnTime);
        // Skips the particles if the crate was switched off during the wait.
        if (globalEnable)
        {
            appearParticles.Play();
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        Transform parentTrans = coll.transform.parent;
        // Only tagged player colliders that have a parent count; that parent must carry Health,
        // Inventory and Player.
        if (coll.CompareTag("Player") && parentTrans != null)
        {
            AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("BoxBreak", transform);

            popParticles.Play();
            // for correct item variety
            Item item = null;
            // Rolls again while the rolled item is a Barrier and the player already has a barrier
            // active and one in the inventory; each rejected roll is destroyed. Int Random.Range
            // excludes its upper bound, so every prefab index can be rolled. itemPrefabs must not
            // be empty.
            do
            {
                if (item != null)
                    Destroy(item.gameObject);
                int index = Random.Range(0, itemPrefabs.Length);
                // Spawned far away, out of view, until the inventory uses it.
                item = Instantiate(itemPrefabs[index], new Vector3(-1000, -1000, -1000), Quaternion.identity).GetComponent<Item>();
            } while (parentTrans.GetComponent<Health>().hasBarrier && parentTrans.GetComponent<Inventory>().HasBarrierInInventory() && item.GetType() == typeof(Barrier));

            // Layer and kart are set before the item's Start runs, so items that copy their layer
            // or read kart in Start see these values.
            item.gameObject.layer = coll.gameObject.layer;

            item.kart = coll.transform.parent.GetComponent<Player>().GetKart();
            coll.transform.parent.GetComponent<Inventory>().Add(item);

            foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
            {
                m.enabled = false;
            }
            GetComponent<Collider>().enabled = false;
            // Zeroing the counter and setting disabled start the respawn countdown in Update.
            spawnTimeCtr = 0f;
            disabled = true;
            transform.localScale = Vector3.zero;
            StartCoroutine(AppearParticles());
        }
    }
}
