/*
 * Holds the flag that lets karts move and players take damage, and runs the round through
 * EventBus: a game start leads, after a delay, to a round start, and a death can end the game with
 * a winner. The first instance becomes Instance, and later ones destroy their object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public bool isGameRunning;

    private static GameManager instance;

    public static GameManager Instance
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
        EventBus.Subscribe<PlayerDiedEvent>(OnPlayerDied);
    }

    private void OnGameStarted(GameStartedEvent e)
    {
        StartCoroutine(StartRound());
    }

    // The round starts when ScreenManager.SetStartCam has flown the camera to player 1.
    private IEnumerator StartRound()
    {
        // WaitForSeconds counts scaled time, so a time scale of 0 holds the round back.
        yield return new WaitForSeconds(1.75f);
        isGameRunning = true;
        EventBus.BroadcastEvent(new RoundStartedEvent());
    }

    private void OnPlayerDied(PlayerDiedEvent e)
    {
        // Collects the players other than the one that died; in a two-player game this leaves one,
        // who is broadcast as the winner.
        List<Player> playersLeft = PlayerManager.Instance.players.FindAll(player => player.index != e.PlayerIndex);
        if (playersLeft.Count == 1)
        {
            isGameRunning = false;
            EventBus.BroadcastEvent(new PlayerWonEvent(playersLeft[0].index));
        }
    }
}
