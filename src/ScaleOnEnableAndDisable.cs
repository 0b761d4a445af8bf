/*
 * Grows the object from zero to its scene scale when enabled, and shrinks it then deactivates it
 * when Disable is called, each after a configurable delay. Start records the original Y scale, and
 * X scale if scaleXToo is set, then zeroes them. The coroutines only change the state after their
 * delay. Update moves the scale toward its target, Y fully first and then X.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ScaleOnEnableAndDisable : MonoBehaviour
{
    [SerializeField] float enableDelay;
    [SerializeField] float disableDelay;
    [SerializeField] private float speed = 1;

    /// <summary>
    /// Update changes the scale only in scaleUp or scaleDown; idle leaves it untouched.
    /// </summary>
    private state currState = state.idle;

    public bool scaleXToo;
    private float originalYScale;
    /// <summary>
    /// Stays 0 unless scaleXToo is set, and the X branches also check scaleXToo.
    /// </summary>
    private float originalXScale;

    private enum state
    {
        scaleUp,
        scaleDown,
        idle
    }


    void Start()
    {
        Vector3 currScale = transform.localScale;
        originalYScale = currScale.y;
        currScale.y = 0;
        transform.localScale = currScale;

        if (scaleXToo)
        {
            currScale = transform.localScale;
            originalXScale = currScale.x;
            currScale.x = 0;
            transform.localScale = currScale;
        }
    }

    private void OnEnable()
    {
        StartCoroutine(Activate());
    }

    /// <summary>
    /// The shrink starts only after disableDelay, and the object is deactivated once both axes
    /// reach zero.
    /// </summary>
    public void Disable()
    {
        StartCoroutine(Deactivate());
    }

    IEnumerator Activate()
    {
        yield return new WaitForSeconds(enableDelay);

        currState = state.scaleUp;
    }

    IEnumerator Deactivate()
    {
        yield return new WaitForSeconds(disableDelay);

        currState = state.scaleDown;
    }

    void Update()
    {
        switch (currState)
        {
            case state.scaleUp:
                if (transform.localScale.y < originalYScale)
                {
                    Vector3 currScale = transform.localScale;
                    // Each frame adds speed × deltaTime × original Y, so a full grow takes about 1
                    // / speed seconds at any size. For example, original 2 at speed 1 and 60 fps
                    // adds about 0.033 per frame. The clamp stops overshoot.
                    currScale.y += speed * Time.deltaTime * originalYScale;
                    currScale.y = Mathf.Clamp(currScale.y, 0, originalYScale);
                    transform.localScale = currScale;
                }
                else if (transform.localScale.x < originalXScale && scaleXToo)
                {
                    // X begins growing only once Y has reached its original value.
                    Vector3 currScale = transform.localScale;

                    currScale.x += speed * Time.deltaTime * originalXScale;
                    currScale.x = Mathf.Clamp(currScale.x, 0, originalXScale);
                    transform.localScale = currScale;
                }
                else
                {
                    // Reached when every scaled axis is at full size.
                    currState = state.idle;
                }

                break;

            case state.scaleDown:
                if (transform.localScale.y > 0)
                {
                    Vector3 currScale = transform.localScale;
                    // Shrinking mirrors growing: Y goes to zero first, then X.
                    currScale.y -= speed * Time.deltaTime * originalYScale;
                    currScale.y = Mathf.Clamp(currScale.y, 0, originalYScale);
                    transform.localScale = currScale;
                }
                else if (transform.localScale.x > 0 && scaleXToo == true)
                {
                    Vector3 currScale = transform.localScale;
                    currScale.x -= speed * Time.deltaTime * originalXScale;
                    currScale.x = Mathf.Clamp(currScale.x, 0, originalXScale);
                    transform.localScale = currScale;
                }
                else
                {
                    // Deactivating here ends the cycle. A later re-enable fires OnEnable and grows
                    // the object again.
                    gameObject.SetActive(false);
                    currState = state.idle;
                }

                break;
        }
    }
}
