/*
 * Implements a droppable bomb item. It stays hidden until Activate places it at the kart's rear
 * spawn point; it then charges by turning red and growing, explodes, and removes itself. Update
 * runs a two-state machine on one shared timer, which is reset to zero on the switch from charge
 * to explode so each phase measures its own duration. The explosion child copies the bomb's layer
 * in Start, which runs after the spawner has assigned the item's layer. The GameObject is
 * destroyed only after the explosion has begun to fade and the burst particles are no longer
 * alive.
 */
using UnityEngine;
using AlmenaraGames;
using UnityEngine.VFX;

public class Bomb : Item
{
    private enum BombState { charge, explode }
    [SerializeField]
    private float maxScale = 1.0f;
    private BombState state;
    private float timer = 0.0f;
    [SerializeField]
    private float durationUntilExplosion;
    private Vector3 startScale;
    [SerializeField] private GameObject explosion;
    [SerializeField] private float explosionDuration;
    [SerializeField] private float explosionMaxScale;
    private Vector3 explosionStartScale;
    private Material mat;
    private Material explosionMat;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private ParticleSystem burningParticles;
    Collider coll;
    MeshRenderer mesh;
    Rigidbody rb;

    private void Awake()
    {
        icon = new ItemIcon
        {
            scale = new Vector3(50f, 50f, 50f),
            rotation = transform.rotation.eulerAngles,
            offset = Vector3.zero
        };
    }

    void Start()
    {
        startScale = transform.localScale;
        // Renderer.material returns a per-instance material, so color changes made here affect
        // only this bomb.
        mat = GetComponent<MeshRenderer>().material;
        explosionMat = explosion.GetComponent<MeshRenderer>().material;
        state = BombState.charge;
        // LootCrate sets the item's layer right after Instantiate, before Start runs, so the
        // explosion trigger ends up on the same layer.
        explosion.layer = gameObject.layer;
        coll = GetComponent<Collider>();
        mesh = GetComponent<MeshRenderer>();
        rb = GetComponent<Rigidbody>();
        // The collider and mesh stay off while the bomb sits in the inventory. Activate turns them
        // back on through these cached references, so Start must have run before Activate is
        // called.
        coll.enabled = false;
        mesh.enabled = false;
    }

    private void FixedUpdate()
    {
        // Caps the bomb's speed at 1 unit per second, so a dropped bomb barely drifts.
        if (rb.velocity.magnitude > 1f)
        {
            rb.velocity = rb.velocity.normalized * 1f;
        }
    }

    void Update()
    {
        if (isActivated)
        {
            timer += Time.deltaTime;
            if (state == BombState.charge)
            {
                // The red channel ramps from 0 to 1 over the fuse. For example, with a 3 s fuse
                // the color is half red at timer 1.5.
                mat.SetColor("_BaseColor", new Color(timer / durationUntilExplosion, 0, 0));
                // Each axis grows by (maxScale - startScale) / durationUntilExplosion per second,
                // so the bomb reaches maxScale about when the fuse ends. For example, start 0.5,
                // max 1 and a 2 s fuse give 0.25 per second. The minimap symbol grows at one fifth
                // of that rate. Only x is checked, so the last step can overshoot slightly.
                if (transform.localScale.x < maxScale)
                {
                    GetComponent<SpawnMinimapSymbol>().symbolObject.transform.localScale += new Vector3((maxScale - startScale.x) / durationUntilExplosion * Time.deltaTime / 5, (maxScale - startScale.y) / durationUntilExplosion * Time.deltaTime / 5, (maxScale - startScale.z) / durationUntilExplosion * Time.deltaTime / 5);
                    transform.localScale += new Vector3((maxScale - startScale.x) / durationUntilExplosion * Time.deltaTime, (maxScale - startScale.y) / durationUntilExplosion * Time.deltaTime, (maxScale - startScale.z) / durationUntilExplosion * Time.deltaTime);
                }
                // Entering the explode state hides and freezes the bomb, removes its minimap
                // symbol, shows the explosion and resets timer so the explode phase counts from
                // zero.
                if (timer > durationUntilExplosion)
                {
                    MultiAudioManager.PlayAudioObjectByIdentifier("BombExplosion", transform);
                    state = BombState.explode;
                    GetComponent<SpawnMinimapSymbol>().ClearSymbol();
                    explosion.SetActive(true);
                    // Recorded when the explosion is shown; its growth rate is computed from this
                    // base.
                    explosionStartScale = explosion.transform.localScale;
                    GetComponent<MeshRenderer>().enabled = false;
                    GetComponent<Collider>().enabled = false;
                    GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                    burningParticles.Stop();
                    Destroy(burningParticles);
                    particles.Play();
                    timer = 0.0f;
                }
            }
            else if (state == BombState.explode)
            {
                // Uses the same linear formula as the charge growth, reaching explosionMaxScale
                // after about explosionDuration.
                if (explosion.transform.localScale.x < explosionMaxScale)
                {
                    explosion.transform.localScale += new Vector3((explosionMaxScale - explosionStartScale.x) / explosionDuration * Time.deltaTime, (explosionMaxScale - explosionStartScale.y) / explosionDuration * Time.deltaTime, (explosionMaxScale - explosionStartScale.z) / explosionDuration * Time.deltaTime);
                }

                // Fading begins after 80% of explosionDuration. Alpha drops by 1.05 per second, so
                // a fully opaque explosion vanishes in just under a second.
                if (timer >= explosionDuration * 0.8f)
                {
                    Color col = explosionMat.GetColor("_UnlitColor");
                    col.a -= 1.05f * Time.deltaTime;
                    col.a = Mathf.Clamp(col.a, 0.0f, 1.0f);

                    if (col.a <= 0.0)
                    {
                        explosion.SetActive(false);
                    }

                    explosionMat.SetColor("_UnlitColor", col);
                    // Destruction waits for the burst particles to finish. This is checked every
                    // frame once fading has begun, whatever the alpha is.
                    if (!particles.IsAlive())
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

    }

    public override void Activate(Transform kart)
    {
        coll.enabled = true;
        mesh.enabled = true;
        // The kart's parent must carry a Player component, which supplies the rear spawn
        // transform.
        transform.position = kart.parent.GetComponent<Player>().GetItemSpawnTrans(ItemTransforms.Rear).position;
        isActivated = true;
    }

    public override MeshFilter GetMeshFilter()
    {
        return GetComponent<MeshFilter>();
    }

    public override MeshRenderer GetMeshRenderer()
    {
        return GetComponent<MeshRenderer>();
    }

    public override void RotateInUI(Transform target, float speed)
    {
        // Spins the UI preview around its own up axis.
        target.RotateAround(target.position, target.up, Time.deltaTime * speed);
    }
}
