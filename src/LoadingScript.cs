/*
 * Calls AddDot every 0.4 s, starting at once, so the label cycles from "Loading" up to three dots
 * and back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScript : MonoBehaviour
{
    [SerializeField] Text text;

    private string dots = "";

    void Start()
    {
        InvokeRepeating("AddDot", 0f, 0.4f);
    }

    void AddDot()
    {
        dots += ".";

        // A fourth dot clears the string, so the label loops back to "Loading" with no dots.
        if (dots.Length > 3)
        {
            dots = "";
        }

        text.text = "Loading" + dots;
    }
}
