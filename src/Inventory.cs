/*
 * Keeps a player's picked-up items as a queue. Add appends, and the UseItem action activates and
 * removes only the first item. Update shows that first item's mesh, spinning, in an item display
 * and turns the lock-on marker on only while that item is a missile.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;

public class Inventory : MonoBehaviour
{
    [SerializeField] private Transform itemDisplay;
    [SerializeField] private float rotationSpeed = 90f;

    private readonly List<Item> items = new List<Item>();
    private Item displayedItem;

    public void Add(Item item)
    {
        items.Add(item);
    }

    public bool HasBarrierInInventory()
    {
        return items.Exists(item => item is Barrier);
    }

    [UsedImplicitly]
    public void OnUseItem(InputAction.CallbackContext ctx)
    {
        // Only the performed phase acts; a front item that is not activatable blocks use and stays
        // in place, along with the items behind it.
        if (!ctx.performed || items.Count == 0 || !items[0].IsActivatable)
        {
            return;
        }

        // The item is activated with the kart transform before it leaves the queue.
        items[0].Activate(GetComponent<Player>().GetKart());
        items.RemoveAt(0);
    }

    private void Update()
    {
        Item firstItem = items.Count > 0 ? items[0] : null;
        // The display is rebuilt only when the front item changes, not every frame.
        if (firstItem != displayedItem)
        {
            displayedItem = firstItem;
            GetComponent<LockOnSystem>().enableMarker = firstItem is Missile;
            itemDisplay.gameObject.SetActive(firstItem != null);
            if (firstItem != null)
            {
                itemDisplay.GetComponent<MeshFilter>().mesh = firstItem.GetMeshFilter().mesh;
                itemDisplay.GetComponent<MeshRenderer>().materials = firstItem.GetMeshRenderer().materials;
                // Each item's icon values scale, turn and place its copy in the display.
                itemDisplay.localScale = firstItem.icon.scale;
                itemDisplay.localRotation = Quaternion.Euler(firstItem.icon.rotation);
                itemDisplay.localPosition = firstItem.icon.offset;
            }
        }

        if (firstItem != null)
        {
            firstItem.RotateInUI(itemDisplay, rotationSpeed);
        }
    }
}
