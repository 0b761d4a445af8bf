/*
 * Drives the game through the GameTest helpers to check what happens to a player from joining
 * through driving. Each test advances time with Run, joins with Join and clicks buttons with
 * Press. It then checks scene objects, singleton state and the logged output. The early Run(3.1f)
 * calls wait out the opening stretch in which the menu refuses joins, which the second test checks
 * directly.
 */
using System.Linq;
using AlmenaraGames;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void JoinedPlayerGetsColourMaterialsSpawnAndLayer()
    {
        Run(3.1f);
        Join();
        Player blue = Join();
        Assert.Equal(Color.blue, blue.playerColor);
        // The second player, blue, gets the materials whose names end in 1 and spawns at
        // MainScene.SpawnPoints[1]. Their index matches the join order.
        Assert.Equal(new[] { "KartBase1", "KartGrid1" }, blue.GetKart().GetComponentInChildren<MeshRenderer>().sharedMaterials.Select(m => m.name));
        Assert.Equal(MainScene.SpawnPoints[1], blue.GetTransform().position);
        Assert.Equal(9, blue.GetTransform().gameObject.layer);
        // The status is read right after Join and checked again one second later, so joining
        // counts as a timed state that settles to idle.
        Assert.Equal(PlayerStatus.isJoining, PlayerManager.Instance.playerStati[1]);
        Run(1f);
        Assert.Equal(PlayerStatus.isIdle, PlayerManager.Instance.playerStati[1]);
    }

    [Fact]
    public void NoJoinWhileTheMenuDoesNotLetPlayersJoin()
    {
        // At 0.1 s the menu still blocks joining, so no player object exists. After a further 3 s,
        // 3.1 s in all, the same call succeeds.
        Join();
        Run(0.1f);
        Assert.Empty(PlayerManager.Instance.players);
        Assert.Null(Find("Player"));
        Run(3f);
        Assert.NotNull(Join());
    }

    [Fact]
    public void PlayWithOnePlayerSoundsTheBuzzerAndShowsTheJoinHint()
    {
        Run(3.1f);
        Join();
        Press("Play");
        Assert.Equal(1, Count("[sound] UIBuzzer"));
        // The localScale.y of the hint is compared to three decimals: fully shown at once, then
        // scaled back to 0 after 2 s. The menu stays open and no round starts.
        Assert.Equal(1f, Find("JoinHint").transform.localScale.y, 3);
        Run(2f);
        Assert.Equal(0f, Find("JoinHint").transform.localScale.y, 3);
        Assert.NotNull(Find("MainMenuPanel"));
        Assert.False(GameManager.Instance.isGameRunning);
    }

    [Fact]
    public void PlayWithThreePlayersSplitsTheScreenAndStartsTheRound()
    {
        Player[] players = StartRound(3);
        Assert.Null(Find("MainMenuPanel"));
        // Viewport rects are normalised (x, y, width, height). With three players in a 2x2 grid,
        // player 3 takes the bottom-left cell and the dummy camera fills the empty bottom-right
        // cell, while the main camera is switched off.
        Assert.Equal(new Rect(0f, 0f, 0.5f, 0.5f), players[2].GetCamera().rect);
        Assert.True(players[2].GetCamera().enabled);
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 0.5f), Find("Dummy Camera").GetComponent<Camera>().rect);
        Assert.True(Find("Dummy Camera").GetComponent<Camera>().enabled);
        Assert.False(Find("Main Camera").GetComponent<Camera>().enabled);
        Assert.True(Vector3.Distance(players[0].GetCamera().transform.position, Find("Main Camera").transform.position) < 0.1f);
        Assert.True(GameManager.Instance.isGameRunning);
        // Once the round runs, joining returns null, and a second submit must not log the start
        // message again.
        Assert.Null(PlayerInputManager.instance.JoinPlayer());
        UnityEngine.EventSystems.EventSystem.current.Submit();
        Assert.Equal(1, Count("GAME STARTED!"));
    }

    [Fact]
    public void KartDrivesSteersAndDriftsWithItsSounds()
    {
        Player red = StartRound(2)[0];
        // With two players the screen splits into left and right halves, and player 2 takes the
        // right.
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), PlayerManager.Instance.players[1].GetCamera().rect);
        PlayerInput input = red.GetComponent<PlayerInput>();
        input.Fire("Accelerate", 1f);
        Run(1f);
        Vector3 moved = red.GetTransform().position - MainScene.SpawnPoints[0];
        Assert.True(moved.x > 3f);
        // Equal x and z displacement means the kart drove along a 45-degree diagonal from its
        // spawn point.
        Assert.Equal(moved.x, moved.z, 3);
        MultiAudioSource[] sounds = red.GetKart().GetComponentsInChildren<MultiAudioSource>();
        Assert.Equal(0.0075f, sounds[0].VolumeOverride, 5);
        Assert.Equal(0.8333f, sounds[0].PitchOverride, 3);
        input.Fire("Steer", 1f);
        input.Fire("Drift", 1f);
        Run(0.5f);
        // Expected yaw is the 45-degree start heading plus 90 * 1.5 * 0.5 = 67.5 degrees of turn
        // during the half second of steering while drifting. That gives 112.5, compared with zero
        // decimals.
        Assert.Equal(45f + 90f * 1.5f * 0.5f, red.GetKart().eulerAngles.y, 0);
        Assert.True(sounds[1].IsPlaying);
        // Field reads the private array by name, so renaming that field breaks this test.
        ParticleSystem[] trails = Field<ParticleSystem[]>(red, "driftParticles");
        Assert.True(trails.All(t => t.isPlaying));
        // Releasing drift must stop both the second audio source and every trail within half a
        // second.
        input.Fire("Drift", 0f);
        Run(0.5f);
        Assert.False(sounds[1].IsPlaying);
        Assert.DoesNotContain(trails, t => t.isPlaying);
    }
}
