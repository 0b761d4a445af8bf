/*
 * Each frame, moves a UI icon across a minimap to mirror a world object's X and Z position
 * relative to the minimap's top-left marker, and turns it to match the object's heading.
 */
using UnityEngine;
public class MinimapSymbol : MonoBehaviour{
  public Minimap minimap;
  public Transform linkedGameObject;
  private RectTransform rectTransform;

  private void Start()
  {
    this.rectTransform = this.GetComponent<RectTransform>();
  }

  private void Update()
  {
    if (this.linkedGameObject != null)
    {
      // Distance is unsigned, so an object past the marker reflects back inside; for example,
      // marker x 10 and object x 4 both give 6.
      float distanceX = Vector2.Distance(new Vector2(this.minimap.markerTopLeft2D.x, 0.0f), new Vector2(this.linkedGameObject.transform.position.x, 0.0f));
      float distanceZ = Vector2.Distance(new Vector2(0.0f, this.minimap.markerTopLeft2D.y), new Vector2(0.0f, this.linkedGameObject.transform.position.z));
      float normalizedX = distanceX / this.minimap.realMapSize.x;
      float normalizedZ = distanceZ / this.minimap.realMapSize.y;
      float mapX = normalizedX * this.minimap.minimapRect.rect.width;
      float mapY = normalizedZ * this.minimap.minimapRect.rect.height;
      // Subtracting from height turns the top-down Z offset into a bottom-up anchored Y.
      this.rectTransform.anchoredPosition = new Vector2(mapX, this.minimap.minimapRect.rect.height - mapY);
      Vector3 eulerAngles = this.linkedGameObject.transform.eulerAngles;
      float heading = eulerAngles.y;
      // The object's yaw moves into Z so the flat icon spins within its own plane.
      eulerAngles.y = 180f;
      eulerAngles.z = heading;
      this.transform.eulerAngles = eulerAngles;
    }
  }
}
