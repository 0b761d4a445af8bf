/*
 * Base class for inventory items. Subclasses fill in icon in Awake for UI display. LootCrate sets
 * kart and the layer right after spawning the item, and the inventory uses it through Activate.
 */
using UnityEngine;

public abstract class Item : MonoBehaviour
{
    public ItemIcon icon;
    /// <summary>
    /// NitroBoost changes this each frame; the other items shown leave it true.
    /// </summary>
    public bool IsActivatable { get; protected set; } = true;
    public Vector3 spawnOffset;
    protected bool isActivated;

    [HideInInspector]
    public Transform kart;
    public virtual void RotateInUI(Transform target, float speed) { }
    public virtual void Activate(Transform kart) { }
    public virtual MeshRenderer GetMeshRenderer()
    {
        return GetComponent<MeshRenderer>();
    }
    public virtual MeshFilter GetMeshFilter()
    {
        return GetComponent<MeshFilter>();
    }
}
