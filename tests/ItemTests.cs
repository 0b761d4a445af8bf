/*
 * Plays short rounds and checks each item by its effects: inventory contents, kart and health
 * state, and sound lines in the captured output. Each test starts a round, loads items with Pick,
 * uses them with Fire and advances time with Run before asserting. Several tests also check that a
 * second item of a kind, used while the first is active, waits in the inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class ItemTests : GameTest
{
    private static List<Item> Items(Player player) => Field<List<Item>>(player.GetComponent<Inventory>(), "items");

    [Fact]
    public void KartDrivingThroughACrateGetsAnItemAndTheCrateComesBack()
    {
        Player[] players = StartRound(2);
        LootCrate crate = Find("LootCrate").GetComponent<LootCrate>();
        // Accelerate is pressed and never released, so the kart keeps driving into the crate over
        // the next 3.5 s.
        players[0].GetComponent<PlayerInput>().Fire("Accelerate", 1f);
        Run(3.5f);
        Assert.Equal(1, Count("[sound] BoxBreak"));
        Assert.Single(Items(players[0]));
        Assert.False(crate.GetComponent<Collider>().enabled);
        Run(5f);
        Assert.True(crate.GetComponent<Collider>().enabled);
        Assert.True(crate.box.gameObject.activeSelf);
        // Three points of damage to the second kart, then one frame, are expected to leave the
        // crate's box hidden.
        for (int i = 0; i < 3; i++)
        {
            players[1].GetComponent<Health>().Damage(1);
        }
        EngineLoop.Frame();
        Assert.False(crate.box.gameObject.activeSelf);
    }

    [Fact]
    public void BarrierTakesOneHitAndASecondBarrierWaits()
    {
        Player red = StartRound(2)[0];
        Run(2f);
        Pick(red, "Barrier");
        Fire(red, "UseItem");
        Health health = red.GetComponent<Health>();
        Assert.True(health.hasBarrier);
        Run(0.5f);
        Assert.True(Field<GameObject>(health, "barrier").transform.localScale.x > 4f);
        // A second barrier used while the first is up stays in the inventory.
        Pick(red, "Barrier");
        Fire(red, "UseItem");
        Assert.Single(Items(red));
        // Seeds the engine random with the first seed under 100 whose System.Random gives 0 from
        // Next(0, 2), fixing which of the two items the crate hands out.
        Random.InitState(Enumerable.Range(0, 100).First(seed => new System.Random(seed).Next(0, 2) == 0));
        Assert.IsType<NitroBoost>(Pick(red, "Barrier", "NitroBoost"));
        // The barrier takes this hit: it is removed and Hp stays at 3.
        health.Damage(1);
        Assert.False(health.hasBarrier);
        Assert.False(Field<GameObject>(health, "barrier").activeSelf);
        Assert.Equal(3, Hp(red));
        // One frame after the barrier is spent, the waiting one can be used.
        EngineLoop.Frame();
        Fire(red, "UseItem");
        Assert.True(health.hasBarrier);
    }

    [Fact]
    public void NitroDoublesAccelerationForItsDurationAndASecondWaits()
    {
        Player red = StartRound(2)[0];
        Run(2f);
        KartController kart = red.GetKart().GetComponent<KartController>();
        Pick(red, "NitroBoost");
        Pick(red, "NitroBoost");
        Fire(red, "UseItem");
        // Acceleration goes from 20 to 40 while nitro runs, and back to 20 once it ends, somewhere
        // between 1.5 and 3 s in.
        Assert.Equal(40f, kart.maxAcceleration);
        Assert.True(Field<ParticleSystem[]>(kart, "nitroParticles")[0].isPlaying);
        Fire(red, "UseItem");
        Assert.Single(Items(red));
        Run(1.5f);
        Assert.True(Field<ParticleSystem[]>(kart, "nitroParticles")[0].isPlaying);
        Run(1.5f);
        Assert.Equal(20f, kart.maxAcceleration);
        Assert.False(Field<ParticleSystem[]>(kart, "nitroParticles")[0].isPlaying);
        Fire(red, "UseItem");
        Assert.Empty(Items(red));
    }

    [Fact]
    public void BombGrowsRedExplodesAndHurtsEachKartInReachOnce()
    {
        Player[] players = StartRound(2);
        Run(2f);
        Item bomb = Pick(players[0], "Bomb");
        Fire(players[0], "UseItem");
        Assert.Equal(players[0].GetItemSpawnTrans(ItemTransforms.Rear).position, bomb.transform.position);
        // The second kart is placed 3 units from the bomb, within the reach the test expects.
        players[1].GetTransform().position = bomb.transform.position + new Vector3(-3f, 0f, 0f);
        Run(1f);
        // After 1 s the red channel of the bomb colour is about 0.5, compared to one decimal
        // place.
        Assert.Equal(0.5f, bomb.GetComponent<MeshRenderer>().material.GetColor("_BaseColor").r, 1);
        Assert.True(bomb.transform.localScale.x > 0.9f);
        Run(3f);
        Assert.Equal(1, Count("[sound] BombExplosion"));
        Assert.Equal(new[] { 2, 2 }, players.Select(Hp));
        Assert.True(bomb == null);
    }

    [Fact]
    public void MissileFliesAtTheLockedOnKart()
    {
        Player[] players = StartRound(2);
        // The test relies on this heading for the missile to lock on to the second kart.
        players[0].GetKart().rotation = Quaternion.Euler(0f, 65f, 0f);
        Run(2f);
        Pick(players[0], "Missile");
        Fire(players[0], "UseItem");
        Run(3f);
        Assert.Equal(1, Count("[sound] MissileShoot"));
        Assert.Equal(1, Count("[sound] MissileHit"));
        Assert.Equal(2, Hp(players[1]));
    }

    [Fact]
    public void RoombaHurtsTheFirstKartItMeets()
    {
        Player[] players = StartRound(2);
        Run(2f);
        Item roomba = Pick(players[0], "Roomba");
        Fire(players[0], "UseItem");
        Run(5f);
        Assert.Equal(2, Hp(players[1]));
        Assert.True(roomba == null);
        Assert.Equal(1, Count("[sound] RoombaHit"));
    }

    [Fact]
    public void RoombaIsGoneAfterItsFourthBounce()
    {
        Player red = StartRound(2)[0];
        Run(2f);
        Item roomba = Pick(red, "Roomba");
        // The kart fires from (-40, 0.6, 40) facing -90 degrees, then is moved away to (-40, 0.6,
        // -40).
        red.GetTransform().position = new Vector3(-40f, 0.6f, 40f);
        red.GetKart().rotation = Quaternion.Euler(0f, -90f, 0f);
        EngineLoop.Frame();
        Fire(red, "UseItem");
        red.GetTransform().position = new Vector3(-40f, 0.6f, -40f);
        Run(10f);
        Assert.Equal(2, Count("[sound] RoombaBounce"));
        Run(15f);
        Assert.Equal(3, Count("[sound] RoombaBounce"));
        Assert.True(roomba == null);
    }

    [Fact]
    public void MissileAndRoombaMeetADroppedBomb()
    {
        Player red = StartRound(2)[0];
        Run(2f);
        Pick(red, "Bomb");
        Fire(red, "UseItem");
        red.GetKart().rotation = Quaternion.Euler(0f, 225f, 0f);
        Pick(red, "Missile");
        Fire(red, "UseItem");
        Pick(red, "Roomba");
        Fire(red, "UseItem");
        Run(3f);
        Assert.Equal(1, Count("[sound] MissileHit"));
        // Any exception text in the captured console fails the test.
        Assert.DoesNotContain("Exception", output.ToString());
    }
}
