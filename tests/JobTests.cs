/*
 * Drives the game end to end through its scene loader and text commands, and checks each behaviour
 * from the objects left in the scene and from stored preferences. Start puts the global state the
 * game reads back to a known point (preferences, tutorial flag, quit flag, faked location and ad
 * result) before loading a scene, so most tests call it first. Play then feeds command lines such
 * as swipes, button presses and waits to Player.Do and returns whatever they printed, which tests
 * search for messages like the loaded scene or a played ad. Get and Shown look objects up by name,
 * so a renamed scene object shows up here as a null or a false.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>One test a job, through the example's own scenes and the player's commands.</summary>
public class JobTests
{
    /// <summary>
    /// The defaults (lat 1.5, lon 2.5) are what the location check expects to see printed as
    /// "Location: 1.5 2.5 ".
    /// </summary>
    internal static void Start(int scene, bool tutorialDone = true, bool location = false, LocationServiceStatus status = LocationServiceStatus.Stopped, float lat = 1.5f, float lon = 2.5f)
    {
        // Clearing must come first: done after setTutorial, it would wipe the flag that decides
        // whether scene 1 opens with the tutorial.
        PlayerPrefs.DeleteAll();
        new playerPrefManager().setTutorial(tutorialDone ? 1 : 0);
        Engine.quit = false;
        Input.location.isEnabledByUser = location;
        Input.location.status = status;
        Input.location.lastData = new LocationInfo { latitude = lat, longitude = lon };
        // Finished by default, so a revive video counts as watched unless a test sets another
        // result.
        Advertisement.result = ShowResult.Finished;
        Scenes.Register();
        Engine.Load(scene);
    }

    /// <summary>
    /// Output is collected only while the lines run; the previous writer is put back before the
    /// text is returned.
    /// </summary>
    internal static string Play(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        foreach (string line in lines)
            Player.Do(line);
        Console.SetOut(console);
        return output.ToString();
    }

    /// <summary>
    /// Gives null both when no object has that name and when it lacks the component.
    /// </summary>
    internal static T Get<T>(string name) where T : class => GameObject.Find(name)?.GetComponent<T>();
    static GameManager Game => Get<GameManager>("GameManager");
    static bool Shown(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Needs both the "civilian" prefix and the "(Clone)" suffix, so the scene's own "civilian" is
    /// not counted but a "civilianC(Clone)" is.
    /// </summary>
    static int Clones => Engine.Objects.Count(o => o.name.StartsWith("civilian") && o.name.EndsWith("(Clone)"));
    /// <summary>
    /// Each swipe has three points, which is why a swipe leaves three entries in firstTouch or
    /// secondTouch; AtCivilian runs straight up along x = 0 (direction 0,0,1), AtRock the same way
    /// 300 units to the left.
    /// </summary>
    const string AtCivilian = "swipe 0,-300 0,-200 0,-100", AtRock = "swipe -300,-300 -300,-200 -300,-100";

    [Fact]
    public void DialogueStepsThroughSevenPanelsThenLoadsTheGameAndClearsTheAdFlag()
    {
        PlayerPrefs.DeleteAll();
        new playerPrefManager().setAd(1);
        Scenes.Register();
        Engine.Load(0);
        // Loading scene 0 clears the ad flag at once, before any panel is pressed.
        Assert.Equal(0, new playerPrefManager().getAd());
        // Each entry is the digits after "panel" of the panels showing, so "34" means panels 3 and
        // 4 are up together; six presses cover seven panels.
        foreach (string panels in new[] { "0", "1", "2", "34", "5", "6" })
        {
            Assert.Equal(panels, string.Concat(Engine.Objects.Where(o => o.name.StartsWith("panel")).Select(o => o.name.Substring(5))));
            Play("press next");
        }
        Assert.True(Shown("GameManager"));
    }

    [Fact]
    public void SkipOrADoneTutorialGoesStraightToTheGame()
    {
        Start(0, tutorialDone: false);
        Play("press skip");
        Assert.True(Shown("GameManager"));
        Start(0);
        Play("wait 0.02");
        Assert.True(Shown("GameManager"));
    }

    [Fact]
    public void FirstHitOnAnEnemyEndsTheTutorialAndSpawnsACivilian()
    {
        Start(1, tutorialDone: false);
        Assert.True(Shown("tutorial"));
        Assert.Equal(0, Clones);
        Play(AtCivilian, "wait 1");
        Assert.Equal(1, new playerPrefManager().getTutorial());
        Assert.False(Shown("tutorial"));
        Assert.Equal(1, Clones);
    }

    [Fact]
    public void TwoPathsFlyAtOnceAndAimingReopensWhenTheSecondIsSpent()
    {
        Start(1);
        Play(AtCivilian);
        Assert.Equal(3, Game.firstTouch.Count);
        Assert.Equal(new Vector3(0, 0, 1).ToString(), Game.firstDirection[0].ToString());
        Play(AtCivilian);
        Assert.Equal(3, Game.secondTouch.Count);
        Assert.Equal(2, Engine.Objects.Count(o => o.name == "bullet(Clone)"));
        Play("wait 0.02");
        Assert.False(Shown("shootFromHere"));
        // Steps single frames, at most 100, until the first bullet scores, so the first path can
        // be seen cleared while the second is still held.
        for (int frame = 0; frame < 100 && Game.score < 1; frame++)
            Engine.Frame();
        Assert.Empty(Game.firstTouch);
        Assert.Equal(3, Game.secondTouch.Count);
        Play("wait 1");
        Assert.Equal(2, Game.score);
        Assert.Equal(0, Game.bulletCount);
        Assert.Empty(Game.secondDirection);
        Assert.True(Shown("shootFromHere"));
    }

    [Fact]
    public void EverySpawnScorePointsACivilianSpawnsAtTheNextPositionAndTheBestIsShown()
    {
        Start(1);
        Assert.Equal(1, Clones);
        // Starting from 2, one hit makes 3, which the test treats as a spawn score and so expects
        // a second clone and the best shown as "TOP: 3".
        Game.score = 2;
        Play(AtCivilian, "wait 1");
        Assert.Equal(3, Game.score);
        Assert.Equal(2, Clones);
        Assert.Equal("TOP: 3", Get<UnityEngine.UI.Text>("top").text);
        for (int i = 0; i < 3; i++)
            Game.spawnCivilian();
        Assert.Equal(3, Game.spawned);
        // Resetting spawned before each call lets spawnCivilian keep producing clones until a
        // civilianC one appears, with at most 60 tries.
        for (int i = 0; i < 60 && !Shown("civilianC(Clone)"); i++)
        {
            Game.spawned = 0;
            Game.spawnCivilian();
        }
        Assert.True(Shown("civilianC(Clone)"));
    }

    [Fact]
    public void CiviliansPatrolBetweenTheirEdgesAndSpeedUpAsTheScoreGrows()
    {
        Start(1);
        civilian walker = Get<civilian>("civilian");
        // Both extremes start at 0, so they only record how far the walker gets from the centre on
        // each side during 200 frames.
        float least = 0, most = 0;
        for (int i = 0; i < 200; i++)
        {
            Engine.Frame();
            least = Math.Min(least, walker.transform.position.x);
            most = Math.Max(most, walker.transform.position.x);
        }
        Assert.InRange(least, -0.6f, -0.45f);
        Assert.InRange(most, 0.45f, 0.6f);
        Assert.InRange(walker.speed, 1, 3);
        // Score to expected speed bounds; 60 gives the same bounds as 48, so they stop growing by
        // then.
        foreach (var (score, min, max) in new[] { (24, 2, 6), (36, 3, 8), (48, 4, 10), (60, 4, 10) })
        {
            Game.score = score;
            Engine.Frame();
            Assert.Equal((min, max), (walker.minSpeed, walker.maxSpeed));
        }
    }

    [Fact]
    public void HittingAnythingButAnEnemyLosesTheRoundWithFooterZeroOrOne()
    {
        Start(1);
        Play(AtRock, "wait 1");
        Assert.True(Game.gameOver);
        Assert.True(Shown("gameOverPanel"));
        // Exactly one footer object may exist, and its number must be gameOverMenu.
        Assert.Equal(new[] { "footer" + Game.gameOverMenu }, Engine.Objects.Where(o => o.name.StartsWith("footer")).Select(o => o.name));
        Assert.InRange(Game.gameOverMenu, 0, 1);
        Assert.Equal(1, new playerPrefManager().getAd());
        Assert.False(Shown("shootFromHere"));
    }

    [Fact]
    public void OnlyAFinishedVideoRevivesAndFooterTwoFollows()
    {
        Start(1);
        Play(AtRock, "wait 1");
        // A skipped video must leave the game-over panel up; only a finished one revives.
        Advertisement.result = ShowResult.Skipped;
        Play("press revive");
        Assert.True(Shown("gameOverPanel"));
        Advertisement.result = ShowResult.Finished;
        Play("press revive");
        Assert.False(Shown("gameOverPanel"));
        Assert.True(Shown("shootFromHere"));
        // After one revive a second loss shows footer2 and no revive button.
        Play(AtRock, "wait 1");
        Assert.True(Shown("footer2"));
        Assert.False(Shown("revive"));
    }

    [Fact]
    public void RestartLoadsTheChosenSceneWithTheInterstitialAndRateOpensTheStore()
    {
        Start(1);
        new playerPrefManager().setSceneToLoad(3);
        Play(AtRock, "wait 1");
        Assert.Contains("id123456789", Play("press rate"));
        string restart = Play("press restart");
        // The expected scene depends on today's date: 31 October gives scene 5 instead of the
        // stored 3.
        Assert.Contains(DateTime.Now.Month == 10 && DateTime.Now.Day == 31 ? "scene 5" : "scene 3", restart);
        Assert.Contains("ad: interstitial played", restart);
        // With initializedAt cleared, loading scene 1 again must still play the interstitial
        // within 0.1 seconds of waiting.
        Advertisement.initializedAt = null;
        Engine.Load(1);
        Assert.Contains("ad: interstitial played", Play("wait 0.1"));
    }

    [Fact]
    public void EscapeQuits()
    {
        Start(1);
        Play("escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void BirdsEveryTenSecondsSceneryMovesAndGoesAndTheBackgroundWraps()
    {
        Start(1);
        // At 9.9 seconds no bird yet; the extra 0.2 passes the ten-second mark.
        Play("wait 9.9");
        Assert.False(Shown("bird(Clone)"));
        Assert.Equal(1, Engine.Objects.Count(o => o.name == "scenery"));
        Play("wait 0.2");
        Assert.True(Shown("bird(Clone)"));
        Assert.InRange(GameObject.Find("background").transform.position.x, -6, 20);
    }

    [Fact]
    public void WeatherPanelOpensAndCloses()
    {
        // Initializing keeps the location unresolved, yet the weather button still opens its
        // panel.
        Start(1, location: true, status: LocationServiceStatus.Initializing);
        Play("press weather");
        Assert.True(Shown("weatherInfoPanel"));
        Play("press close");
        Assert.False(Shown("weatherInfoPanel"));
    }

    [Fact]
    public void PickingASkyboxResetsItsRotationAndTheToggleRotatesIt()
    {
        Start(1);
        // A non-zero rotation makes the reset to 0 on picking visible.
        RenderSettings.skybox.SetFloat("_Rotation", 7);
        Play("pick 2");
        Assert.Equal("night", RenderSettings.skybox.name);
        Assert.Equal(0, RenderSettings.skybox.GetFloat("_Rotation"));
        // The first press makes rotation follow Time.time; the second press stops it, so rotation
        // and time part.
        Play("press rotate", "wait 1");
        Assert.Equal(Time.time, RenderSettings.skybox.GetFloat("_Rotation"));
        Play("press rotate", "wait 1");
        Assert.NotEqual(Time.time, RenderSettings.skybox.GetFloat("_Rotation"));
    }

    [Fact]
    public void LocationCheckShowsTheFixOrWhyThereIsNone()
    {
        Start(6);
        Assert.Equal("Not enabled by user", Get<UnityEngine.UI.Text>("location").text);
        Start(6, location: true);
        Assert.StartsWith("Location: 1.5 2.5 ", Get<UnityEngine.UI.Text>("location").text);
    }
}
