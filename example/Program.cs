// Plays the engine's part for a person: loads the main scene, runs its frames and turns typed
// commands into pads, menu buttons and time. Type "help" for the commands. A number given as the
// argument seeds the random rolls, so that a session can be played again.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AlmenaraGames;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed once at start, for any unknown word (so "help" works by falling into the default
    /// case) and after every failed command; "player N" takes a 1-based player number, an action
    /// and an optional value.
    /// </summary>
    private const string Help = "Commands: wait SECONDS | join | select NAME | submit | cancel | slider NAME VALUE | dropdown NAME INDEX | " +
                                "player N accelerate|steer|drift|useitem|pause VALUE | show | help";

    /// <summary>
    /// Indexed by the 0-based PlayerInput.playerIndex and Player.index; the four names match the
    /// four spawn points and the maxPlayerCount of 4 set in MainScene.
    /// </summary>
    private static readonly string[] ColourNames = { "Red", "Blue", "Green", "Yellow" };

    public static void Main(string[] args)
    {
        bool quit = false;
        // Once the engine raises Application.quitting, the loop stops before reading another line.
        Application.quitting += () => quit = true;
        if (args.Length > 0)
        {
            // A non-numeric argument makes int.Parse throw here, before the scene is loaded.
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        MainScene.Load();
        EngineLoop.Frame();
        Console.WriteLine(Help);
        string line;
        // The loop also ends at the end of input, where ReadLine returns null, so a script piped
        // in plays through and stops.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines, and lines whose first word starts with #, are skipped, so scripts can
            // carry remarks.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            // Any exception, such as a missing word, a bad number or an object not found, is
            // reported and the session goes on; whatever the command already changed stays
            // changed, and no frame is run for it.
            try
            {
                Command(words);
            }
            catch (Exception)
            {
                Console.WriteLine("Can't do that: " + line + " (" + Help + ")");
            }
        }
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" means one half whatever the machine's locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static void Command(string[] words)
    {
        // The words after the command are joined again, so a name with spaces such as "Main Menu"
        // can be selected.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0].ToLowerInvariant())
        {
            case "wait":
                // Returns instead of breaking, so no extra single frame follows the given time.
                EngineLoop.Run(Number(words[1]));
                return;
            case "join":
                PlayerInput joined = PlayerInputManager.instance.JoinPlayer();
                // Counts as joined only when PlayerManager has listed the new Player.
                Console.WriteLine(joined != null && PlayerManager.Instance.players.Contains(joined.GetComponent<Player>()) ? "Player " + ColourNames[joined.playerIndex] + " joined." : "No player joined.");
                break;
            case "select":
                // For a name that no active object has, the throw sends the command to the error
                // message instead of clearing the selection.
                EventSystem.current.SetSelectedGameObject(GameObject.Find(rest) ?? throw new ArgumentException());
                break;
            case "submit":
                EventSystem.current.Submit();
                break;
            case "cancel":
                Input.PressButton("CancelUI");
                break;
            case "slider":
                // Every word between the command and the last one forms the object name, and the
                // last word is the value: "slider Master 0.5" sets Master to 0.5.
                GameObject.Find(string.Join(" ", words.Skip(1).SkipLast(1))).GetComponent<Slider>().value = Number(words.Last());
                break;
            case "dropdown":
                // The cast truncates, so "dropdown Resolution 2.7" picks option 2.
                GameObject.Find(string.Join(" ", words.Skip(1).SkipLast(1))).GetComponent<Dropdown>().value = (int)Number(words.Last());
                break;
            case "player":
                // Turns the action word into the action names the player prefab listens on:
                // "useitem" becomes UseItem and "STEER" becomes Steer.
                string action = words[2].ToLowerInvariant() == "useitem" ? "UseItem" : char.ToUpper(words[2][0]) + words[2].Substring(1).ToLowerInvariant();
                // Player numbers are 1-based here and Player.index is 0-based, so "player 1" finds
                // index 0; First throws when no such player has joined, and without a value the
                // action fires with 1.
                PlayerManager.Instance.players.First(p => p.index == (int)Number(words[1]) - 1).GetComponent<PlayerInput>().Fire(action, words.Length > 3 ? Number(words[3]) : 1f);
                break;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine(Help);
                return;
        }
        // Commands that act on the scene end with one frame, so their effects are processed before
        // the next line; wait, show and help return before this.
        EngineLoop.Frame();
    }

    private static void Show()
    {
        Console.WriteLine("Screen: " + (Screen.fullScreen ? "fullscreen " : "windowed ") + Screen.width + "x" + Screen.height + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s, time scale " + Time.timeScale);
        Transform canvas = GameObject.Find("Canvas").transform;
        // The active direct children of the canvas are the panels and the minimap now shown.
        Console.WriteLine("Panels: " + string.Join(", ", canvas.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        Console.WriteLine("Selected: " + (selected == null ? "nothing" : selected.name + ", slid to x " + selected.transform.localPosition.x.ToString("F1", CultureInfo.InvariantCulture) +
            string.Concat(selected.GetComponents<Image>().Select(i => ", colour " + i.color))));
        // Hidden menu elements and labels are scaled to 0 on y instead of being deactivated, so
        // only texts with a positive y scale are listed.
        foreach (Text text in canvas.GetComponentsInChildren<Text>().Where(t => t.transform.localScale.y > 0f))
        {
            Console.WriteLine("Text: " + text.text);
        }
        // The winner text is a TextMeshProUGUI that stays empty until it is set, so empty ones are
        // left out.
        foreach (TextMeshProUGUI text in canvas.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.text != ""))
        {
            Console.WriteLine("Text: " + text.text);
        }
        foreach (Slider slider in canvas.GetComponentsInChildren<Slider>())
        {
            Console.WriteLine("Slider " + slider.name + ": " + slider.value.ToString("F2", CultureInfo.InvariantCulture));
        }
        foreach (Dropdown dropdown in canvas.GetComponentsInChildren<Dropdown>())
        {
            Console.WriteLine("Dropdown " + dropdown.name + ": " + string.Join(", ", dropdown.options.Select((o, i) => i + " " + o + (i == dropdown.value ? " (chosen)" : ""))));
        }
        foreach (Toggle toggle in canvas.GetComponentsInChildren<Toggle>())
        {
            Console.WriteLine("Toggle " + toggle.name + ": " + (toggle.isOn ? "on" : "off"));
        }
        foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
        {
            // A camera inside a player's hierarchy is labelled with that player's colour.
            Console.WriteLine("Camera " + (camera.GetComponentInParent<Player>() is Player owner ? ColourNames[owner.index] + " " : "") + camera.name + ": " + camera.rect);
        }
        foreach (Player p in UnityEngine.Object.FindObjectsOfType<Player>().OrderBy(p => p.index))
        {
            ParticleSystem[] particles = p.GetKart().GetComponentsInChildren<ParticleSystem>();
            // Sounds are read by position: MainScene creates MotorSound before DriftSound under
            // the kart, so sounds[0] is the motor and sounds[1] the drift sound.
            MultiAudioSource[] sounds = p.GetKart().GetComponentsInChildren<MultiAudioSource>();
            // Reads the Inventory's private items list through reflection; the first item listed
            // is the one used next.
            IList items = (IList)typeof(Inventory).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p.GetComponent<Inventory>());
            Transform target = p.GetComponent<LockOnSystem>().target;
            Gamepad pad = p.GetComponent<PlayerInput>().GetDevice<Gamepad>();
            // hp is the count of active Image components under the player, which come from the HUD
            // point images: Health deactivates one per lost point and GetComponentsInChildren
            // skips inactive objects, so 3 drops to 2 after one hit.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "Player {0}: hp {1}, barrier {2}, items [{3}], at {4}, heading {5:F0}, lock-on {6}, motor volume {7:F4} pitch {8:F2}, drift sound {9}, rumble {10:F2}, dissolve {11:F2}, drift trails {12}, nitro flames {13}",
                ColourNames[p.index], p.GetComponentsInChildren<Image>().Length, p.GetComponent<Health>().hasBarrier ? "on" : "off",
                string.Join(", ", items.Cast<Item>().Select(i => i.GetType().Name)), p.GetTransform().position, p.GetKart().eulerAngles.y,
                target == null ? "none" : ColourNames[target.GetComponentInParent<Player>().index], sounds[0].VolumeOverride, sounds[0].PitchOverride,
                sounds[1].IsPlaying ? "on" : "off", pad.lowFrequency, p.GetComponent<DissolveController>().dissolveBody.GetFloat("_Dissolve"),
                particles.Any(s => s.name.StartsWith("Drift") && s.isPlaying) ? "on" : "off", particles.Any(s => s.name.StartsWith("Nitro") && s.isPlaying) ? "on" : "off"));
        }
        foreach (LootCrate crate in GameObject.Find("Arena").GetComponentsInChildren<LootCrate>())
        {
            // A crate counts as gone when its x scale is 0 or its box is inactive.
            Console.WriteLine("Crate at " + crate.transform.position + ": " + (crate.transform.localScale.x > 0f && crate.box.gameObject.activeSelf ? "there" : "gone"));
        }
        GameObject minimap = GameObject.FindWithTag("Minimap");
        Console.WriteLine("Minimap: " + (minimap == null ? "hidden" : "shown, scale " + minimap.transform.localScale));
        // FindWithTag finds only an active object, so while the minimap is hidden no symbols are
        // listed.
        foreach (MinimapSymbol symbol in minimap == null ? new MinimapSymbol[0] : minimap.GetComponentsInChildren<MinimapSymbol>())
        {
            Console.WriteLine("  Symbol " + symbol.GetComponent<Image>().color + " at " + symbol.GetComponent<RectTransform>().anchoredPosition + ", turned " + symbol.transform.eulerAngles.z.ToString("F0", CultureInfo.InvariantCulture));
        }
        foreach (RotateObject decoration in UnityEngine.Object.FindObjectsOfType<RotateObject>())
        {
            Console.WriteLine("Decoration " + decoration.name + ": rotation " + decoration.transform.eulerAngles);
        }
        BillboardTextureSwapper billboard = GameObject.Find("Billboard").GetComponent<BillboardTextureSwapper>();
        // matIdx picks which of the billboard's shared materials is the screen.
        Material screen = billboard.GetComponent<MeshRenderer>().sharedMaterials[billboard.matIdx];
        Console.WriteLine("Billboard: " + screen.name + ", blend " + screen.GetVector("_transition").x.ToString("F2", CultureInfo.InvariantCulture) + " " + screen.GetVector("_transition").y.ToString("F2", CultureInfo.InvariantCulture));
        AudioMixer mixer = UIManager.Instance.mixer;
        // GetFloat returns false for a mixer value that is not set, and that value is printed as
        // unset.
        Console.WriteLine("Mixer: " + string.Join(", ", new[] { "VolumeMaster", "VolumeBGM", "VolumeSE" }.Select(v => v + " " + (mixer.GetFloat(v, out float db) ? db.ToString("F1", CultureInfo.InvariantCulture) + " dB" : "unset"))) + "; rumble " + (RumbleManager.doRumble ? "on" : "off"));
    }
}
