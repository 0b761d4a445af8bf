/*
 * Single-use shield item: activating it tells the kart's Health component to apply a barrier, then
 * removes this component. It can only be activated while that Health reports no barrier.
 */
using UnityEngine;

public class Barrier : Item
{
    private Health health;

    private void Awake()
    {
        icon = new ItemIcon();
        icon.scale = new Vector3(5500f, 5500f, 5500f);
        icon.rotation = new Vector3(-90, 0, 215);
        icon.offset = Vector3.zero;
    }

    private void Start()
    {
        // Health sits on the parent of the kart controller's object. Update reads it every frame,
        // so it has to be resolved here first.
        health = kart.GetComponent<KartController>().gameObject.transform.parent.GetComponent<Health>();
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    private void Update()
    {
        IsActivatable = !health.hasBarrier;
    }

    //Aktiviert das Item
    public override void Activate(Transform kart)
    {
        health.ApplyBarrier();
        base.isActivated = true;

        Destroy(this);
    }

    public override MeshFilter GetMeshFilter()
    {
        return gameObject.GetComponent<MeshFilter>();
    }

    public override MeshRenderer GetMeshRenderer()
    {
        return gameObject.GetComponent<MeshRenderer>();
    }

    //Rotation des Items (für das inventoryUI)
    public override void RotateInUI(Transform target, float speed)
    {
        target.RotateAround(target.position, Vector3.up, Time.deltaTime * speed);
    }

}
