/*
 * When shown, plays the target sound and zeroes the scale, so LockOnSystem's grow-in runs.
 */
using UnityEngine;

public class MarkerOnEnable : MonoBehaviour
{
    [SerializeField]
    private Transform position;

    private void OnEnable()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("Target", position);
        transform.localScale = Vector3.zero;
    }
}
