/*
 * Drives the start screen and menus through selection and submit, checking which element is
 * selected, panel visibility, element animation and sound lines. The last test changes settings
 * and reloads the scene on the same settings file. It then expects every value restored to the
 * screen, the mixer, the rumble flag and the option controls.
 */
using AlmenaraGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Throws if nothing is selected, since currentSelectedGameObject is null then.
    /// </summary>
    private static string Selected => EventSystem.current.currentSelectedGameObject.name;

    [Fact]
    public void StartScreenLoadsThenShowsTheMenuWithItsMusic()
    {
        Assert.Equal("Loading.", Find("Loading").GetComponent<Text>().text);
        // The loading text gains a dot by 0.5 s; by 3.1 s the start panel is gone and Play is
        // selected.
        Run(0.5f);
        Assert.Equal("Loading..", Find("Loading").GetComponent<Text>().text);
        Run(2.6f);
        Assert.Null(Find("StartPanel"));
        Assert.Equal("Play", Selected);
        Assert.Equal(1, Count("[sound] GameMusic1"));
        Run(120f);
        Assert.Equal(1, Count("[sound] GameMusic2"));
    }

    [Fact]
    public void PanelsOpenAndCloseAndElementsAnswerSelection()
    {
        Run(3.3f);
        // Play sits at x 30 while selected and returns to 0 once Options is selected.
        Assert.Equal(30f, Find("Play").transform.localPosition.x, 3);
        Press("Options");
        Assert.Null(Find("MainMenuPanel"));
        Assert.Equal("Fullscreen", Selected);
        Assert.Equal(1f, Find("Fullscreen").transform.localScale.y, 3);
        Assert.Equal(Color.yellow, Find("Fullscreen").GetComponent<Image>().color);
        Input.PressButton("CancelUI");
        Run(1f);
        Assert.Null(Find("OptionsPanel"));
        Assert.Equal("Options", Selected);
        Assert.Equal(0f, Find("Play").transform.localPosition.x, 3);
        Press("Controls");
        Press("Back");
        Assert.Equal("Controls", Selected);
        Press("Credits");
        Assert.NotNull(Find("CreditsText"));
        Press("Back");
        Assert.Equal("Credits", Selected);
        Assert.Equal(3, Count("[sound] UIBack"));
        bool quit = false;
        System.Action onQuit = () => quit = true;
        // The handler is removed after the press so it does not outlive this test.
        Application.quitting += onQuit;
        Press("Exit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void SettingsAreSavedAndRestoredAtTheNextStart()
    {
        Run(3.1f);
        Assert.True(UIManager.Instance.mixer.GetFloat("VolumeMaster", out float db));
        Assert.Equal(0f, db);
        Press("Options");
        Assert.Equal(1f, Find("Music").GetComponent<Slider>().normalizedValue);
        Press("Fullscreen");
        Find("Resolution").GetComponent<Dropdown>().value = 1;
        Find("Master").GetComponent<Slider>().value = 0.5f;
        Press("Rumble");
        Assert.True(Screen.fullScreen);
        Assert.Equal(1600, Screen.width);
        Assert.True(RumbleManager.doRumble);

        // Cleared so that only the saved settings can set it back during Load.
        RumbleManager.doRumble = false;
        Load();
        Assert.True(Screen.fullScreen);
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        Assert.True(UIManager.Instance.mixer.GetFloat("VolumeMaster", out db));
        // -6.02 equals 20 × log10(0.5), the decibel value of half amplitude, matching the 0.5
        // Master slider.
        Assert.Equal(-6.02f, db, 2);
        Assert.True(RumbleManager.doRumble);
        Run(3.1f);
        Press("Options");
        Assert.True(Find("Fullscreen").GetComponent<Toggle>().isOn);
        Assert.Equal(1, Find("Resolution").GetComponent<Dropdown>().value);
        Assert.Equal(0.5f, Find("Master").GetComponent<Slider>().normalizedValue, 3);
        Assert.True(Find("Rumble").GetComponent<Toggle>().isOn);
    }
}
