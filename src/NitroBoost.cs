/*
 * Boost item with no visible mesh that multiplies the kart's acceleration for duration seconds.
 * Activate applies the multiplier and schedules this component's destruction. OnDestroy then calls
 * Deactivate, which divides by the same multiplier, for example ×2 and then ×0.5. Update keeps the
 * item unusable while another boost holds maxAcceleration above base.
 */
using UnityEngine;

public class NitroBoost : Item
{
    [SerializeField]
    private float duration;
    [SerializeField]
    private float speedMultiplier = 2;
    
    private KartController kartController;

    private void Awake()
    {
        icon = new ItemIcon
        {
            scale = new Vector3(100f, 100f, 100f),
            rotation = new Vector3(0f, 0f, 0f),
            offset = new Vector3(0f, 0f, 0f)
        };
    }

    void Update()
    {
       if(kartController != null)
        {
            // Prevents stacking: the item is usable only while acceleration is not raised above
            // its base.
            IsActivatable = kartController.maxAcceleration <= kartController.BaseAcceleration;
        }
    }

    private void OnDestroy()
    {      
        Deactivate();
    }

    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
        // LootCrate assigns kart right after instantiation, before Start runs.
        kartController = kart.GetComponent<KartController>();
    }

    private void Deactivate()
    {
        // The isActivated check means destroying an unused boost leaves the kart untouched.
        if(kartController != null && isActivated)
        {            
            kartController.SwitchNitroParticles(false);
            kartController.MultiplyAcceleration(1.0f/speedMultiplier);
        }     
    }

    public override void Activate(Transform kart)
    {
        kartController.SwitchNitroParticles(true);
        isActivated = true;
        kartController.MultiplyAcceleration(speedMultiplier);
        // Destroys only this component, not the GameObject; that still fires OnDestroy and the
        // reset.
        Destroy(this, duration);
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
        target.RotateAround(target.position, target.up, Time.deltaTime * speed);
    }
}
