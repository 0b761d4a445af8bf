/*
 * Tweens the local Y scale to scaleY over 0.5 s on enable, and back toward 0 on disable.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonToggle : MonoBehaviour
{
    [SerializeField] private float scaleY;

    void Start()
    {
        transform.DOComplete();
    }

    private void OnEnable()
    {
        transform.DOScaleY(scaleY, 0.5f);
    }

    private void OnDisable()
    {
        transform.DOScaleY(0, 0.5f);
    }
    
}
