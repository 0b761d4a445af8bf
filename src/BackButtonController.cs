/*
 * Each frame, pressing the CancelUI input clicks this object's Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonController : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetButtonDown("CancelUI"))
        {
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
