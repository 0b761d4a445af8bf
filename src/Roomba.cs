/*
 * Ground-hugging projectile item. Activate places it at the kart's front spawn point, shows its
 * rigidbody carrier, hitbox and mesh, and pushes it forward with an impulse. Update keeps the
 * carrier hovering above the ground and makes the hitbox and mesh follow it. RoombaHit on the
 * hitbox handles contacts and destroys the root, whose OnDestroy clears the minimap symbol.
 */
using UnityEngine;

public class Roomba : Item
{
    [SerializeField]
    private Transform rbCarrier;
    [SerializeField]
    private Transform hitBox;
    [SerializeField]
    private Transform mesh;
    [SerializeField]
    private MeshRenderer iconMeshRenderer;
    [SerializeField]
    private MeshFilter iconMeshFilter;
    [SerializeField]
    private float forceMultiplier;


    Rigidbody rb;

    private void Awake()
    {
        icon = new ItemIcon
        {
            scale = new Vector3(3500f, 3500f, 3500f),
            rotation = new Vector3(0f, 45f, 0f),
            offset = new Vector3(0f, 29f, -14.5f)
        };
    }

    void Start()
    {
        mesh.gameObject.layer = gameObject.layer;
        hitBox.gameObject.layer = gameObject.layer;
        hitBox.gameObject.SetActive(false);
        mesh.gameObject.SetActive(false);
        rbCarrier.gameObject.SetActive(false);
        rb = rbCarrier.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only after Activate has shown the carrier.
        if (rb != null && rb.gameObject != null && rb.gameObject.activeSelf)
        {
            Debug.DrawRay(rb.position, Vector3.down, Color.magenta);

            RaycastHit hit;
            // The ray reaches 1 unit down. On a hit the body is set 0.5 above the hit point, so
            // ground at y 2 puts it at y 2.5. With no ground within 1 unit, physics moves it
            // freely.
            if (Physics.Raycast(rb.position, Vector3.down, out hit, 1))
            {
                Vector3 target = rb.position;
                target.y = hit.point.y + 0.5f;
                rb.position = target;                 
            }
            mesh.position = rb.gameObject.transform.position;
            hitBox.position = rb.gameObject.transform.position;
        }
    }

    public override void Activate(Transform kart)
    {
        transform.position = kart.parent.GetComponent<Player>().GetItemSpawnTrans(ItemTransforms.Front).position;
        isActivated = true;
        hitBox.gameObject.SetActive(true);
        mesh.gameObject.SetActive(true);
        rbCarrier.gameObject.SetActive(true);
        rb.AddForce(kart.forward * forceMultiplier, ForceMode.Impulse);
    }
    
    public override MeshFilter GetMeshFilter()
    {
        // Rotation is reset before returning, so the UI shows the icon mesh unrotated.
        iconMeshFilter.transform.localRotation = Quaternion.Euler(Vector3.zero);
        return iconMeshFilter;
    }

    public override MeshRenderer GetMeshRenderer()
    {
        iconMeshRenderer.transform.localRotation = Quaternion.Euler(Vector3.zero);
        return iconMeshRenderer;
    }

    public override void RotateInUI(Transform target, float speed)
    {
        // Spins at one fifth of the given speed around the target's up axis.
        target.RotateAround(target.up, Time.deltaTime * speed * 0.2f);
    }

    private void OnDestroy()
    {
        GetComponent<SpawnMinimapSymbol>().ClearSymbol();
    }
}
