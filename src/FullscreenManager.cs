/*
 * Keeps the screen's fullscreen mode, a static flag other scripts read and the menu toggle in step
 * with the saved Fullscreen preference. The saved value is applied at Start, and every change is
 * saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullscreenManager : MonoBehaviour
{
    [SerializeField] Toggle toggle;

    public static bool fullScreen;

    private void Start()
    {
        // A missing key reads as 0, so the default is windowed.
        fullScreen = PlayerPrefs.GetInt("Fullscreen") != 0;
        toggle.isOn = PlayerPrefs.GetInt("Fullscreen") != 0;

        if (Screen.fullScreen != fullScreen)
        {
            Screen.fullScreen = fullScreen;
        }
    }

    public void ChangeFullscreenMode(bool state)
    {
        fullScreen = state;

        if (Screen.fullScreen != fullScreen)
        {
            Screen.fullScreen = fullScreen;
        }

        PlayerPrefs.SetInt("Fullscreen", state ? 1 : 0);
    }
}
