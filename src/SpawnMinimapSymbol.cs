/*
 * Polls each frame for an object tagged Minimap. Once one is found, it spawns the symbol prefab
 * under it, sets the sprite, links the symbol to gameObjectToLink and the Minimap, and colours it
 * with the owning player's colour. For players the symbol is destroyed along with this object;
 * ClearSymbol removes it on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMinimapSymbol : MonoBehaviour
{
    [SerializeField] Sprite icon;
    [SerializeField] private bool initializeSymbolSmall = false;
    [SerializeField] private bool isItem = false;
    
    public Transform gameObjectToLink;
    public GameObject symbolObject;

    private GameObject minimap;

    void Update()
    {
        if (minimap == null)
        {
            minimap = GameObject.FindWithTag("Minimap");

            if (minimap != null)
            {
                // The field is overwritten by the spawned instance, so later Destroy calls hit the
                // copy. The non-null minimap prevents a second spawn.
                symbolObject = Instantiate(symbolObject, minimap.transform);
                symbolObject.GetComponent<Image>().sprite = icon;

                symbolObject.GetComponent<MinimapSymbol>().linkedGameObject = gameObjectToLink.transform;
                symbolObject.GetComponent<MinimapSymbol>().minimap = minimap.GetComponent<Minimap>();

                if (isItem == false)
                {
                    symbolObject.GetComponent<Image>().color = GetComponent<Player>().playerColor;
                }
                else
                {
                    // Item symbols take the colour of the Player on the parent of the item's kart.
                    symbolObject.GetComponent<Image>().color =
                        GetComponent<Item>().kart.parent.GetComponent<Player>().playerColor;
                }

                if (initializeSymbolSmall)
                {
                    // Zero scale keeps the symbol invisible until something else scales it up.
                    symbolObject.transform.localScale = Vector3.zero;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Item symbols are not destroyed here, so they remain unless ClearSymbol was called.
        if (!isItem)
        {
            Destroy(symbolObject);
        }
    }

    public void ClearSymbol()
    {
        Destroy(symbolObject);
    }
}
