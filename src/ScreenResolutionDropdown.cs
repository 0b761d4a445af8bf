/*
 * Fills the Dropdown with one "WxH" label per configured size and applies the saved index at
 * Start. Each selection sets the screen to that size using the current
 * FullscreenManager.fullScreen flag, then saves the index and dimensions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenResolutionDropdown : MonoBehaviour
{
    [SerializeField] private List<Vector2> optionsSizes = new List<Vector2>();

    private List<string> options = new List<string>();

    private Dropdown dropdown;

    private void Start()
    {
        foreach (Vector2 option in optionsSizes)
        {
            // Floats print without decimals when whole, so (1920, 1080) becomes "1920x1080".
            options.Add(option.x + "x" + option.y);
        }

        dropdown = GetComponent<Dropdown>();
        dropdown.ClearOptions();
        dropdown.AddOptions(options);

        // A missing key gives index 0, making the first configured size the default.
        // SetValueWithoutNotify updates the shown choice without firing the change callback again.
        OnScreenResChange(PlayerPrefs.GetInt("resolution"));
        dropdown.SetValueWithoutNotify(PlayerPrefs.GetInt("resolution"));
    }

    public void OnScreenResChange(int resolutionIndex)
    {
        Debug.Log("Set screen resolution to " + (int)optionsSizes[resolutionIndex].x + "x" +
                  (int)optionsSizes[resolutionIndex].y);
        Screen.SetResolution((int)optionsSizes[resolutionIndex].x, (int)optionsSizes[resolutionIndex].y,
            FullscreenManager.fullScreen);

        PlayerPrefs.SetInt("resolution", resolutionIndex);
        PlayerPrefs.SetInt("resolutionX", (int)optionsSizes[resolutionIndex].x);
        PlayerPrefs.SetInt("resolutionY", (int)optionsSizes[resolutionIndex].y);
    }
}
