/*
 * Drives a _Dissolve shader value on a body and a grid material from 0 to 1 over a given time.
 * SetColor tints the grid and resets both values to 0; DissolvePlayer starts a coroutine that
 * raises them once per frame.
 */
using System.Collections;
using UnityEngine;

public class DissolveController : MonoBehaviour
{
    public Material dissolveBody;
    public Material dissolveGrid;

    public void SetColor(Color c)
    {
        dissolveGrid.SetColor("_BaseColor", c);
        SetDissolveAmount(0f);
    }

    public void DissolvePlayer(float duration)
    {
        StartCoroutine(Dissolve(duration));
    }

    private IEnumerator Dissolve(float duration)
    {
        float time = 0f;
        while (time < duration)
        {
            // With a duration of 2 and 0.5 s gone, the amount is 0.25; a duration of 0 or less
            // skips the loop and sets 1 at once.
            SetDissolveAmount(time / duration);
            time += Time.deltaTime;
            yield return null;
        }

        SetDissolveAmount(1f);
    }

    private void SetDissolveAmount(float amount)
    {
        dissolveBody.SetFloat("_Dissolve", amount);
        dissolveGrid.SetFloat("_Dissolve", amount);
    }
}
