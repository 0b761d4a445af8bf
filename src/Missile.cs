/*
 * Fired item. Activate places it at the kart's front spawn point and launches its physics collider
 * child with an impulse. The impulse points at the lock-on target when one exists, otherwise along
 * the kart's forward direction. The separate mesh child copies the collider's position and faces
 * along its velocity each frame. The object is destroyed after six seconds, or earlier by
 * MissileHit.
 */
using UnityEngine;

public class Missile : Item
{
    [SerializeField]
    private float impulseMultiplier = 80;
    public Transform collider;
    public Transform mesh;
    Rigidbody collRb;
    Vector3 target;

    private void Awake()
    {
        icon = new ItemIcon
        {
            scale = new Vector3(20f, 20f, 20f),
            rotation = new Vector3(-95f, 0f, 0f),
            offset = new Vector3(0f, 29f, -14.5f)
        };
    }

    // Start is called before the first frame update
    void Start()
    {
        collRb = collider.GetComponent<Rigidbody>();
        // Both children stay hidden while the item is in the inventory; Activate shows them.
        mesh.gameObject.SetActive(false);
        collider.gameObject.SetActive(false);
        mesh.gameObject.layer = gameObject.layer;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActivated && mesh != null && collider != null)
        {
            mesh.position = collider.position;
            // LookRotation needs a nonzero direction, so the mesh keeps its orientation when
            // stopped.
            if (collRb.velocity != Vector3.zero)
                mesh.rotation = Quaternion.LookRotation(collRb.velocity);
        }
    }

    public override void Activate(Transform kart)
    {
        collider.gameObject.SetActive(true);
        mesh.gameObject.SetActive(true);
        transform.position = kart.parent.GetComponent<Player>().GetItemSpawnTrans(ItemTransforms.Front).position;
        if (kart.parent.GetComponent<LockOnSystem>().target)
            target = kart.parent.GetComponent<LockOnSystem>().target.position;
        // A zero target means no lock-on, matching LockOnSystem's treatment of the origin.
        if (target != Vector3.zero)
        {
            Vector3 dir = target - transform.position;
            // Normalizing keeps the impulse at impulseMultiplier whatever the distance to the
            // target.
            collider.GetComponent<Rigidbody>().AddForce(dir.normalized * impulseMultiplier, ForceMode.Impulse);
        }
        else
            collider.GetComponent<Rigidbody>().AddForce(kart.forward * impulseMultiplier, ForceMode.Impulse);
        isActivated = true;
        Destroy(gameObject, 6);
    }

    public override MeshFilter GetMeshFilter()
    {
        return mesh.GetComponent<MeshFilter>();
    }

    public override MeshRenderer GetMeshRenderer()
    {
        return mesh.GetComponent<MeshRenderer>();
    }

    public override void RotateInUI(Transform target, float speed)
    {
        target.RotateAround(target.position, target.forward, Time.deltaTime * speed);
    }
}
