/*
 * Runs the menu flow. It applies saved screen, audio and rumble settings, waits 3 seconds on the
 * splash panel, then opens the main menu and lets players join. Button handlers swap panels
 * through a shrink, wait, stretch coroutine. Play starts the game once at least two players have
 * joined, and pause, resume and return to menu work by changing Time.timeScale and broadcasting
 * round events. Every frame it also puts the last selected UI element back whenever nothing is
 * selected, which keeps controller navigation alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
using AlmenaraGames;

public class UIManager : MonoBehaviour
{
    [SerializeField] private GameObject startPanel;

    public GameObject mainMenuPanel;
    [SerializeField] private GameObject optionsPanel;
    [SerializeField] private GameObject controlsPanel;
    [SerializeField] private GameObject creditsPanel;
    [SerializeField] private GameObject endScreenPanel;
    [SerializeField] private GameObject pausePanel;

    public AudioMixer mixer;

    public bool letPlayersJoin = false;

    private static UIManager instance;

    public static UIManager Instance
    {
        get { return instance; }
    }

    private void Start()
    {
        StartCoroutine(StartScreen());
    }

    private void Update()
    {
        // Deactivating a panel or clicking empty space can clear the EventSystem selection;
        // restoring the last element keeps gamepad navigation working.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(lastSelectedUIElement);
        }

        else
        {
            lastSelectedUIElement = EventSystem.current.currentSelectedGameObject;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        } 

        else
        {
            Destroy(gameObject);
        }

        EventBus.Subscribe<PlayerPauseEvent>(OnPlayerPause);
    }

    private GameObject lastSelectedUIElement;

    private IEnumerator StartScreen()
    {

        // Gives Update something to reselect before any real element has been selected.
        lastSelectedUIElement = new GameObject();

        // A missing key reads as 0, so fullscreen defaults to off.
        bool isFullscreen = PlayerPrefs.GetInt("Fullscreen") != 0;
        if (Screen.fullScreen != isFullscreen)
        {
            Screen.fullScreen = isFullscreen;
        }

        // The saved resolution is used only when both values are nonzero; otherwise the screen is
        // set to 1920x1080.
        if (PlayerPrefs.GetInt("resolutionX") != 0 && PlayerPrefs.GetInt("resolutionY") != 0) 
        {
            Screen.SetResolution(PlayerPrefs.GetInt("resolutionX"), PlayerPrefs.GetInt("resolutionY"), Screen.fullScreen);
        }

        else
        {
            Screen.SetResolution(1920, 1080, Screen.fullScreen);

        }

        // Stored values are linear gains and 20*log10 converts them to decibels: 1 gives 0 dB, 0.5
        // about -6 dB. The default of 1 means full volume.
        mixer.SetFloat("VolumeMaster", Mathf.Log10(PlayerPrefs.GetFloat("VolumeMaster", 1f)) * 20);
        mixer.SetFloat("VolumeBGM", Mathf.Log10(PlayerPrefs.GetFloat("VolumeBGM", 1f)) * 20);
        mixer.SetFloat("VolumeSE", Mathf.Log10(PlayerPrefs.GetFloat("VolumeSE", 1f)) * 20);

        // A missing key reads 0, so rumble stays off until a value of 1 is saved.
        if (PlayerPrefs.GetInt("DoRumble") == 0)
        {
            RumbleManager.doRumble = false;
        }

        else
        {
            RumbleManager.doRumble = true;
        }

        yield return new WaitForSeconds(3f);

        letPlayersJoin = true;

        startPanel.SetActive(false);
        mainMenuPanel.SetActive(true);

        EventSystem.current.SetSelectedGameObject(mainMenuPanel.transform.GetChild(0).GetChild(0).gameObject);
        // When the first track stops, Loop starts the second.
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("GameMusic1", 1, transform).OnStop.AddListener(Loop);
    }

    private void Loop()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("GameMusic2", 1, this.transform);
    }

    //Functions accessed by UI Buttons below.

    public void OnClickPlay()
    {
        // The game starts only with two or more joined players; otherwise a buzzer plays and the
        // join hint shows.
        if (PlayerManager.Instance.players.Count > 1)
        {
            // A null target only hides the main menu, after a 0.25 s delay.
            StartCoroutine(ChangeUIPanelFromTO(mainMenuPanel, null, 0, 0.25f));
            letPlayersJoin = false;
            AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
            // Listeners shown here react to this event: PlayerManager disables joining, the
            // billboards restore their material, and ScreenManager sets up split screen.
            EventBus.BroadcastEvent(new GameStartedEvent());
        }

        else
        {
            AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIBuzzer", transform);
            StartCoroutine(ShowJoinText());
            
        }

    }

    private IEnumerator ShowJoinText()
    {
        // Child 1 of the main menu is scaled open over 0.5 s with DOTween, held for 2 s, then
        // closed again.
        mainMenuPanel.transform.GetChild(1).DOScaleY(1, 0.5f);
        yield return new WaitForSeconds(2f);
        mainMenuPanel.transform.GetChild(1).DOScaleY(0, 0.5f);
    }

    public void OnClickOptions()
    {
        StartCoroutine(ChangeUIPanelFromTO(mainMenuPanel, optionsPanel, 0));

        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
    }

    public void OnClickBackOptions()
    {

        // On return, the int selects child 1, 2 or 3 of the main menu's button group, one per
        // submenu; entering a submenu selects child 0.
        StartCoroutine(ChangeUIPanelFromTO(optionsPanel, mainMenuPanel, 1));
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIBack", transform);
    }

    public void OnClickControls()
    {

        StartCoroutine(ChangeUIPanelFromTO(mainMenuPanel, controlsPanel, 0));
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
    }

    public void OnClickBackControls()
    {

        StartCoroutine(ChangeUIPanelFromTO(controlsPanel, mainMenuPanel, 2));
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIBack", transform);
    }

    public void OnClickCredits()
    {

        StartCoroutine(ChangeUIPanelFromTO(mainMenuPanel, creditsPanel, 0));
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
    }

    public void OnClickBackCredits()
    {

        StartCoroutine(ChangeUIPanelFromTO(creditsPanel, mainMenuPanel, 3));
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIBack", transform);
    }

    /// <summary>
    /// Same colour order as PlayerManager assigns on join; any index outside 0 to 3 gives White.
    /// </summary>
    private static string GetPlayerNameOfId(int id)
    {
        switch (id)
        {
            case 0:
                return "Red";
            case 1:
                return "Blue";
            case 2:
                return "Green";
            case 3:
                return "Yellow";
        }

        return "White";
    }

    public void ActivateEndScreen(int playerIdx)
    {
        endScreenPanel.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Player " + GetPlayerNameOfId(playerIdx) + " is the apex driver";
        // With no panel to hide, only the end screen stretches in.
        StartCoroutine(ChangeUIPanelFromTO(null, endScreenPanel, 0));
    }

    public void OnClickBackEndScreen()
    {
        StartCoroutine(ResetMainCam());
    }

    private IEnumerator ResetMainCam()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
        // false marks the return from the end screen. ScreenManager then flies the camera back and
        // removes players, and PlayerManager re-enables joining.
        EventBus.BroadcastEvent(new RoundEndedEvent(false));
        endScreenPanel.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;
        // Normal time is restored before the panel change, because its WaitForSeconds counts
        // scaled time.
        Time.timeScale = 1;
        StartCoroutine(ChangeUIPanelFromTO(endScreenPanel, mainMenuPanel, 0));

        yield return new WaitForSeconds(1.5f);
    }

    
    private void OnPlayerPause(PlayerPauseEvent e)
    {
        // A pause request outside a running game is ignored.
        if (GameManager.Instance.isGameRunning)
        {
            AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIBack", transform);
            pausePanel.SetActive(true);
            ActivateStretch(pausePanel);
            foreach (Transform child in pausePanel.transform.GetChild(0))
            {
                // The panel is shown directly instead of through ChangeUIPanelFromTO, whose
                // scaled-time waits would not advance once timeScale becomes 0.
                child.localScale = new Vector3(2, 2, 2);
            }
            Time.timeScale = 0.0f;
            EventSystem.current.SetSelectedGameObject(pausePanel.transform.GetChild(0).GetChild(0).gameObject);

        }

    }

    public void OnClickResume()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
        Time.timeScale = 1f;
        pausePanel.SetActive(false);

    }

    public void OnClickMainMenu()
    {
        AlmenaraGames.MultiAudioManager.PlayAudioObjectByIdentifier("UIConfirm", transform);
        // timeScale is reset first so the panel change can run. true marks the pause route, which
        // ScreenManager resets from player one's viewport.
        Time.timeScale = 1f;
        StartCoroutine(ChangeUIPanelFromTO(pausePanel, mainMenuPanel, 0));
        EventBus.BroadcastEvent(new RoundEndedEvent(true));
    }

    public void OnClickExit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shrinks panel1, waits 0.5 s and deactivates it, then activates panel2, stretches it and
    /// selects child selectedButton of its first child. Either panel may be null, and every wait
    /// uses scaled time.
    /// </summary>
    private IEnumerator ChangeUIPanelFromTO(GameObject panel1, GameObject panel2, int selectedButton, float offset = 0)
    {
        if (offset > 0f)
        {
            yield return new WaitForSeconds(offset);
        }

        if (panel1 != null)
        {
            ActivateShrink(panel1);

            yield return new WaitForSeconds(0.5f);

            panel1.SetActive(false);
        }

        if (panel2 != null)
        {
            panel2.SetActive(true);
            ActivateStretch(panel2);
            EventSystem.current.SetSelectedGameObject(panel2.transform.GetChild(0).GetChild(selectedButton).gameObject);

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Each child of the panel's first child must carry a ButtonToggle: enabling it stretches the
    /// button and disabling it shrinks the button.
    /// </summary>
    private void ActivateStretch(GameObject panel)
    {
        foreach (Transform child in panel.transform.GetChild(0))
        {
            child.GetComponent<ButtonToggle>().enabled = true;
        }
    }

    private void ActivateShrink(GameObject panel)
    {

        foreach (Transform child in panel.transform.GetChild(0))
        {
            child.GetComponent<ButtonToggle>().enabled = false;
        }
    }
}
