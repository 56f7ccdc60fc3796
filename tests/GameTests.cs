/*
 * Drives the whole game headlessly through Bar's text commands ("mouse x y", "down n", "wait s",
 * "serve", and so on). Each test then asserts on the SessionManager singleton, the liquid levels,
 * the transforms and the captured console output. The constructor rebuilds scene 0, releases both
 * buttons and steps one frame before any command runs. Helpers build larger actions from these
 * commands: a full pour, or a mug filled directly with a chosen colour.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Each test loads the example's scene and plays it through the example's commands.</summary>
public class GameTests
{
    /// <summary>
    /// Collects console output after setup, where sound lines such as "[sound] Cling" and logged
    /// errors appear.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Load the scene, clear input and step a frame so each test starts from the same settled
    /// state; console capture begins only after this.
    /// </summary>
    public GameTests()
    {
        EngineHost.RegisterScene(0, Bar.Build);
        SceneManager.LoadScene(0);
        EngineHost.SetButton(0, false);
        EngineHost.SetButton(1, false);
        EngineHost.PointerOverUI = false;
        EngineHost.RunFrames(1);
        Console.SetOut(output);
    }

    private static SessionManager Session => SessionManager.instance;

    /// <summary>
    /// Each container holds its liquid animator on a child object, so lookup searches the children.
    /// </summary>
    private static LiquidVolumeAnimator Liquid(Component container) => container.gameObject.GetComponentInChildren<LiquidVolumeAnimator>();

    private static LiquidVolumeAnimator Mug => Liquid(Bar.mug.transform);

    /// <summary>
    /// A command that Bar.Run rejects fails the test, with the command text as the message.
    /// </summary>
    private static void Run(params string[] commands)
    {
        foreach (string command in commands) Assert.True(Bar.Run(command), command);
    }

    /// <summary>Starts with one drink: Sunset, half Red Rum (bottle 1) and half Gold Rum (bottle 2).</summary>
    private static void StartSunset()
    {
        // Keeps only the first drink, so "start" must choose Sunset.
        Session.availableDrinks = Session.availableDrinks.Take(1).ToArray();
        Run("start");
    }

    /// <summary>Picks up bottle N, tilts it over the mug for a second, sets it upright and puts it back on the shelf.</summary>
    private static void Pour(int bottle)
    {
        // Screen x of bottle N's shelf spot: bottle 1 gives 100, 2 gives 160 and 3 gives 220,
        // matching the coordinates used in later tests.
        string home = $"mouse {40 + 60 * bottle} 114";
        // Grab, move over the mug at (496, 210), hold the right button a second to tilt, release
        // and wait for it to right, carry it home, drop and let it settle.
        Run(home, "down 0", "mouse 496 210", "down 1", "wait 1", "up 1", "wait 0.6", home, "up 0", "wait 0.3");
    }

    /// <summary>Puts liquid of a colour in the mug, as a pour would, and lets a frame score it.</summary>
    private static void FillMug(float level, Color color)
    {
        // Sets level and colour directly, skipping a pour; "wait 0" runs the frame that recomputes
        // affinity.
        Mug.level = level;
        Bar.mug.GetComponentInChildren<LiquidAbsorption>().currentColor = color;
        Run("wait 0");
    }

    [Fact]
    public void StartGameResetsTheSessionAndTheBottles()
    {
        Run("start");
        Pour(1);
        // The pour drained bottle 1, so the next start has to refill it.
        Assert.True(Liquid(Bar.bottles[0]).level < 1);

        Run("start");
        Assert.Equal(GameStates.Playing, Session.GameState);
        Assert.Equal((3, 0, 0), (Session.Lives, Session.CoinAmount, Session.ServesAmount));
        Assert.All(Bar.bottles, b => Assert.Equal(1, Liquid(b).level));
        // Bottle 1's shelf position, which start restores.
        Assert.Equal(new Vector3(-5, -3.1f, 0), Bar.bottles[0].transform.position);
        Assert.Contains(Session.TargetDrink, Session.availableDrinks);
        Assert.InRange(Session.TargetLevelAmount, 0.3f, 0.7f);
        Assert.Contains($"drink {Session.TargetDrink.targetDrinkName} (cost {Session.TargetDrink.cost}", Bar.Status());
        Assert.Equal((30f, 60), (Session.TargetPercentage, Session.CurrentTimerAmount));
    }

    [Fact]
    public void TimerCountsDownAndServesAtZeroWhileTheTargetRises()
    {
        // After 3 s the timer reads 57 and the target has risen from 30 to 60; three more seconds
        // give 90.
        Run("start", "wait 3");
        Assert.Equal(57, Session.CurrentTimerAmount);
        Assert.Equal(60, Session.TargetPercentage);

        Run("wait 3");
        Assert.Equal(90, Session.TargetPercentage);

        // 60 s in total empties the timer: the empty mug fails as a serve, costing a life, and the
        // timer resets to 60.
        Run("wait 54");
        Assert.Equal((2, 60), (Session.Lives, Session.CurrentTimerAmount));
    }

    [Fact]
    public void TheServeCountRaisesTheTargetInWholeSteps()
    {
        Run("start");
        // Target = 30 + 5 × (3 / 2 in whole steps) = 30 + 5 × 1 = 35.
        Session.targetPercentageIncreaseServesRate = 2;
        Session.targetPercentageIncreaseServesAmount = 5;
        Session.ServesAmount = 3;
        Session.StartNewServe();
        Assert.Equal(35, Session.TargetPercentage);
    }

    [Fact]
    public void BottleIsGrabbedDraggedWithinBoundsTiltedToPourAndLetGo()
    {
        // Grabbing plays the cling sound and lifts the bottle to z = -1, in front of the others.
        Run("start", "mouse 100 114", "down 0");
        Transform bottle = Bar.bottles[0].transform;
        Assert.Contains("[sound] Cling", output.ToString());
        Assert.Equal(-1, bottle.position.z);

        // Dragging to the screen's left edge stops the bottle at x = -5.8.
        Run("mouse 0 300", "wait 0.1");
        Assert.Equal(-5.8f, bottle.position.x, 3);

        Run("mouse 496 210", "down 1", "wait 1");
        Assert.True(bottle.rotation.eulerAngles.z > 90);
        Assert.True(Mug.level > 0.1f);
        // What leaves the bottle enters the mug: the bottle keeps 1 minus the mug's level.
        Assert.Equal(1 - Mug.level, Liquid(Bar.bottles[0]).level, 3);
        Assert.True(Bar.audioManager.pooringAudio.isPlaying);

        Run("up 1", "wait 0.6");
        Assert.Equal(0, bottle.rotation.eulerAngles.z);
        Assert.False(Bar.audioManager.pooringAudio.isPlaying);
        Run("up 0", "wait 0.3");
        Assert.Equal(-1, bottle.position.z);

        // Dropping bottle 2 away from its spot leaves it at z = 0, resting at y = -2.5.
        Run("mouse 160 114", "down 0", "mouse 170 150", "up 0", "wait 0.3");
        Assert.Equal(0, Bar.bottles[1].transform.position.z);
        Assert.Equal(-2.5f, Bar.bottles[1].transform.position.y, 3);

        Run("mouse 220 114", "down 0", "mouse 400 300", "wait 0.1");
        // Releasing while over UI must still let go: the cursor shows again and the bottle stays
        // at x = 0 instead of following the mouse.
        EngineHost.PointerOverUI = true;
        Run("up 0", "mouse 600 300", "wait 0.1");
        Assert.True(Cursor.visible);
        Assert.Equal(0, Bar.bottles[2].transform.position.x, 3);
    }

    [Fact]
    public void AffinityScoresTheMugsColourAgainstTheDrink()
    {
        StartSunset();
        Pour(1);
        Color red = Bar.bottles[0].GetComponent<BottleSmash>().color;
        // With only red rum in the mug, affinity is this similarity score, rounded.
        float score = ColorPerception.GetPerceptualDifference(red, Session.TargetDrink.targetDinkColor);
        Assert.Equal(Mathf.Round(score), Session.AffinityPercentage);

        Pour(2);
        Assert.Equal(100, Session.AffinityPercentage);

        // Below a minimum fill, even the exact drink colour scores 0.
        FillMug(0.09f, Session.TargetDrink.targetDinkColor);
        Assert.Equal(0, Session.AffinityPercentage);

        // The setter caps values above 100.
        Session.AffinityPercentage = 123.4f;
        Assert.Equal(100, Session.AffinityPercentage);
    }

    [Fact]
    public void AffinityIsZeroWithoutADrink()
    {
        // Without "start" there is no target drink, so any mug scores 0.
        FillMug(0.5f, Color.red);
        Assert.Null(Session.TargetDrink);
        Assert.Equal(0, Session.AffinityPercentage);
    }

    [Fact]
    public void GoodServePaysByFillUpToTheCostAndBringsTheNextDrink()
    {
        StartSunset();
        Pour(1);
        Pour(2);
        // Held before serving so the test can check the pirate is destroyed; Unity's == null is
        // true for destroyed objects.
        GameObject pirate = Bar.spawnPoint.GetChild(0).gameObject;
        // Pay scales with fill against the target level, capped at 10: level 0.25 on target 0.5
        // gives 5.
        int pay = Mathf.RoundToInt(Mathf.Min(10 * Mug.level / Session.TargetLevelAmount, 10));
        Assert.True(Session.AffinityPercentage >= Session.TargetPercentage);

        Run("serve");
        Assert.Equal((1, pay, 3), (Session.ServesAmount, Session.CoinAmount, Session.Lives));
        Assert.Equal(0, Mug.level);
        Assert.True(pirate == null);
        Assert.Equal(1, Bar.spawnPoint.childCount);

        // A full mug reaches the cap, adding exactly 10.
        FillMug(1, Session.TargetDrink.targetDinkColor);
        Run("serve");
        Assert.Equal(pay + 10, Session.CoinAmount);
    }

    [Fact]
    public void ServeExactlyAtTheTargetPassesButNotWithTooLittleInTheMug()
    {
        StartSunset();
        FillMug(0.5f, Bar.bottles[0].GetComponent<BottleSmash>().color);
        // Affinity equal to the target still passes, so the check includes equality.
        Session.TargetPercentage = Session.AffinityPercentage;
        Run("serve");
        Assert.Equal((1, 3), (Session.ServesAmount, Session.Lives));

        // Perfect colour scores 100 at 0.1, but the serve still fails on too little liquid.
        FillMug(0.1f, Session.TargetDrink.targetDinkColor);
        Assert.Equal(100, Session.AffinityPercentage);
        Run("serve");
        Assert.Equal((1, 2), (Session.ServesAmount, Session.Lives));
    }

    [Fact]
    public void ThirdFailedServeEndsTheGameAndRemovesTheServe()
    {
        // Two failed serves leave the game running; the third takes the last life.
        Run("start", "serve", "serve");
        Assert.Equal(GameStates.Playing, Session.GameState);
        Run("serve");
        Assert.Equal((GameStates.GameOver, 0), (Session.GameState, Session.Lives));
        Assert.Null(Session.TargetDrink);
        Assert.Equal(0, Session.TargetPercentage);
        Assert.Equal(0, Bar.spawnPoint.childCount);

        // The timer no longer counts down after game over.
        Run("wait 2");
        Assert.Equal(60, Session.CurrentTimerAmount);
    }

    [Fact]
    public void DiscardEmptiesTheMug()
    {
        Run("start");
        Pour(1);
        Assert.True(Mug.level > 0);
        Run("discard");
        Assert.Equal(0, Mug.level);
    }

    [Fact]
    public void RefillIsRefusedWithoutCoinsAndStillLetsGoOfTheBottle()
    {
        Run("start");
        Pour(1);
        float level = Liquid(Bar.bottles[0]).level;
        // The refill is refused for lack of coins, but the bottle must still be dropped rather
        // than follow the mouse to (400, 400).
        Run("mouse 100 114", "down 0", "mouse 300 300", "refill 1", "mouse 400 400", "wait 0.1");
        Assert.Equal(level, Liquid(Bar.bottles[0]).level);
        Assert.True(Cursor.visible);
        Assert.NotEqual(Camera.main.ScreenToWorldPoint(new Vector3(400, 400, 0)).x, Bar.bottles[0].transform.position.x);
    }

    [Fact]
    public void RefillIsRefusedOverFourFifthsFullAndElsePaysAndPutsTheBottleBackFull()
    {
        Run("start");
        // A full bottle refuses the refill, so the 5 coins stay.
        Session.CoinAmount = 5;
        Run("refill 1");
        Assert.Equal(5, Session.CoinAmount);

        Pour(1);
        Run("mouse 100 114", "down 0", "mouse 300 300", "up 0", "refill 1");
        // After a pour the refill costs 4 coins (5 to 1), tops the bottle up and returns it to its
        // spot.
        Assert.Equal(1, Session.CoinAmount);
        Assert.Equal(1, Liquid(Bar.bottles[0]).level);
        Assert.Equal(new Vector3(-5, -3.1f, 0), Bar.bottles[0].transform.position);
    }

    [Fact]
    public void MuteTogglesTheMixerVolumeAndTheButtonText()
    {
        Bar.audioManager.AudioMixer.GetFloat("Volume", out float volume);
        // The mixer starts at -10; mute sets -80 and the button then offers "Unmute".
        Assert.Equal(-10, volume);
        Run("mute");
        Bar.audioManager.AudioMixer.GetFloat("Volume", out volume);
        Assert.Equal((-80f, "Unmute"), (volume, Bar.audioManager.audioButtonText.text));
        Run("mute");
        Bar.audioManager.AudioMixer.GetFloat("Volume", out volume);
        Assert.Equal((-10f, "Mute"), (volume, Bar.audioManager.audioButtonText.text));
    }

    [Fact]
    public void ServesAndRefillsPlayTheirSounds()
    {
        StartSunset();
        FillMug(0.5f, Session.TargetDrink.targetDinkColor);
        Run("serve");
        // The trailing $ makes the sounds the newest output: a pass plays Positive then Coin, a
        // failure plays Negative.
        Assert.Matches(@"\[sound\] Positive \d\s+\[sound\] Coin \d\s+$", output.ToString());
        Run("serve");
        Assert.Matches(@"\[sound\] Negative \d\s+$", output.ToString());
        Liquid(Bar.bottles[0]).level = 0.5f;
        Run("refill 1");
        Assert.Matches(@"\[sound\] Coin \d\s+$", output.ToString());
    }

    [Fact]
    public void TheShipRocksTheBodiesBothWaysOnlyWhilePlaying()
    {
        Rigidbody[] bodies = Bar.bottles.Select(b => b.GetComponent<Rigidbody>()).Append(Bar.mug.GetComponent<Rigidbody>()).ToArray();
        // Before start, ten seconds of frames leave every body with zero sideways velocity.
        Run("wait 10");
        Assert.All(bodies, b => Assert.Equal(0, b.linearVelocity.x));

        Run("start");
        bool left = false, right = false;
        // Over 1500 frames the velocity must both fall and rise at some point, and all bodies
        // share it.
        for (int i = 0; i < 1500; i++)
        {
            float before = bodies[0].linearVelocity.x;
            EngineHost.RunFrames(1);
            left |= bodies[0].linearVelocity.x < before;
            right |= bodies[0].linearVelocity.x > before;
        }
        Assert.True(left && right);
        Assert.All(bodies, b => Assert.Equal(bodies[0].linearVelocity.x, b.linearVelocity.x));
    }

    [Fact]
    public void EachServeBringsANewPirateAndGameOverRemovesIt()
    {
        Run("start");
        Transform pirate = Bar.spawnPoint.GetChild(0);
        // Each pirate appears at the spawn point as a clone of one of the two prefabs.
        Assert.Equal(Bar.spawnPoint.position, pirate.position);
        Assert.Contains(pirate.name, new[] { "Pirate Bones(Clone)", "Pirate Meg(Clone)" });

        Run("serve");
        Assert.True(pirate == null);
        Assert.Equal(1, Bar.spawnPoint.childCount);
        // Two more failed serves end the game, which removes the pirate.
        Run("serve", "serve");
        Assert.Equal(0, Bar.spawnPoint.childCount);
    }

    [Fact]
    public void WithoutPiratePrefabsAnErrorIsLoggedAndNoPirateComes()
    {
        PirateSpawner.instance.piratePrefabs = new GameObject[0];
        Run("start");
        Assert.Contains("Error: No pirate prefabs found!", output.ToString());
        Assert.Equal(0, Bar.spawnPoint.childCount);
    }

    [Fact]
    public void ABottleDraggedIntoThePirateIsReportedByItsGhost()
    {
        // Dragging bottle 1 onto the pirate logs a hit line naming the pirate and "Red Rum".
        Run("start", "mouse 100 114", "down 0", "mouse 670 180", "wait 0.1");
        Assert.Contains(Bar.spawnPoint.GetChild(0).name + " was hit by Red Rum", output.ToString());
    }

    [Fact]
    public void RestartLoadsTheSceneAgainAndPlaysAsNew()
    {
        SessionManager old = Session;
        Run("start", "serve", "restart");
        // Restart destroys the old session; the reloaded one waits in GameOver until started.
        Assert.True(old == null);
        Assert.Equal(GameStates.GameOver, Session.GameState);
        Run("start", "wait 1");
        Assert.Equal((3, 59), (Session.Lives, Session.CurrentTimerAmount));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Cleared first, so the assertion shows "quit" itself set the flag.
        Bar.quit = false;
        Run("quit");
        Assert.True(Bar.quit);
    }
}
