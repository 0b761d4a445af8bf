/*
 * Holds a kart player's scene references and visual state. At Start it takes its index from
 * PlayerInput, puts the collider object on a layer derived from that index, and maps the front and
 * rear item spawn points by ItemTransforms. Colour and material changes are forwarded to the
 * DissolveController and the drift particles. MakePlayerDisappear dissolves the player, broadcasts
 * an event carrying its index and shrinks the inventory and HP anchors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;


public enum ItemTransforms
{
    Front,
    Rear
};


public class Player : MonoBehaviour
{
    public Color playerColor { get; private set; } = Color.red;
    [SerializeField] private ParticleSystem[] driftParticles = new ParticleSystem[2];
    [SerializeField] private MeshRenderer[] kartMeshes = new MeshRenderer[5];
    [SerializeField] private MeshRenderer[] renderers;
    [SerializeField] private Transform itemTransFront;
    [SerializeField] private Transform itemTransRear;
    [SerializeField] private Transform colliderTransform;
    [SerializeField] private Transform kart;
    [SerializeField] private Transform inventoryAnker;
    [SerializeField] private Transform hpAnker;
    public PlayerSoundManager playerSoundManager;
    
    public GameObject camRig;

    public int index;

    private Dictionary<ItemTransforms, Transform> itemTransforms;

    void Start()
    {        
        // The index must be set before SetLayer, which derives the layer from it.
        index = GetComponent<PlayerInput>().playerIndex;

        SetLayer(colliderTransform.gameObject);

        itemTransforms = new Dictionary<ItemTransforms, Transform>() { { ItemTransforms.Front, itemTransFront }, { ItemTransforms.Rear, itemTransRear } }; 
    }

    /// <summary>
    /// Relies on the dictionary that Start builds, so it is usable only after Start has run.
    /// </summary>
    public Transform GetItemSpawnTrans(ItemTransforms location)
    {
        return itemTransforms[location];
    }

    public Transform GetTransform()
    {
        return colliderTransform;
    }

    public Transform GetKart()
    {
        return kart;
    }

    public void UpdateColor(Color c)
    {
        playerColor = c;

        GetComponent<DissolveController>().SetColor(c);

        foreach (ParticleSystem ps in driftParticles)
        {
            // MainModule is an accessor; setting startColor on the local still updates the
            // particle system.
            ParticleSystem.MainModule main = ps.main;
            main.startColor = playerColor;
        }
    }

    public Camera GetCamera()
    {
        // Returns the first Camera found on this object or its children.
        return GetComponentInChildren<Camera>();
    }

    private void SetLayer(GameObject obj)
    {
        // Player 0 lands on layer 8, player 1 on layer 9, and so on, giving each player's collider
        // its own layer.
        obj.layer = index + 8;
    }

    public void MakePlayerDisappear()
    {
        GetComponent<DissolveController>().DissolvePlayer(1.0f);
        // Other listeners learn which player vanished through the index carried by the event.
        EventBus.BroadcastEvent(new MakePlayerDisappear(index));
        inventoryAnker.GetComponent<ScaleOnEnableAndDisable>().Disable();
        hpAnker.GetComponent<ScaleOnEnableAndDisable>().Disable();
    }

    public void SetSurfaceColor(Color c)
    {
        foreach (MeshRenderer renderer in kartMeshes)
        {
            // Only the first material of each kart mesh gets the new _BaseColor.
            renderer.materials[0].SetColor("_BaseColor", c);
        }
    }

    public void SetMaterials(Material baseMat, Material gridMat)
    {
        foreach (MeshRenderer mesh in renderers)
        {
            // Replaces each renderer's whole material array with exactly these two. The
            // DissolveController is then pointed at the same pair.
            mesh.materials = new Material[]
            {
                baseMat,
                gridMat
            };
        }

        GetComponent<DissolveController>().dissolveBody = baseMat;
        GetComponent<DissolveController>().dissolveGrid = gridMat;
    }
}
