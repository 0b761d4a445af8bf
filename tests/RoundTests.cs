/*
 * Tests round play with three or fewer karts: lock-on targeting, damage and knockout, win
 * handling, pause, the minimap and scene decoration. Each test starts a round through StartRound,
 * changes health or input directly, and advances time with Run. It then checks scene objects, the
 * logged sound and rumble lines, and GameManager state. Karts start with three hit points, so one
 * Damage(1) leaves 2 and three knock a kart out.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests : GameTest
{
    /// <summary>
    /// Test-only listener that counts each PlayerDiedEvent delivered through EventBus, so a test
    /// can check one knockout raises exactly one event.
    /// </summary>
    private class DeathCounter : MonoBehaviour
    {
        public int deaths;

        public void OnPlayerDied(PlayerDiedEvent e) => deaths++;
    }

    /// <summary>
    /// Three single-point hits empty a full three-point kart. Each call goes through Health.Damage,
    /// so hit sounds and events fire just as in play.
    /// </summary>
    private static void KnockOut(Player player)
    {
        for (int i = 0; i < 3; i++)
        {
            player.GetComponent<Health>().Damage(1);
        }
    }

    [Fact]
    public void LockOnMarksTheOpponentNearestTheMiddleOfTheView()
    {
        Player[] players = StartRound(3);
        Run(2f);
        LockOnSystem lockOn = players[0].GetComponent<LockOnSystem>();
        // With no rotation applied, player 2 is the opponent nearest the middle of player 1's
        // view. The marker stays hidden until the player holds a missile.
        Assert.Same(players[1].GetTransform(), lockOn.target);
        Assert.False(lockOn.marker.gameObject.activeSelf);
        Pick(players[0], "Missile");
        Run(0.1f);
        Assert.True(lockOn.marker.gameObject.activeSelf);
        Assert.Contains("[sound] Target", output.ToString());
        // ANDing a culling mask with a set of layer bits gives 0 only if the camera renders none
        // of them. The layer left out of each set is 15 plus the player's index.
        Assert.Equal(0, players[0].GetCamera().cullingMask & (1 << 16 | 1 << 17 | 1 << 18));
        Assert.Equal(0, players[1].GetCamera().cullingMask & (1 << 15 | 1 << 17 | 1 << 18));
        // Turning the kart to a yaw of 80 degrees brings player 3 closer to the middle of the
        // view, so the target switches.
        players[0].GetKart().rotation = Quaternion.Euler(0f, 80f, 0f);
        Run(0.1f);
        Assert.Same(players[2].GetTransform(), lockOn.target);
    }

    [Fact]
    public void HitsTakePointsAndRumbleAndTheLastPointKnocksTheKartOut()
    {
        // The preference is written before Load so the reloaded game starts with rumble enabled.
        PlayerPrefs.SetInt("DoRumble", 1);
        Load();
        Player[] players = StartRound(3);
        DeathCounter counter = new GameObject("Counter").AddComponent<DeathCounter>();
        EventBus.Subscribe<PlayerDiedEvent>(counter.OnPlayerDied);
        Health green = players[2].GetComponent<Health>();
        green.Damage(1);
        Assert.Equal(2, Hp(players[2]));
        Assert.Equal(1, Count("[sound] Hit"));
        // The third player's hit rumbles Gamepad 3 at 0.50 on both motors, and the rumble drops to
        // 0.00 half a second later.
        Assert.Equal(1, Count("[rumble] Gamepad 3: 0.50 0.50"));
        Run(0.5f);
        Assert.Equal(1, Count("[rumble] Gamepad 3: 0.00 0.00"));
        KnockOut(players[2]);
        Assert.Equal(1, counter.deaths);
        // The knocked-out kart leaves the players list at once. Its object stays until the
        // dissolve finishes and is destroyed about 2.2 s after the hit, and two karts remain, so
        // the round continues.
        Assert.Equal(2, PlayerManager.Instance.players.Count);
        Run(1.2f);
        Assert.Equal(1f, players[2].GetComponent<DissolveController>().dissolveGrid.GetFloat("_Dissolve"));
        Assert.False(Field<Transform>(players[2], "hpAnker").gameObject.activeSelf);
        Run(1f);
        // Unity's overloaded == reports a destroyed object as null, so this checks destruction,
        // not a null reference.
        Assert.True(players[2] == null);
        Assert.True(GameManager.Instance.isGameRunning);
    }

    [Fact]
    public void LastKartLeftWinsAndTheEndScreenLeadsBackToTheMenu()
    {
        Player[] players = StartRound(2);
        KnockOut(players[1]);
        Assert.False(GameManager.Instance.isGameRunning);
        Run(2f);
        Assert.Equal("Player Red is the apex driver", Find("WinnerText").GetComponent<TextMeshProUGUI>().text);
        Camera mainCam = Find("Main Camera").GetComponent<Camera>();
        Assert.True(mainCam.enabled);
        Assert.Equal(new Rect(0f, 0f, 1f, 1f), mainCam.rect);
        // On the end screen the full-screen main camera sits at child 4 of the winner's camera
        // rig.
        Assert.True(Vector3.Distance(players[0].camRig.transform.GetChild(4).position, mainCam.transform.position) < 0.1f);
        Press("Back");
        Run(2f);
        Assert.NotNull(Find("MainMenuPanel"));
        Assert.Empty(PlayerManager.Instance.players);
        Assert.True(players[0] == null);
        // A fresh join after returning to the menu gets a body dissolve reset to 0.
        Assert.Equal(0f, Join().GetComponent<DissolveController>().dissolveBody.GetFloat("_Dissolve"));
    }

    [Fact]
    public void AHitAfterTheRoundIsWonIsIgnored()
    {
        Player[] players = StartRound(2);
        players[0].GetComponent<Health>().Damage(2);
        players[1].GetComponent<Health>().Damage(2);
        // Blue loses its last point here, which ends the round. Red's later hit must leave it at 1
        // point and still the winner.
        players[1].GetComponent<Health>().Damage(1);
        players[0].GetComponent<Health>().Damage(1);
        Run(2f);
        Assert.Equal(1, Hp(players[0]));
        Assert.Equal("Player Red is the apex driver", Find("WinnerText").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void PauseStopsTimeAndMainMenuEndsTheRound()
    {
        Player[] players = StartRound(2);
        Fire(players[1], "Pause");
        Assert.NotNull(Find("PausePanel"));
        // Pausing sets Time.timeScale to 0 and Resume restores it to 1.
        Assert.Equal(0f, Time.timeScale);
        Press("Resume");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        Fire(players[1], "Pause");
        Press("Main Menu");
        Run(3f);
        Assert.NotNull(Find("MainMenuPanel"));
        Assert.True(players[0] == null && players[1] == null);
        Assert.False(GameManager.Instance.isGameRunning);
        Assert.NotNull(Join());
    }

    [Fact]
    public void PauseWithNoGameRunningDoesNothing()
    {
        Run(3.1f);
        Fire(Join(), "Pause");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MinimapShowsKartsAndItemsInTheirColoursAndShrinksAwayOnAWin()
    {
        Player[] players = StartRound(2);
        Run(2f);
        MinimapSymbol[] symbols = Find("Minimap").GetComponentsInChildren<MinimapSymbol>();
        Assert.Equal(new[] { Color.red, Color.blue }, symbols.Select(s => s.GetComponent<Image>().color));
        Vector2 red = symbols[0].GetComponent<RectTransform>().anchoredPosition;
        // Positions are rounded before comparing: red's symbol sits at (60, 60) and is rotated to
        // match the kart's 45-degree heading.
        Assert.Equal((60f, 60f), ((float)System.Math.Round(red.x), (float)System.Math.Round(red.y)));
        Assert.Equal(45f, symbols[0].transform.eulerAngles.z, 1);
        Pick(players[0], "Bomb");
        Fire(players[0], "UseItem");
        // The dropped bomb becomes the third symbol and sits just beside red, between 57 and 59 on
        // x.
        Vector2 bomb = Find("Minimap").GetComponentsInChildren<MinimapSymbol>()[2].GetComponent<RectTransform>().anchoredPosition;
        Assert.InRange(bomb.x, 57f, 59f);
        KnockOut(players[1]);
        Run(2.5f);
        Assert.Null(Find("Minimap"));
    }

    [Fact]
    public void BillboardShowsTheLogoUntilTheGameStartsThenBlendsItsStates()
    {
        MeshRenderer billboard = Find("Billboard").GetComponent<MeshRenderer>();
        Assert.Equal("ApexLogo", billboard.sharedMaterials[1].name);
        // Seeding Unity's random generator before the round makes the billboard's state sequence
        // repeatable.
        Random.InitState(1);
        StartRound(2);
        // The "(Instance)" suffix shows Unity made a runtime copy of the material, so the shared
        // asset is not modified.
        Assert.Equal("BillboardScreens (Instance)", billboard.sharedMaterials[1].name);
        // Samples _transition four times, 4 s apart. At least three distinct values show the state
        // changes, and every x and y blend weight stays within 0 to 1.
        Vector4[] states = Enumerable.Range(0, 4).Select(i =>
        {
            Run(4f);
            return billboard.sharedMaterials[1].GetVector("_transition");
        }).ToArray();
        Assert.True(states.Distinct().Count() >= 3);
        Assert.All(states, s => Assert.True(s.x >= 0f && s.x <= 1f && s.y >= 0f && s.y <= 1f));
    }

    [Fact]
    public void DecorationSpinsAtItsRate()
    {
        Transform trophy = Find("Trophy").transform;
        Run(1f);
        // The range leaves room for frame-step rounding of the spin over one second.
        Assert.InRange(trophy.eulerAngles.y, 45f, 47f);
    }
}
