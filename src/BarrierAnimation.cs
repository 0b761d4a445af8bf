/*
 * When enabled, grows the barrier from zero scale at 16 units per second until it passes 4, about
 * a quarter second. When disabled, plays the destroy particles.
 */
using UnityEngine;

public class BarrierAnimation : MonoBehaviour
{
    [SerializeField] private ParticleSystem destroy;
    private bool scale;
    private void Update()
    {
        if (scale)
        {
            transform.localScale += new Vector3(16, 16, 16) * Time.deltaTime;
            if (transform.localScale.x > 4)
                scale = false;
        }
    }

    private void OnEnable()
    {
        transform.localScale = Vector3.zero;
        scale = true;
    }

    private void OnDisable()
    {
        destroy.Play();
    }
}
