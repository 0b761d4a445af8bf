/*
 * Gives each test a freshly loaded main scene on an empty settings file, with helpers that play it
 * as a player would. Time moves only through Run and Frame, so helpers such as Press, Fire and
 * StartRound run frames before returning, which lets their effects land. Tests read results in two
 * ways: by counting exact lines in the captured console, and by reading private fields through
 * reflection. Because this state is shared and static, parallel test runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the main scene on a fresh settings file and plays it as the example does.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    /// <summary>
    /// GetTempFileName creates the file; the constructor deletes it so each test starts with no
    /// saved settings.
    /// </summary>
    private readonly string prefs = Path.GetTempFileName();

    protected GameTest()
    {
        File.Delete(prefs);
        PlayerPrefs.FilePath = prefs;
        Console.SetOut(output);
        Load();
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    /// <summary>
    /// Static, so the full list survives Pick narrowing every crate's list; Load refills it from
    /// the first crate found.
    /// </summary>
    private static Transform[] allItems;

    protected static void Load()
    {
        MainScene.Load();
        EngineLoop.Frame();
        allItems = Field<Transform[]>(Find("LootCrate").GetComponent<LootCrate>(), "itemPrefabs");
    }

    protected static void Run(float seconds) => EngineLoop.Run(seconds);

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    protected static void Press(string element)
    {
        EventSystem.current.SetSelectedGameObject(Find(element));
        EventSystem.current.Submit();
        Run(1f);
    }

    /// <summary>
    /// Counts whole output lines equal to the text; trimming the line end also drops a carriage
    /// return.
    /// </summary>
    protected int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    protected static Player Join()
    {
        PlayerInput input = PlayerInputManager.instance.JoinPlayer();
        EngineLoop.Frame();
        return input == null || !input ? null : input.GetComponent<Player>();
    }

    protected static Player[] StartRound(int players)
    {
        Run(3.1f);
        Player[] joined = Enumerable.Range(0, players).Select(i => Join()).ToArray();
        Press("Play");
        Run(1f);
        return joined;
    }

    protected static void Fire(Player player, string action, float value = 1f)
    {
        // Holds the action for one frame, then releases it without running another frame.
        player.GetComponent<PlayerInput>().Fire(action, value);
        EngineLoop.Frame();
        player.GetComponent<PlayerInput>().Fire(action, 0f);
    }

    // Every crate holds only the named items; the kart is put into a crate that is there.
    protected static Item Pick(Player player, params string[] names)
    {
        LootCrate[] crates = Find("Arena").GetComponentsInChildren<LootCrate>();
        foreach (LootCrate crate in crates)
        {
            typeof(LootCrate).GetField("itemPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(crate, allItems.Where(t => names.Contains(t.name)).ToArray());
        }
        Vector3 back = player.GetTransform().position;
        player.GetTransform().position = crates.First(c => c.GetComponent<Collider>().enabled && c.transform.localScale.x > 0f).transform.position;
        EngineLoop.Frame();
        // Both the player transform and the kart go back, so the test resumes from where it was.
        player.GetKart().position = player.GetTransform().position = back;
        return Field<System.Collections.Generic.List<Item>>(player.GetComponent<Inventory>(), "items").Last();
    }

    protected static int Hp(Player player) => player.GetComponentsInChildren<UnityEngine.UI.Image>().Length;
}
