/*
 * Each frame sets the camera a fixed distance behind and height above the kart and aims it at the
 * kart: a kart at the origin facing +z puts it at (0, 2.5, -6).
 */
using UnityEngine;

public class DriftCamera : MonoBehaviour
{
    [SerializeField] private Transform kart;
    [SerializeField] private float distance = 6f;
    [SerializeField] private float height = 2.5f;

    private void Update()
    {
        transform.position = kart.position - kart.forward * distance + Vector3.up * height;
        transform.LookAt(kart);
    }
}
