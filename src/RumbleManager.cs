/*
 * Loads the saved DoRumble preference into a static flag for other scripts and shows it on the
 * toggle if one is assigned. DoRumble saves every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class RumbleManager : MonoBehaviour
{
    [SerializeField] Toggle toggle;

    public static bool doRumble;

    private void Start()
    {
        // A missing key reads as 0, so rumble defaults to off.
        doRumble = PlayerPrefs.GetInt("DoRumble") != 0;

        if (toggle)
        {
            toggle.isOn = PlayerPrefs.GetInt("DoRumble") != 0;
        }
    }

    public void DoRumble(bool state)
    {
        doRumble = state;

        PlayerPrefs.SetInt("DoRumble", state ? 1 : 0);
    }
}
