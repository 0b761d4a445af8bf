/*
 * When the UI selects this object, it slides 10 units right over 0.1 s, plays the UIButton sound
 * and tints each listed image selectedColor. On deselect it slides back and restores baseColor.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlmenaraGames;
using UnityEngine.EventSystems;

public class OnSelectSlider : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Color baseColor;
    [SerializeField] private Color selectedColor;
    [SerializeField] private Image[] images;
    
    /// <summary>
    /// When false, moves go to absolute local X 10 and 0. When true they are relative to the X
    /// captured at Start; for example, origin 40 gives 50 on select and 40 on deselect.
    /// </summary>
    public bool tweenLocally;
    
    private float originX;

    void Start()
    {
        // Read once, so later layout moves are not reflected in the relative tween targets.
        originX = GetComponent<RectTransform>().localPosition.x;
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (!tweenLocally)
        {
            transform.DOLocalMoveX(10, 0.1f, false);
        }
        else
        {
            transform.DOLocalMoveX(originX + 10, 0.1f, false);
        }
        
        MultiAudioManager.PlayAudioObjectByIdentifier("UIButton", transform);
        foreach (Image image in images)
        {
            image.color = selectedColor;
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!tweenLocally)
        {
            transform.DOLocalMoveX(0, 0.1f, false);
        }
        else
        {
            transform.DOLocalMoveX(originX, 0.1f, false);
        }
        
        foreach (Image image in images)
        {
            image.color = baseColor;
        }
    }
}
