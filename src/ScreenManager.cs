/*
 * Animates the cameras around a round. On game start it gives each player camera a split-screen
 * viewport, then flies the main camera from the menu into the first player's view and turns it
 * off. On a win it grows the winner's view to full screen and opens the end screen. On round end
 * it flies the main camera back to its start point and removes the players. Each animation is a
 * coroutine that lerps position, rotation and viewport by elapsed time over a fixed duration, one
 * step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    [SerializeField] private Camera mainCam;
    [SerializeField] private Camera dummyCam;
    [SerializeField] private Transform mainCamStartPos;

    private Rect[] twoPlayerCamRects;
    private Rect[] threePlayerCamRects;

    private static ScreenManager instance;

    public static ScreenManager Instance
    {
        get { return instance; }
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
    }
    private void Start()
    {
        EventBus.Subscribe<GameStartedEvent>(OnGameStarted);
        EventBus.Subscribe<PlayerWonEvent>(OnPlayerWon);
        EventBus.Subscribe<RoundEndedEvent>(OnRoundEnded);

        twoPlayerCamRects = new Rect[2];
        twoPlayerCamRects[0] = new Rect(0f, 0f, 0.5f, 1f);
        twoPlayerCamRects[1] = new Rect(0.5f, 0f, 0.5f, 1f);

        // Four quadrants: top-left, top-right, bottom-left, bottom-right. They are used for three
        // or more players, and with exactly three the last one goes to the dummy camera.
        threePlayerCamRects = new Rect[4];
        threePlayerCamRects[0] = new Rect(0f, 0.5f, 0.5f, 0.5f);
        threePlayerCamRects[1] = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
        threePlayerCamRects[2] = new Rect(0f, 0f, 0.5f, 0.5f);
        threePlayerCamRects[3] = new Rect(0.5f, 0f, 0.5f, 0.5f);
    }

    private void OnRoundEnded(RoundEndedEvent e)
    {
        // UIManager broadcasts true from the pause menu and false from the end screen.
        if (e.resetViaPause)
        {
            StartCoroutine(ResetViaPause(1.5f));
        }
        
        else
        {
            StartCoroutine(ResetMainCam(1.5f));
        }
    }

    private IEnumerator ResetViaPause(float time)
    {
        // Joining stays blocked until the reset ends, so no new player enters the list that is
        // being cleared.
        UIManager.Instance.letPlayersJoin = false;

        Vector4 destRectScale = new Vector4(0, 0, 1f, 1f);

        float currentTime = 0f;

        // Starts from the viewport of the first listed player, so at least one player must exist,
        // since indexing an empty list throws.
        Camera pCam = PlayerManager.Instance.players[0].GetCamera();
        
        Rect pauseRect = pCam.rect;
        // The rect is packed into a Vector4 (x, y, width, height) so Vector4.Lerp can blend it
        // toward full screen (0,0,1,1).
        Vector4 pauseRectScale = new Vector4(pauseRect.x, pauseRect.y, pauseRect.width, pauseRect.height);

        mainCam.transform.position = pCam.transform.position;
        mainCam.transform.rotation = pCam.transform.rotation;

        mainCam.rect = pCam.rect;
        mainCam.enabled = true;

        Transform destination = mainCamStartPos;
        Vector3 camPosOri = mainCam.transform.position;
        Vector3 camPosDest = destination.position;
        Quaternion camRotOri = mainCam.transform.rotation;
        Quaternion camRotDest = destination.rotation;

        foreach (Player p in PlayerManager.Instance.players)
        {
            p.MakePlayerDisappear();
        }

        // The do-while runs at least one frame while currentTime/time climbs from 0 toward 1; at
        // 60 fps with time 1.5, each frame adds about 0.011. The last frame can stop just short of
        // 1, which is why the rect is set exactly afterwards.
        do
        {
            mainCam.transform.position = Vector3.Lerp(camPosOri, camPosDest, currentTime / time);
            mainCam.transform.rotation = Quaternion.Lerp(camRotOri, camRotDest, currentTime / time);
            Vector4 newRect = Vector4.Lerp(pauseRectScale, destRectScale, currentTime / time);
            mainCam.rect = new Rect(newRect.x, newRect.y, newRect.z, newRect.w);
            currentTime += Time.deltaTime;
            yield return null;

        } while (currentTime <= time);

        mainCam.rect = new Rect(0, 0, 1, 1);
        mainCam.GetComponentInParent<MainMenuCamera>().enabled = true;

        GameManager.Instance.isGameRunning = false;

        // Runs backwards; Destroy is delayed 2 seconds, so the list is cleared at once while the
        // objects vanish later.
        for (int i = PlayerManager.Instance.players.Count - 1; i >= 0; i--)
            {
            try
            {
                Destroy(PlayerManager.Instance.players[i].gameObject, 2f);
            }

            catch (System.Exception ex)
            {
                Debug.Log("Couldn't destroy Player. " + ex.Message);
            }

           
        }
        PlayerManager.Instance.players.Clear();
        dummyCam.enabled = false;
        UIManager.Instance.letPlayersJoin = true;
    }

    private IEnumerator ResetMainCam(float time)
    {
        float currentTime = 0f;

        UIManager.Instance.letPlayersJoin = false;

        Transform destination = mainCamStartPos;
        Vector3 camPosOri = mainCam.transform.position;
        Vector3 camPosDest = destination.position;
        Quaternion camRotOri = mainCam.transform.rotation;
        Quaternion camRotDest = destination.rotation;

        // Runs backwards because RemovePlayer removes the matching list entry, which would shift
        // later indices in a forward loop.
        for (int i = PlayerManager.Instance.players.Count - 1; i >= 0; i--)
        {
            PlayerManager.Instance.RemovePlayer(PlayerManager.Instance.players[i].index);
        }

        do
        {
            mainCam.transform.position = Vector3.Lerp(camPosOri, camPosDest, currentTime / time);
            mainCam.transform.rotation = Quaternion.Lerp(camRotOri, camRotDest, currentTime / time);
            currentTime += Time.deltaTime;
            yield return null;

        } while (currentTime <= time);
        
        mainCam.rect = new Rect(0, 0, 1, 1);

        // Control goes back to the menu camera script only after the fly-back has ended.
        mainCam.GetComponentInParent<MainMenuCamera>().enabled = true;
        
        UIManager.Instance.letPlayersJoin = true;
    }

    private void OnGameStarted(GameStartedEvent e)
    {
        Debug.Log("GAME STARTED!");
       List<Player> players = PlayerManager.Instance.players;

        int playerCount = players.Count;

        // With three players the bottom-right quadrant would stay empty, so the dummy camera fills
        // it; any other count switches it off.
        if (playerCount == 3)
        {
            dummyCam.rect = threePlayerCamRects[threePlayerCamRects.Length - 1];
            dummyCam.enabled = true;
        }

        else
        {
            dummyCam.enabled = false;
        }
        
        // Player i gets viewport i in list order: left and right halves for two players, quadrants
        // for three or four.
        if (playerCount == 2)
        {
            for (int i = playerCount - 1; i >= 0; i--)
            {
                players[i].GetCamera().rect = twoPlayerCamRects[i];
                players[i].GetCamera().enabled = true;
            }
        }

        if (playerCount > 2)
        {
            for (int i = playerCount - 1; i >= 0; i--)
            {
                players[i].GetCamera().rect = threePlayerCamRects[i];
                players[i].GetCamera().enabled = true;
            }
        }

        // The main camera still shows the menu here; SetStartCam flies it into player one's view
        // over 1 second.
        StartCoroutine(SetStartCam(1, players));
    }

    private IEnumerator SetStartCam(float time, List<Player> players)
    {
        Player p1 = players[0];

        float currentTime = 0f;

        mainCam.GetComponentInParent<MainMenuCamera>().enabled = false;

        Vector3 camPosOri = mainCam.transform.position;
        Vector3 camPosDest = p1.GetCamera().transform.position;

            Quaternion camRotOri = mainCam.transform.rotation;
            Quaternion camRotDest = p1.GetCamera().transform.rotation;

        // The components become the rect's y, width and height, with x fixed at 0. (0,1,1) is full
        // screen. For three or more players (.5,.5,.5) ends on the top-left quadrant, and for two,
        // (0,.5,1) ends on the left half, matching player one's viewport.
        Vector3 camScaleOri = new Vector3(0, 1, 1);
        Vector3 camScaleDest;
        if (players.Count > 2)
        {
            camScaleDest = new Vector3(.5f, .5f, .5f);
        }

        else
        {
            camScaleDest = new Vector3(0, .5f, 1);
        }
        // Holds the menu view for 0.75 s. The main camera covers the player views until it is
        // disabled at the end.
        yield return new WaitForSeconds(0.75f);

        do
        {
            mainCam.transform.position = Vector3.Lerp(camPosOri, camPosDest, currentTime / time);
            mainCam.transform.rotation = Quaternion.Lerp(camRotOri, camRotDest, currentTime / time);
            Vector3 camScale = Vector3.Lerp(camScaleOri, camScaleDest, currentTime / time);
            mainCam.rect = new Rect(0f, camScale.x, camScale.y, camScale.z);
            currentTime += Time.deltaTime;
            yield return null;

        } while (currentTime <= time);

        mainCam.enabled = false;
    }

    private void OnPlayerWon(PlayerWonEvent e)
    {
        StartCoroutine(SetWinCam(1, e.PlayerIndex));
    }

    private IEnumerator SetWinCam(int time, int playerIdx)
    {
        yield return new WaitForSeconds(0.5f);

        Vector4 destRectScale = new Vector4(0, 0, 1f, 1f);

        float currentTime = 0f;

        // Finds the winner by its index field, since RemovePlayer removes list entries and so
        // shifts list positions.
        Player winner = PlayerManager.Instance.players.Find(player => player.index == playerIdx);
        Camera pCam = winner.GetCamera();

        Rect winRect = pCam.rect;
        Vector4 winRectScale = new Vector4(winRect.x, winRect.y, winRect.width, winRect.height);

        mainCam.transform.position = pCam.transform.position;
        mainCam.transform.rotation = pCam.transform.rotation;

        mainCam.rect = pCam.rect;
        mainCam.enabled = true;

        Vector3 camPosOri = winner.GetCamera().transform.position;
        Vector3 camPosDest = winner.camRig.transform.GetChild(4).position;
        Quaternion camRotOri = winner.GetCamera().transform.rotation;
        Quaternion camRotDest = winner.camRig.transform.GetChild(4).rotation;

        //Je nachdem in welche Richtung die Kamera am Ende guckt muss der Kart anders gestoppt werden
        //Vorzeitiges Stoppen des Karts um die Kamera nicht zu ruckelig zu machen
        winner.GetTransform().GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        do
        {
            mainCam.transform.position = Vector3.Lerp(camPosOri, camPosDest, currentTime / time);
            mainCam.transform.rotation = Quaternion.Lerp(camRotOri, camRotDest, currentTime / time);
            Vector4 newRect = Vector4.Lerp(winRectScale, destRectScale, currentTime / time);
            mainCam.rect = new Rect(newRect.x, newRect.y, newRect.z, newRect.w);
            currentTime += Time.deltaTime;
            yield return null;

        } while (currentTime <= time);

        // Snaps to full screen because the loop can end just before the lerp factor reaches 1.
        mainCam.rect = new Rect(0f, 0f, 1f, 1f);

        // The end screen appears only after the zoom, and the dummy camera is switched off at the
        // same moment.
        UIManager.Instance.ActivateEndScreen(playerIdx);
        dummyCam.enabled = false;

    }
}
