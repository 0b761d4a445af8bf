/*
 * Explosion trigger that deals one damage to the Health component on a collider's parent, at most
 * once per object for each explosion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class BombExplosionHit : MonoBehaviour
{
    /// <summary>
    /// Remembers damaged objects, so several colliders under one kart, or re-entering the trigger,
    /// cannot repeat the damage.
    /// </summary>
    List<GameObject> hit = new List<GameObject>();

    private void OnTriggerEnter(Collider other)
    {
        Health hp = other.transform.parent ? other.transform.parent.GetComponent<Health>() : null;
        if (hp != null)
        {
            if (!hit.Contains(hp.gameObject))
            {
                hp.Damage(1);
                hit.Add(hp.gameObject);
            }
        }
    }
}
