/*
 * When the UI selects this object, it tweens 30 units right on local X over 0.1 s and plays the
 * UIButton sound. On deselect it tweens back to local X 0.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using AlmenaraGames;

public class ButtonAnim : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    void Start()
    {
        // DOComplete jumps any tweens running on this transform to their end state.
        transform.DOComplete();
    }

    public void OnSelect(BaseEventData eventData)
    {
        transform.DOLocalMoveX(30, 0.1f, false);
        MultiAudioManager.PlayAudioObjectByIdentifier("UIButton", transform);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        transform.DOLocalMoveX(0, 0.1f, false);
    }
}
