/*
 * Builds in code the whole object tree of the main scene: sounds, an inactive Prefabs root holding
 * the item and player templates, the arena with its ground, walls, spawns, decorations and loot
 * crates, the managers, the cameras and the UI canvas. Load hands Build to EngineLoop. Build calls
 * small factories that all create objects through Node and fill private serialized fields by name
 * through Set. Order matters in Build: the item prefabs exist before the crates that hold them,
 * the player prefab before PlayerInputManager gets it, and Canvas runs last because it needs the
 * arena.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlmenaraGames;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.VFX;

/// <summary>
/// The main scene and its prefabs, built as the engine would load them from its files. Art and
/// sound are blank placeholders.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Four corners, 20 units from the centre on each axis and 0.6 up; each spawn transform built
    /// from them is turned to face the centre.
    /// </summary>
    public static readonly Vector3[] SpawnPoints =
    {
        new Vector3(-20f, 0.6f, -20f), new Vector3(20f, 0.6f, 20f), new Vector3(20f, 0.6f, -20f), new Vector3(-20f, 0.6f, 20f)
    };

    /// <summary>
    /// One crate at the centre and one 20 units out along each axis, 1.2 up.
    /// </summary>
    public static readonly Vector3[] CratePoints =
    {
        new Vector3(0f, 1.2f, 0f), new Vector3(-20f, 1.2f, 0f), new Vector3(20f, 1.2f, 0f), new Vector3(0f, 1.2f, -20f), new Vector3(0f, 1.2f, 20f)
    };

    public static void Load()
    {
        EngineLoop.Reset();
        EngineLoop.Load(Build);
    }

    private static void Build()
    {
        // These AudioObjects are made but not stored; only the hit sound below is kept, in
        // soundClips, for the player prefab's PlayerSoundManager.
        foreach (string id in new[] { "UIButton", "UIConfirm", "UIBack", "UIBuzzer", "BoxBreak", "BombExplosion", "MissileShoot", "MissileHit", "RoombaShoot", "RoombaBounce", "RoombaHit", "Target" })
        {
            new AudioObject(id, 1f);
        }
        new AudioObject("GameMusic1", 120f);
        new AudioObject("GameMusic2", 150f);
        AudioObject[] soundClips = { new AudioObject(Sounds.Hit.ToString(), 0.5f) };

        // Templates hang under this root, which is deactivated at once so they stay dormant;
        // copies made from them keep their own active flag and, with no inactive parent, run.
        Transform prefabs = Node("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);
        // One symbol template, handed to the SpawnMinimapSymbol of every item and of the player.
        GameObject symbol = Node("MinimapSymbol", prefabs, typeof(RectTransform), typeof(Image), typeof(MinimapSymbol));

        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("GameManager", typeof(GameManager));

        Transform arena = Node("Arena", null).transform;
        // A 100 by 1 by 100 box centred 0.5 below the origin, so its top face is at y 0 and spans
        // -50 to 50 on x and z; crates are given the same layer.
        GameObject ground = Node("Ground", arena, new Vector3(0f, -0.5f, 0f), typeof(BoxCollider));
        ground.layer = 14;
        ground.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        for (int i = 0; i < 4; i++)
        {
            // Side i is forward turned by 90° times i: i 0 gives (0, 0, 1), a wall at z 50.5 sized
            // 102 by 3 by 1, and i 1 gives (1, 0, 0), a wall at x 50.5 sized 1 by 3 by 102; each
            // sits just outside the ground's edge and is long enough to close the corners.
            Vector3 side = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward;
            Node("Wall", arena, side * 50.5f + Vector3.up, typeof(BoxCollider)).GetComponent<BoxCollider>().size =
                i % 2 == 0 ? new Vector3(102f, 3f, 1f) : new Vector3(1f, 3f, 102f);
        }
        Transform[] spawns = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            spawns[i] = Node("SpawnPoint" + (i + 1), arena, SpawnPoints[i]).transform;
            // Faces the centre: the spawn at (-20, 0.6, -20) looks along (20, 0, 20).
            spawns[i].rotation = Quaternion.LookRotation(new Vector3(-SpawnPoints[i].x, 0f, -SpawnPoints[i].z));
        }
        // Sets the rotate_on_y field of RotateObject to 45.
        Set(Node("Trophy", arena, new Vector3(0f, 6f, 0f), typeof(RotateObject), typeof(MeshRenderer)).GetComponent<RotateObject>(), "rotate_on_y", 45f);
        GameObject billboard = Node("Billboard", arena, new Vector3(0f, 8f, 49f), typeof(MeshRenderer), typeof(BillboardTextureSwapper));
        // Two material slots; BillboardTextureSwapper.matIdx picks the one Show reads as the
        // screen.
        billboard.GetComponent<MeshRenderer>().materials = new[] { new Material("BillboardFrame"), new Material("BillboardScreens") };
        billboard.GetComponent<BillboardTextureSwapper>().apexLogo = new Material("ApexLogo");

        // The item prefabs are built before the crates, and every crate shares this one array, in
        // this order, as its itemPrefabs.
        Transform[] items = { Barrier(prefabs, symbol), Nitro(prefabs, symbol), Bomb(prefabs, symbol), Missile(prefabs, symbol), Roomba(prefabs, symbol) };
        foreach (Vector3 point in CratePoints)
        {
            Crate(arena, point, items);
        }

        PlayerManager playerManager = new GameObject("PlayerManager", typeof(PlayerManager)).GetComponent<PlayerManager>();
        Material[] baseMaterials = new Material[4];
        Material[] gridMaterials = new Material[4];
        for (int i = 0; i < 4; i++)
        {
            baseMaterials[i] = new Material("KartBase" + i);
            gridMaterials[i] = new Material("KartGrid" + i);
        }
        // Four base materials, four grid materials and the four spawn transforms, set on
        // PlayerManager by field name.
        Set(playerManager, "baseMaterials", baseMaterials, "gridMaterials", gridMaterials, "spawnPositions", spawns);

        PlayerInputManager inputManager = new GameObject("PlayerInputManager", typeof(PlayerInputManager)).GetComponent<PlayerInputManager>();
        // Joining a player instantiates this prefab; the cap of four matches the four spawns and
        // the four colour names.
        inputManager.playerPrefab = Player(prefabs, symbol, soundClips);
        inputManager.maxPlayerCount = 4;

        Transform pivot = Node("MainMenuCameraPivot", null, typeof(MainMenuCamera)).transform;
        // The main camera hangs under the rotating pivot, 25 up and 45 back, aimed at the centre.
        Camera mainCam = Node("Main Camera", pivot, new Vector3(0f, 25f, -45f), typeof(Camera)).GetComponent<Camera>();
        mainCam.transform.LookAt(Vector3.zero);
        // A marker under the same pivot with the camera's starting local position and rotation, so
        // it turns with the pivot; ScreenManager receives it as mainCamStartPos.
        Transform startPos = Node("MainCameraStart", pivot, mainCam.transform.localPosition).transform;
        startPos.rotation = mainCam.transform.rotation;
        // A disabled camera 60 above the centre, looking straight down, given to ScreenManager as
        // dummyCam.
        Camera dummyCam = Node("Dummy Camera", null, new Vector3(0f, 60f, 0f), typeof(Camera)).GetComponent<Camera>();
        dummyCam.transform.LookAt(Vector3.zero);
        dummyCam.enabled = false;
        Set(new GameObject("ScreenManager", typeof(ScreenManager)).GetComponent<ScreenManager>(), "mainCam", mainCam, "dummyCam", dummyCam, "mainCamStartPos", startPos);

        // The canvas comes last because it needs the arena to place the minimap corners.
        Canvas(arena);
    }

    private static void Canvas(Transform arena)
    {
        // One mixer, shared by UIManager and SetVolume; Show reads its volume parameters.
        AudioMixer mixer = new AudioMixer { name = "Mixer" };
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(UIManager));
        UIManager ui = canvas.GetComponent<UIManager>();
        ui.mixer = mixer;

        // The start panel is the only panel active at load; every other panel is built inactive.
        GameObject start = Panel(canvas, "StartPanel", true);
        Node("Loading", start.transform, typeof(RectTransform), typeof(Text), typeof(LoadingScript));
        // LoadingScript gets the Text of the Loading child through its text field.
        Set(start.GetComponentInChildren<LoadingScript>(), "text", start.GetComponentInChildren<Text>());

        GameObject menu = Panel(canvas, "MainMenuPanel", false);
        Button(menu, "Play", ui.OnClickPlay);
        Button(menu, "Options", ui.OnClickOptions);
        Button(menu, "Controls", ui.OnClickControls);
        Button(menu, "Credits", ui.OnClickCredits);
        Button(menu, "Exit", ui.OnClickExit);
        // Scaled to 0 on y, so Show leaves it out until something scales it up.
        Label(menu.transform, "JoinHint", "Two to four players: press a button on your pad to join").transform.localScale = new Vector3(1f, 0f, 1f);
        // mainMenuPanel is public; the other panels are set through private fields further down.
        ui.mainMenuPanel = menu;

        // SetVolume sits on the options panel itself, not on an element.
        GameObject options = Panel(canvas, "OptionsPanel", false, typeof(SetVolume));
        Toggle fullscreen = Element(options, "Fullscreen", typeof(Toggle), typeof(FullscreenManager), typeof(OnSelectSlider)).GetComponent<Toggle>();
        // Each toggle's manager is given the toggle it sits on, and the toggle's changes are sent
        // to it.
        Set(fullscreen.GetComponent<FullscreenManager>(), "toggle", fullscreen);
        fullscreen.onValueChanged.AddListener(fullscreen.GetComponent<FullscreenManager>().ChangeFullscreenMode);
        GameObject resolution = Element(options, "Resolution", typeof(Dropdown), typeof(ScreenResolutionDropdown), typeof(OnSelectSlider));
        // Four sizes handed to ScreenResolutionDropdown; the Dropdown's own options list is not
        // filled here.
        Set(resolution.GetComponent<ScreenResolutionDropdown>(), "optionsSizes", new List<Vector2> { new Vector2(1920f, 1080f), new Vector2(1600f, 900f), new Vector2(1280f, 720f), new Vector2(2560f, 1440f) });
        resolution.GetComponent<Dropdown>().onValueChanged.AddListener(resolution.GetComponent<ScreenResolutionDropdown>().OnScreenResChange);
        SetVolume volume = options.GetComponent<SetVolume>();
        volume.mixer = mixer;
        // The Master, Music and Effects sliders each send their value to their own SetVolume
        // method and are stored under SetVolume's slider fields.
        Set(volume, "MasterSlider", Slider(options, "Master", volume.SetMasterVolume), "BGMSlider", Slider(options, "Music", volume.SetBGMLevel), "SESlider", Slider(options, "Effects", volume.SetSELevel));
        Toggle rumble = Element(options, "Rumble", typeof(Toggle), typeof(RumbleManager), typeof(OnSelectSlider)).GetComponent<Toggle>();
        Set(rumble.GetComponent<RumbleManager>(), "toggle", rumble);
        // RumbleManager.doRumble is the static flag that Health checks before it rumbles a pad.
        rumble.onValueChanged.AddListener(rumble.GetComponent<RumbleManager>().DoRumble);
        BackButton(options, ui.OnClickBackOptions);

        GameObject controls = Panel(canvas, "ControlsPanel", false);
        BackButton(controls, ui.OnClickBackControls);
        Label(controls.transform, "ControlsText", "Accelerate: right trigger, Steer: left stick, Drift: shoulder, Use item: A, Pause: Start");
        GameObject credits = Panel(canvas, "CreditsPanel", false);
        BackButton(credits, ui.OnClickBackCredits);
        Label(credits.transform, "CreditsText", "A split-screen kart battle");

        GameObject end = Panel(canvas, "EndScreenPanel", false);
        BackButton(end, ui.OnClickBackEndScreen);
        Element(end, "Title", typeof(Text)).GetComponent<Text>().text = "Round over";
        // WinnerText sits one level under the Winner element and starts as an empty
        // TextMeshProUGUI.
        Node("WinnerText", Element(end, "Winner").transform, typeof(RectTransform), typeof(TextMeshProUGUI));

        GameObject pause = Panel(canvas, "PausePanel", false);
        Button(pause, "Resume", ui.OnClickResume);
        Button(pause, "Main Menu", ui.OnClickMainMenu);
        // Private panel fields of UIManager, set by name.
        Set(ui, "startPanel", start, "optionsPanel", options, "controlsPanel", controls, "creditsPanel", credits, "endScreenPanel", end, "pausePanel", pause);

        GameObject minimap = Node("Minimap", canvas.transform, typeof(RectTransform), typeof(Image), typeof(Minimap), typeof(ScaleOnEnableAndDisable));
        // The tag is how Show finds the minimap, and FindWithTag finds it only while it is active.
        minimap.tag = "Minimap";
        minimap.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
        minimap.GetComponent<ScaleOnEnableAndDisable>().scaleXToo = true;
        Minimap map = minimap.GetComponent<Minimap>();
        // Map corners at (-50, 50) and (50, -50) on x and z, the ground's edges; they are placed
        // in the arena, not on the canvas.
        map.markerTopLeft = Node("MinimapTopLeft", arena, new Vector3(-50f, 0f, 50f)).transform;
        map.markerBottomRight = Node("MinimapBottomRight", arena, new Vector3(50f, 0f, -50f)).transform;
        map.minimapRect = minimap.GetComponent<RectTransform>();
    }

    private static GameObject Panel(GameObject canvas, string name, bool active, params Type[] types)
    {
        // The RectTransform goes first, before any extra component types.
        GameObject panel = Node(name, canvas.transform, types.Prepend(typeof(RectTransform)).ToArray());
        // Elements must be the panel's first child, because Element adds to GetChild(0).
        Node("Elements", panel.transform, typeof(RectTransform));
        // Deactivated only after the Elements child exists.
        panel.SetActive(active);
        return panel;
    }

    private static GameObject Element(GameObject panel, string name, params Type[] types)
    {
        GameObject element = Node(name, panel.transform.GetChild(0), types.Prepend(typeof(RectTransform)).ToArray());
        // Every element starts flat, scaled to 0 on y, which is why Show lists only texts with a
        // positive y scale; its ButtonToggle receives a scaleY of 1.
        element.transform.localScale = new Vector3(1f, 0f, 1f);
        Set(element.AddComponent<ButtonToggle>(), "scaleY", 1f);
        // An element made with an OnSelectSlider also gets an added Image as its images, with
        // white and yellow as baseColor and selectedColor; Show prints the colours of the selected
        // object's Images.
        OnSelectSlider slider = element.GetComponent<OnSelectSlider>();
        if (slider != null)
        {
            slider.tweenLocally = true;
            Set(slider, "baseColor", Color.white, "selectedColor", Color.yellow, "images", new[] { element.AddComponent<Image>() });
        }
        return element;
    }

    private static void Button(GameObject panel, string name, UnityEngine.Events.UnityAction onClick)
    {
        Element(panel, name, typeof(Button), typeof(ButtonAnim)).GetComponent<Button>().onClick.AddListener(onClick);
    }

    private static void BackButton(GameObject panel, UnityEngine.Events.UnityAction onClick)
    {
        // Every back button is named Back, and GameObject.Find sees only active objects, so with a
        // single panel shown, "select Back" reaches that panel's button.
        Element(panel, "Back", typeof(Button), typeof(ButtonRumble), typeof(BackButtonController)).GetComponent<Button>().onClick.AddListener(onClick);
    }

    private static Slider Slider(GameObject panel, string name, UnityEngine.Events.UnityAction<float> onValueChanged)
    {
        Slider slider = Element(panel, name, typeof(Slider), typeof(OnSelectSlider)).GetComponent<Slider>();
        slider.onValueChanged.AddListener(onValueChanged);
        return slider;
    }

    private static GameObject Label(Transform parent, string name, string text)
    {
        // Labels go straight under the given parent, beside the Elements child rather than in it,
        // and are not flattened like elements.
        GameObject label = Node(name, parent, typeof(RectTransform), typeof(Text));
        label.GetComponent<Text>().text = text;
        return label;
    }

    private static void Crate(Transform arena, Vector3 position, Transform[] items)
    {
        // A trigger box on the ground's layer, with Box and QuestionMark children as its visible
        // parts.
        GameObject crate = Node("LootCrate", arena, position, typeof(BoxCollider), typeof(LootCrate));
        crate.layer = 14;
        crate.GetComponent<BoxCollider>().isTrigger = true;
        LootCrate lootCrate = crate.GetComponent<LootCrate>();
        lootCrate.box = Node("Box", crate.transform, typeof(MeshRenderer)).transform;
        lootCrate.questionMark = Node("QuestionMark", crate.transform, typeof(MeshRenderer)).transform;
        // Its two particle systems are made without looping.
        Set(lootCrate, "itemPrefabs", items, "popParticles", Particles(crate.transform, "PopParticles"), "appearParticles", Particles(crate.transform, "AppearParticles"));
    }

    private static Transform Barrier(Transform prefabs, GameObject symbol)
    {
        return Item(prefabs, symbol, "Barrier", typeof(Barrier)).transform;
    }

    private static Transform Nitro(Transform prefabs, GameObject symbol)
    {
        GameObject nitro = Item(prefabs, symbol, "NitroBoost", typeof(NitroBoost));
        // The nitro item gets a duration of 3.
        Set(nitro.GetComponent<NitroBoost>(), "duration", 3f);
        return nitro.transform;
    }

    private static Transform Bomb(Transform prefabs, GameObject symbol)
    {
        GameObject bomb = Item(prefabs, symbol, "Bomb", typeof(Bomb), typeof(SphereCollider), typeof(Rigidbody));
        // Half size at rest; the explosion child is an orange trigger sphere, inactive until used.
        bomb.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        GameObject explosion = Node("Explosion", bomb.transform, typeof(SphereCollider), typeof(BombExplosionHit), typeof(MeshRenderer));
        explosion.GetComponent<SphereCollider>().isTrigger = true;
        Material explosionMaterial = new Material("Explosion");
        explosionMaterial.SetColor("_UnlitColor", new Color(1f, 0.5f, 0f, 1f));
        explosion.GetComponent<MeshRenderer>().material = explosionMaterial;
        explosion.SetActive(false);
        // Scales, fuse time and explosion length go to Bomb by field name; only the burning
        // particles loop.
        Set(bomb.GetComponent<Bomb>(), "maxScale", 1.5f, "durationUntilExplosion", 2f, "explosion", explosion, "explosionDuration", 1f, "explosionMaxScale", 8f,
            "particles", Particles(bomb.transform, "Particles"), "burningParticles", Particles(bomb.transform, "BurningParticles", true));
        return bomb.transform;
    }

    private static Transform Missile(Transform prefabs, GameObject symbol)
    {
        GameObject missile = Item(prefabs, symbol, "Missile", typeof(Missile));
        GameObject mesh = Node("Mesh", missile.transform, typeof(MeshFilter), typeof(MeshRenderer));
        // The minimap symbol follows the Mesh child instead of the item root.
        missile.GetComponent<SpawnMinimapSymbol>().gameObjectToLink = mesh.transform;
        // The Collider child carries the physics: a trigger sphere, a Rigidbody of mass 5, the
        // MissileHit, and the trail and explosion effects under it.
        GameObject collider = Node("Collider", missile.transform, typeof(SphereCollider), typeof(Rigidbody), typeof(MissileHit));
        collider.GetComponent<SphereCollider>().isTrigger = true;
        collider.GetComponent<Rigidbody>().mass = 5f;
        // The trail's spawn rate is set to 30.
        VisualEffect trail = Node("Trail", collider.transform, typeof(VisualEffect)).GetComponent<VisualEffect>();
        trail.SetFloat("SpawnRate", 30f);
        Set(collider.GetComponent<MissileHit>(), "explosion", Node("Explosion", collider.transform, typeof(VisualEffect)).GetComponent<VisualEffect>(), "trail", trail,
            "rb", collider.GetComponent<Rigidbody>(), "trigger", collider.GetComponent<SphereCollider>(), "mesh", mesh.GetComponent<MeshRenderer>());
        Missile item = missile.GetComponent<Missile>();
        // impulseMultiplier is set by name; collider and mesh are public and set directly.
        Set(item, "impulseMultiplier", 100f);
        item.collider = collider.transform;
        item.mesh = mesh.transform;
        return missile.transform;
    }

    private static Transform Roomba(Transform prefabs, GameObject symbol)
    {
        GameObject roomba = Item(prefabs, symbol, "Roomba", typeof(Roomba));
        GameObject mesh = Node("Mesh", roomba.transform, typeof(MeshFilter), typeof(MeshRenderer));
        roomba.GetComponent<SpawnMinimapSymbol>().gameObjectToLink = mesh.transform;
        // RbCarrier is a solid sphere of radius 0.4; the HitBox trigger at the same centre has
        // radius 0.45, so it reaches 0.05 further.
        GameObject carrier = Node("RbCarrier", roomba.transform, typeof(SphereCollider), typeof(Rigidbody));
        carrier.GetComponent<SphereCollider>().radius = 0.4f;
        GameObject hitBox = Node("HitBox", roomba.transform, typeof(SphereCollider), typeof(RoombaHit));
        hitBox.GetComponent<SphereCollider>().isTrigger = true;
        hitBox.GetComponent<SphereCollider>().radius = 0.45f;
        // Its disappear particles are made under the inactive Prefabs root, not under the roomba.
        Set(hitBox.GetComponent<RoombaHit>(), "mesh", mesh.transform, "rbCarrier", carrier.transform, "disappearParticleEffect", Particles(prefabs, "RoombaDisappear").transform);
        GameObject icon = Node("Icon", roomba.transform, typeof(MeshFilter), typeof(MeshRenderer));
        icon.GetComponent<MeshRenderer>().material = new Material("RoombaIcon");
        // Roomba gets its parts and a forceMultiplier of 15.
        Set(roomba.GetComponent<Roomba>(), "rbCarrier", carrier.transform, "hitBox", hitBox.transform, "mesh", mesh.transform,
            "iconMeshRenderer", icon.GetComponent<MeshRenderer>(), "iconMeshFilter", icon.GetComponent<MeshFilter>(), "forceMultiplier", 15f);
        return roomba.transform;
    }

    private static GameObject Item(Transform prefabs, GameObject symbol, string name, params Type[] types)
    {
        // Every item gets MeshFilter, MeshRenderer and SpawnMinimapSymbol ahead of its own types.
        GameObject item = Node(name, prefabs, new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(SpawnMinimapSymbol) }.Concat(types).ToArray());
        // Mesh and material are blank and named after the item.
        item.GetComponent<MeshFilter>().mesh = new Mesh { name = name };
        item.GetComponent<MeshRenderer>().material = new Material(name);
        SpawnMinimapSymbol spawner = item.GetComponent<SpawnMinimapSymbol>();
        spawner.symbolObject = symbol;
        // The symbol follows the item root unless Missile or Roomba links it to their Mesh child.
        spawner.gameObjectToLink = item.transform;
        Set(spawner, "isItem", true);
        return item;
    }

    private static GameObject Player(Transform prefabs, GameObject symbol, AudioObject[] soundClips)
    {
        GameObject root = Node("Player", prefabs, typeof(PlayerInput), typeof(Player), typeof(Health), typeof(Inventory), typeof(LockOnSystem), typeof(DissolveController), typeof(SpawnMinimapSymbol), typeof(PlayerSoundManager));
        // The Sphere is the physics body, tagged Player and with a drag of 2; the Kart is a
        // sibling that KartController moves onto the sphere each frame.
        GameObject sphere = Node("Sphere", root.transform, typeof(SphereCollider), typeof(Rigidbody));
        sphere.tag = "Player";
        sphere.GetComponent<Rigidbody>().drag = 2f;
        GameObject kart = Node("Kart", root.transform, typeof(KartController));
        MeshRenderer body = Node("Body", kart.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        // Both drift particle systems loop, and both KartController and Player are given them.
        ParticleSystem[] drift = { Particles(kart.transform, "DriftParticlesLeft", true), Particles(kart.transform, "DriftParticlesRight", true) };
        Set(kart.GetComponent<KartController>(), "sphere", sphere.GetComponent<Rigidbody>(), "nitroParticles", new[] { Particles(kart.transform, "NitroParticles", true) }, "driftParticles", drift);
        // Item anchors 1.5 in front of and behind the kart.
        Transform front = Node("ItemFront", kart.transform, new Vector3(0f, 0f, 1.5f)).transform;
        Transform rear = Node("ItemRear", kart.transform, new Vector3(0f, 0f, -1.5f)).transform;
        GameObject barrier = Node("Barrier", kart.transform, typeof(BarrierAnimation));
        Set(barrier.GetComponent<BarrierAnimation>(), "destroy", Particles(barrier.transform, "BarrierParticles"));
        // The barrier stays inactive until Health.ApplyBarrier turns it on.
        barrier.SetActive(false);

        Transform rig = Node("CamRig", kart.transform).transform;
        // Disabled at first; its place, 2.5 up and 6 back, is the one DriftCamera keeps by
        // default.
        Camera camera = Node("Camera", rig, new Vector3(0f, 2.5f, -6f), typeof(Camera), typeof(DriftCamera)).GetComponent<Camera>();
        camera.enabled = false;
        Set(camera.GetComponent<DriftCamera>(), "kart", kart.transform);
        Node("CamLookAt", rig, new Vector3(0f, 0.5f, 0f));
        Node("CamLeft", rig, new Vector3(-4f, 2f, 0f));
        Node("CamRight", rig, new Vector3(4f, 2f, 0f));
        Node("WinCamPoint", rig, new Vector3(0f, 1.5f, 4f)).transform.localRotation = Quaternion.Euler(10f, 180f, 0f);

        Transform holder = Node("MarkerHolder", root.transform).transform;
        GameObject marker = Node("Marker", holder, typeof(MeshRenderer), typeof(MarkerOnEnable));
        Set(marker.GetComponent<MarkerOnEnable>(), "position", holder);
        // The lock-on marker starts inactive, and MarkerOnEnable gets the holder as its position.
        marker.SetActive(false);
        LockOnSystem lockOn = root.GetComponent<LockOnSystem>();
        lockOn.marker = marker.transform;
        Set(lockOn, "cam", camera);

        GameObject inventoryAnker = Node("InventoryAnker", root.transform, typeof(RectTransform), typeof(ScaleOnEnableAndDisable));
        GameObject display = Node("ItemDisplay", inventoryAnker.transform, typeof(MeshFilter), typeof(MeshRenderer));
        display.SetActive(false);
        GameObject hpAnker = Node("HpAnker", root.transform, typeof(RectTransform), typeof(ScaleOnEnableAndDisable));
        // Three point images, matching Health's default hp of 3; Health hides them from index hp
        // upward.
        for (int i = 1; i <= 3; i++)
        {
            Node("Hp" + i, hpAnker.transform, typeof(RectTransform), typeof(Image));
        }

        MultiAudioSource motor = Node("MotorSound", kart.transform, typeof(MultiAudioSource)).GetComponent<MultiAudioSource>();
        motor.audioObject = new AudioObject("Motor", 0f);
        // Only the motor sound plays on start; being created before DriftSound puts it first when
        // Show reads the kart's MultiAudioSources.
        motor.playOnStart = true;
        MultiAudioSource driftSound = Node("DriftSound", kart.transform, typeof(MultiAudioSource)).GetComponent<MultiAudioSource>();
        driftSound.audioObject = new AudioObject("Drift", 0f);

        Player player = root.GetComponent<Player>();
        player.camRig = rig.gameObject;
        player.playerSoundManager = root.GetComponent<PlayerSoundManager>();
        // Private Player fields set by name; kartMeshes and renderers both hold only the body.
        Set(player, "driftParticles", drift, "kartMeshes", new[] { body }, "renderers", new[] { body }, "itemTransFront", front, "itemTransRear", rear,
            "colliderTransform", sphere.transform, "kart", kart.transform, "inventoryAnker", inventoryAnker.transform, "hpAnker", hpAnker.transform);
        Set(root.GetComponent<Health>(), "barrier", barrier, "hpAnker", hpAnker.transform);
        Set(root.GetComponent<Inventory>(), "itemDisplay", display.transform);
        Set(root.GetComponent<PlayerSoundManager>(), "player", player, "kart", kart.transform, "motorSource", motor, "driftSource", driftSound, "soundClips", soundClips);
        SpawnMinimapSymbol spawner = root.GetComponent<SpawnMinimapSymbol>();
        spawner.symbolObject = symbol;
        // The player's minimap symbol follows the kart, which KartController keeps on the moving
        // sphere.
        spawner.gameObjectToLink = kart.transform;

        PlayerInput input = root.GetComponent<PlayerInput>();
        KartController controller = kart.GetComponent<KartController>();
        // The action names must match the words Program turns commands into; Accelerate goes to
        // two listeners, the kart and the sound manager.
        input.AddActionListener("Accelerate", controller.OnAccelerate);
        input.AddActionListener("Accelerate", player.playerSoundManager.OnAccelerate);
        input.AddActionListener("Steer", controller.OnSteer);
        input.AddActionListener("Drift", controller.OnDrift);
        input.AddActionListener("UseItem", root.GetComponent<Inventory>().OnUseItem);
        input.AddActionListener("Pause", controller.OnPause);
        return root;
    }

    private static ParticleSystem Particles(Transform parent, string name, bool loop = false)
    {
        ParticleSystem particles = Node(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Looping is off unless asked for.
        particles.loop = loop;
        return particles;
    }

    private static GameObject Node(string name, Transform parent, params Type[] types)
    {
        return Node(name, parent, Vector3.zero, types);
    }

    private static GameObject Node(string name, Transform parent, Vector3 localPosition, params Type[] types)
    {
        GameObject node = new GameObject(name, types);
        // worldPositionStays false keeps local values, and a null parent leaves the object at the
        // scene root; the position is set afterwards, so it is local to the parent.
        node.transform.SetParent(parent, false);
        node.transform.localPosition = localPosition;
        return node;
    }

    // Sets serialized fields by name, as the engine does when it loads the scene.
    private static void Set(object target, params object[] fieldsAndValues)
    {
        // Arguments come in pairs of name and value: Set(lootCrate, "itemPrefabs", items, ...)
        // sets itemPrefabs to items.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            FieldInfo field = null;
            // Walks up the base types until one declares the field, so fields inherited from a
            // base class are found too.
            for (Type t = target.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, fieldsAndValues[i + 1]);
        }
    }
}
