/*
 * Turns its object about the y axis at speed degrees per second; MainScene hangs the menu camera
 * under it, so the camera orbits the arena, making a full turn in 72 s at a speed of 5.
 */
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
    [SerializeField] private float speed = 5f;

    private void Update()
    {
        transform.Rotate(new Vector3(0f, speed * Time.deltaTime, 0f));
    }
}
