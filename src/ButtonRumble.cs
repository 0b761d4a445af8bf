/*
 * When the UI selects this object, it shakes for 0.1 s with doShakeStrength on X and Y, vibrato 10
 * and randomness 90, and plays the UIButton sound.
 */
using AlmenaraGames;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using Vector2 = UnityEngine.Vector2;

public class ButtonRumble : MonoBehaviour, ISelectHandler
{
    [SerializeField] private int doShakeStrength = 70;

    void Start()
    {
        transform.DOComplete();
    }

    public void OnSelect(BaseEventData eventData)
    {
        transform.DOShakePosition(0.1f, new Vector2(doShakeStrength, doShakeStrength), 10, 90, false, true);
        MultiAudioManager.PlayAudioObjectByIdentifier("UIButton", transform);
    }
}
