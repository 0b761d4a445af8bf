/*
 * Spins the object each frame by rotate_on_x/y/z degrees per second, scaled by Time.deltaTime so
 * speed does not depend on frame rate.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [SerializeField] float rotate_on_x;
    [SerializeField] float rotate_on_y;
    [SerializeField] float rotate_on_z;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(new Vector3(rotate_on_x * Time.deltaTime, rotate_on_y * Time.deltaTime, rotate_on_z * Time.deltaTime));
    }
}
