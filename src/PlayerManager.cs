using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerManager : MonoBehaviour
{
    public List<Player> players;

    //assigns if the slot is free or not
    public PlayerStatus[] playerStati;

    // first value is at the start until a player first time pressed a button in order to assign a color properly
    // second value is the grid texture which should start a bit transparent and shrink to a (maybe loud) tint color to indicate that a player is ready
    [SerializeField] private Material[] baseMaterials;
    [SerializeField] private Material[] gridMaterials;

    [SerializeField] private Transform[] spawnPositions;

    private static PlayerManager instance;

    private PlayerManager()
    {

    }

    public static PlayerManager Instance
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

        playerStati = new PlayerStatus[4];
    }

    private void Start()
    {
        PlayerInputManager.instance.playerJoinedEvent.AddListener(OnPlayerJoined);
        players = new List<Player>();

        EventBus.Subscribe<GameStartedEvent>(OnGameStarted);
        EventBus.Subscribe<RoundEndedEvent>(OnRoundEnded);
        EventBus.Subscribe<PlayerDiedEvent>(OnPlayerDied);
    }

    //will be used as soon as a new Player prefab gets instantiated via the join action map/keyboard input
    private void OnPlayerJoined(PlayerInput playerInput)
    {
        if (!UIManager.Instance.letPlayersJoin)
        {
            Destroy(playerInput.gameObject);
            return;
        }

        playerStati[playerInput.playerIndex] = PlayerStatus.isJoining;

        StartCoroutine(MarkPlayerAsIdle(playerInput.playerIndex));

        Color pColor;
        switch (playerInput.playerIndex)
        {
            case 0:
                pColor = Color.red;
                break;
            case 1:
                pColor = Color.blue;
                break;
            case 2:
                pColor = Color.green;
                break;
            case 3:
                pColor = Color.yellow;
                break;
            default:
                pColor = Color.white;
                break;
        }

        Player player = playerInput.gameObject.GetComponent<Player>();
        player.SetMaterials(baseMaterials[playerInput.playerIndex], gridMaterials[playerInput.playerIndex]);
        player.UpdateColor(pColor);

        Transform playerTransform = player.transform;
        playerTransform.rotation = spawnPositions[playerInput.playerIndex].rotation;
        playerTransform.position = spawnPositions[playerInput.playerIndex].position;

        players.Add(player);
    }

    private void OnGameStarted(GameStartedEvent e)
    {
        PlayerInputManager.instance.DisableJoining();
    }

    private void OnRoundEnded(RoundEndedEvent e)
    {
        PlayerInputManager.instance.EnableJoining();
    }

    private IEnumerator MarkPlayerAsIdle(int playerIdx)
    {
        yield return new WaitForSeconds(1.0f);
        playerStati[playerIdx] = PlayerStatus.isIdle;
    }

    //should prevent players from excessive/unwanted joining between rounds and potentially other use cases
    public void RemovePlayer(int playerIndex)
    {
        playerStati[playerIndex] = PlayerStatus.isLeaving;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].index == playerIndex)
            {
                players[i].MakePlayerDisappear();
                players[i].GetCamera().GetComponent<DriftCamera>().enabled = false;
                players[i].GetCamera().transform.parent = null;
                Destroy(players[i].gameObject, 2f);
                players.RemoveAt(i);
                return;
            }
        }
    }

    public void RemoveAllPlayers()
    {
        for (int i = 0; i < playerStati.Length; i++)
        {
            playerStati[i] = PlayerStatus.isIdle;
        }
    }

    private void OnPlayerDied(PlayerDiedEvent e)
    {
        RemovePlayer(e.PlayerIndex);
    }
}
