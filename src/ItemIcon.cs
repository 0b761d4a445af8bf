/*
 * Scale, Euler rotation and offset that Inventory applies to an item's copy in the item display.
 */
using UnityEngine;

public class ItemIcon
{
    public Vector3 scale;
    public Vector3 rotation;
    public Vector3 offset;
}
