// The bar's scene, built in code as the Inspector would have it, and the typed commands that stand
// in for the player's clicks and mouse moves. Game rules stay in the scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Bar
{
    public const int GrabLayer = 6;
    public const int BoundsLayer = 7;
    public const string Usage = "commands: start, serve, discard, refill N, mute, restart, quit, mouse X Y, down B, up B, wait S";

    private static readonly string[] BottleNames = { "Red Rum", "Gold Rum", "Blue Rum" };
    private static readonly Color[] BottleColors = { new Color(0.8f, 0.1f, 0.1f), new Color(0.9f, 0.75f, 0.1f), new Color(0.1f, 0.3f, 0.85f) };
    private static readonly int[] BottleCosts = { 4, 6, 5 };
    private static readonly Dictionary<string, int> Arity = new Dictionary<string, int>
    {
        ["start"] = 0, ["serve"] = 0, ["discard"] = 0, ["refill"] = 1, ["mute"] = 0, ["restart"] = 0,
        ["quit"] = 0, ["mouse"] = 2, ["down"] = 1, ["up"] = 1, ["wait"] = 1,
    };

    public static Bottle[] bottles;
    public static GameObject mug;
    public static AudioManager audioManager;
    public static Transform spawnPoint;
    public static bool quit;
    private static Reset reset;
    private static GameObject display;
    private static TMP_Text lives, coins, serves, timer, drinkName, drinkCost, target, affinity, audioButton;

    static Bar() => Application.quitting += () => quit = true;

    public static void Build()
    {
        Make("Main Camera", new Vector3(0, 0, -10)).AddComponent<Camera>().gameObject.tag = "MainCamera";
        Make("EventSystem").AddComponent<EventSystem>();

        audioManager = Make("Audio").AddComponent<AudioManager>();
        audioManager.coinAudios = Sounds("Coin", 2);
        audioManager.clingAudios = Sounds("Cling", 2);
        audioManager.positiveAudios = Sounds("Positive", 2);
        audioManager.negativeAudios = Sounds("Negative", 2);
        audioManager.pooringAudio = Sounds("Pouring", 1)[0];
        audioManager.AudioMixer = new AudioMixer("Volume");
        audioButton = audioManager.audioButtonText = Text("Audio Button", "Mute");

        foreach (var (name, center, size) in new[] {
            ("Floor", new Vector3(0, -4.5f, 0), new Vector3(20, 1, 10)), ("Ceiling", new Vector3(0, 4.5f, 0), new Vector3(20, 1, 10)),
            ("Left Wall", new Vector3(-6.5f, 0, 0), new Vector3(1, 10, 10)), ("Right Wall", new Vector3(6.5f, 0, 0), new Vector3(1, 10, 10)) })
        {
            GameObject wall = Make(name, center);
            wall.layer = BoundsLayer;
            Box(wall, size);
        }
        GameObject shelf = Make("Shelf", new Vector3(-4, -2, 0));
        shelf.tag = "SnapperBackker";
        Box(shelf, new Vector3(4, 5, 4)).isTrigger = true;

        bottles = new Bottle[BottleNames.Length];
        for (int i = 0; i < bottles.Length; i++)
        {
            GameObject go = Make(BottleNames[i], new Vector3(-5 + i, -3.1f, 0));
            go.layer = GrabLayer;
            go.AddComponent<Rigidbody>();
            Box(go, new Vector3(0.6f, 1.6f, 0.6f));
            go.AddComponent<BottleSmash>().color = BottleColors[i];
            Make("Neck", go.transform.position + new Vector3(0, 0.8f, 0), go.transform).AddComponent<LiquidVolumeAnimator>().level = 1;
            bottles[i] = go.AddComponent<Bottle>();
            bottles[i].cost = BottleCosts[i];
            bottles[i].costText = Text(BottleNames[i] + " Cost");
            On(bottles[i], "onRefill", audioManager.PlayRandomCoinSound);
        }

        mug = Make("Mug", new Vector3(1, -3.35f, 0));
        mug.AddComponent<Rigidbody>();
        Box(mug, new Vector3(1.2f, 1.2f, 3));
        GameObject mugLiquid = Make("Mug Liquid", mug.transform.position, mug.transform);
        mugLiquid.AddComponent<LiquidVolumeAnimator>();
        mugLiquid.AddComponent<LiquidAbsorption>();

        display = Make("Target Drink", new Vector3(4.5f, 3, 0));
        display.AddComponent<BottleSmash>();
        Make("Target Drink Liquid", display.transform.position, display.transform).AddComponent<LiquidVolumeAnimator>();

        HandleObjects hands = Make("Hands").AddComponent<HandleObjects>();
        hands.layerMask = 1 << GrabLayer;
        hands.boudsLayerMask = 1 << BoundsLayer;
        hands.rotationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f));
        hands.backPosition = Make("Back Position").transform;
        hands.forwardPosition = Make("Forward Position", new Vector3(0, 0, -1)).transform;
        On(hands, "onPickUp", audioManager.PlayRandomClingSound);
        On(hands, "onPooring", audioManager.StartPooing);
        On(hands, "onPouringEnd", audioManager.StopPooring);

        // Prefabs are assets, outside the running scene: kept under an inactive holder.
        Transform prefabs = Make("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        spawnPoint = Make("Pirate Spot", new Vector3(4.5f, -2, 0)).transform;
        PirateSpawner spawner = Make("Pirate Spawner").AddComponent<PirateSpawner>();
        spawner.spawnPoint = spawnPoint;
        spawner.piratePrefabs = new[] { "Pirate Bones", "Pirate Meg" }.Select(name =>
        {
            GameObject pirate = Make(name, Vector3.zero, prefabs);
            Box(pirate, new Vector3(1.5f, 3, 3));
            pirate.AddComponent<ConveyImpacts>()._physics = pirate.AddComponent<GhostPhysics>();
            return pirate;
        }).ToArray();

        SessionManager session = Make("Session").AddComponent<SessionManager>();
        session.availableDrinks = new[] { Drink("Sunset", 0, 1, 10), Drink("Kraken", 0, 2, 12), Drink("Lagoon", 1, 2, 14) };
        session.bottles = bottles;
        session.mug = mug;
        session.targetDrinkObject = display;
        session.livesText = lives = Text("Lives");
        session.coinText = coins = Text("Coins");
        session.affinityPercentageText = affinity = Text("Affinity");
        session.affinityPercentageSlider = Make("Affinity Slider").AddComponent<Slider>();
        session.targetPercentgeText = target = Text("Target");
        session.targetPercentageSlider = Make("Target Slider").AddComponent<Slider>();
        session.servesText = serves = Text("Serves");
        session.servesGameOverText = Text("Game Over Serves");
        session.timerText = timer = Text("Timer");
        session.drinkCostText = drinkCost = Text("Drink Cost");
        session.drinkNameText = drinkName = Text("Drink Name");
        On(session, "onSuccessServe", audioManager.PlayRandomPositiveSound);
        On(session, "onSuccessServe", audioManager.PlayRandomCoinSound);
        On(session, "onFailedServe", audioManager.PlayRandomNegativeSound);
        On(session, "onNextServe", spawner.SpawnPirate);
        On(session, "OnGameOver", spawner.DestroyPirate);

        Make("Ship").AddComponent<Oscillation>();
        reset = Make("Reset").AddComponent<Reset>();
    }

    /// <summary>Runs one typed command and then at least one frame; false for a command it does not know.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
        if (words.Length == 0 || !Arity.TryGetValue(words[0], out int arity) || n.Length != arity || n.Any(float.IsNaN)) return false;
        int frames = 1;
        switch (words[0])
        {
            case "start": SessionManager.instance.StartGame(); break;
            case "serve": SessionManager.instance.Serve(); break;
            case "discard": SessionManager.instance.DiscardDrink(); break;
            case "refill" when n[0] >= 1 && n[0] <= bottles.Length: bottles[(int)n[0] - 1].Refill(); break;
            case "mute": audioManager.ToggleAudio(); break;
            case "restart": reset.ResetScene(); break;
            case "quit": SessionManager.instance.QuitGame(); break;
            case "mouse": EngineHost.SetPointer(n[0], n[1]); break;
            case "down" when n[0] is 0 or 1 or 2: EngineHost.SetButton((int)n[0], true); break;
            case "up" when n[0] is 0 or 1 or 2: EngineHost.SetButton((int)n[0], false); break;
            case "wait" when n[0] >= 0: frames = Math.Max(1, (int)Math.Round(n[0] / EngineHost.FrameTime)); break;
            default: return false;
        }
        EngineHost.RunFrames(frames);
        return true;
    }

    /// <summary>What the screen shows, on one line.</summary>
    public static string Status() =>
        $"{SessionManager.instance.GameState} | lives {lives.text} | coins {coins.text} | serves {serves.text} | timer {timer.text}" +
        $" | drink {drinkName.text} (cost {drinkCost.text}, fill {Level(display)}) | target {target.text} | affinity {affinity.text}" +
        $" | mug {Level(mug)} | bottles {string.Join(" ", bottles.Select(b => Level(b.gameObject)))} | audio {audioButton.text}" +
        $" | pirate {(spawnPoint.childCount > 0 ? spawnPoint.GetChild(0).name : "none")}";

    /// <summary>Where the bottles and the mug are on screen, in pixels from the bottom left.</summary>
    public static string Positions() => "on screen: " + string.Join(", ",
        bottles.Select(b => b.gameObject).Append(mug).Select(go => go.name + " " + Pixel(go.transform.position)));

    private static string Pixel(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"({Mathf.RoundToInt(p.x)}, {Mathf.RoundToInt(p.y)})");
    }

    private static string Level(GameObject container) => container.GetComponentInChildren<LiquidVolumeAnimator>().level.ToString("0.00", CultureInfo.InvariantCulture);

    private static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    private static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    private static TMP_Text Text(string name, string text = "")
    {
        TMP_Text label = Make(name).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    private static AudioSource[] Sounds(string name, int count) =>
        Enumerable.Range(1, count).Select(i => Make(name + " " + i).AddComponent<AudioSource>()).ToArray();

    private static TargetDrink Drink(string name, int first, int second, int cost)
    {
        TargetDrink drink = ScriptableObject.CreateInstance<TargetDrink>();
        drink.targetDrinkName = name;
        drink.targetDinkColor = Color.Lerp(BottleColors[first], BottleColors[second], 0.5f);
        drink.cost = cost;
        drink.targetDrinkDescription = BottleNames[first] + " and " + BottleNames[second] + ", half and half";
        return drink;
    }

    /// <summary>Adds a listener to a script's event, as the Inspector wires it.</summary>
    private static void On(object script, string eventName, UnityAction call) =>
        ((UnityEvent)script.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script)).AddListener(call);
}
