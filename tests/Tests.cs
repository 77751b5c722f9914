/*
 * xUnit cases that drive the game end to end. Each begins with TestHost.Start, then calls game
 * singletons and steps frames with Engine.Frame or Example.RunWhile. It then checks their state,
 * saved PlayerPrefs, printed lines and the form bodies posted to TestHost. Load, StartLevel and
 * Shoot wrap the scene and shot sequences that several cases share.
 */
using BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProgramTests
{
    private static CrossPromotion Promotion => CrossPromotion.instance;

    [Fact]
    public void StartUpSendsTheFieldsAppliesTheReplyAndKeepsWhatABadRecordLeaves()
    {
        // With status 500, the reward record in the answer is not applied.
        TestHost.Start("R|[{\"ID\":2,\"VALUE\":1}]", status: 500);
        Assert.False(Promotion.RwrdInstallEnabled);
        // Kept prefs carry over from the previous start. The answer holds '^'-separated key|JSON
        // sections, and quoted numbers such as "4" must parse like plain ones.
        TestHost.Start("V|2-0-50000-3^CP|[{\"PID\":\"c\",\"PRIORITY\":\"4\",\"CPPRIORITY\":5}]^R|[{\"ID\":\"11\",\"VALUE\":\"1\"},{\"ID\":2,\"VALUE\":1}]", keepPrefs: true);
        // INSTL=1 is expected here and INSTL=0 on the next start with kept prefs; NAME has an
        // underscore here but '+' in level_over.
        Assert.Equal($"GID=0&NAME=Bubble_Shooter&PID=com.program.bubbleshooter&AID={AndroidJavaObject.DeviceId}&INSTL=1&VER=1", TestHost.Post("on_start"));
        CPdata entry = Assert.Single(Promotion.CPdatas);
        Assert.Equal(("c", 4, 5, true, true, true), (entry.package, entry.installpriority, entry.cppriority,
            AnalyticsHandler.instance.NewVersionAvailable, Promotion.RwrdRatingEnabled, Promotion.RwrdInstallEnabled));

        // Record b lacks its priorities, so an error is logged; record a, parsed before it, stays,
        // while install rewards stay off.
        Assert.Contains("ERROR : 5644", TestHost.Log(() => TestHost.Start("CP|[{\"PID\":\"a\",\"PRIORITY\":1,\"CPPRIORITY\":1},{\"PID\":\"b\"}]^R|[{\"ID\":2,\"VALUE\":1}]", keepPrefs: true)));
        Assert.Equal(("a", false), (Assert.Single(Promotion.CPdatas).package, Promotion.RwrdInstallEnabled));
        Assert.Contains("INSTL=0", TestHost.Post("on_start"));
    }

    [Fact]
    public void CrossPromotionLeavesOutTheOwnGameNegativePrioritiesAndClickedInstallsAndTheAndroidIdIsReadOnce()
    {
        TestHost.Start();
        // Only the own package and negative priorities should be excluded; default priorities are
        // usable.
        CPdata own = new() { package = "com.program.bubbleshooter" }, negative = new() { package = "b", installpriority = -1, cppriority = -1 }, other = new() { package = "c" };
        Assert.Equal(new[] { false, false, false, false, true, true }, new[] { own.CanUseForCP(), own.CanUseForRewardInstall(),
            negative.CanUseForCP(), negative.CanUseForRewardInstall(), other.CanUseForCP(), other.CanUseForRewardInstall() });
        // Changing DeviceId after the first read must not change the AID that is sent, so the id
        // is expected to be cached.
        string id = AndroidJavaObject.DeviceId;
        AndroidJavaObject.DeviceId = "another";
        other.OnClickedRewardInstall();
        AndroidJavaObject.DeviceId = id;
        // Lets the click's post go out before it is read.
        TestHost.Settle();
        Assert.False(other.CanUseForRewardInstall());
        Assert.Equal("GID=0&PID=c&AID=" + id, TestHost.Post("on_click_ad"));
    }

    private static PanelController Panels => PanelController.instance;

    /// <summary>
    /// One frame after loading lets the new scene's objects start before callers inspect them.
    /// </summary>
    private static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    [Fact]
    public void MuteTogglesIsSavedAndSetsTheMusicAndTheButtons()
    {
        TestHost.Start();
        Load("Map");
        Audio audio = Audio.instance;
        GameObject button = new GameObject("button");
        Image image = button.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        // Registering while unmuted sets the image to opaque white; muting dims it to alpha 0.7.
        audio.RegisterToMute(button.AddComponent<Button>());
        Assert.Equal(Color.white, image.color);
        Assert.Equal("music pauses\n", TestHost.Log(audio.MuteButton));
        Assert.Equal((true, 1, new Color(1, 1, 1, 0.7f)), (audio.Mute, PlayerPrefs.GetInt("mute"), image.color));
        Load("Map"); // destroys the button; the map's copy of Audio destroys itself
        // After the reload, unmuting leaves the destroyed button's image dimmed, and the first
        // Audio stays the instance.
        Assert.Equal("music plays\n", TestHost.Log(audio.MuteButton));
        Assert.Equal((false, 0, new Color(1, 1, 1, 0.7f), audio), (audio.Mute, PlayerPrefs.GetInt("mute"), image.color, Audio.instance));
        audio.MuteButton();
        // A fresh start with kept prefs must restore the saved mute.
        TestHost.Start(keepPrefs: true);
        Assert.True(Audio.instance.Mute);
    }

    [Fact]
    public void ASoundPlaysOnceUnlessMutedRepeatedOrUnknown()
    {
        TestHost.Start();
        Example.RunWhile(() => Time.time < 1);
        // The first shoot plays. The repeat one frame later and the unknown name print nothing.
        // Shoot plays again two frames on, and pop prints nothing while muted.
        Assert.Equal("shoot plays once\nshoot plays once\nmusic pauses\n", TestHost.Log(() =>
        {
            Audio.instance.playSound("shoot");
            Engine.Frame();
            Audio.instance.playSound("shoot"); // 0.02 s later
            Audio.instance.playSound("unknown");
            Engine.Frame();
            Engine.Frame();
            Audio.instance.playSound("shoot");
            Audio.instance.MuteButton();
            Audio.instance.playSound("pop");
        }));
    }

    [Fact]
    public void TheBackKeyShowsTheExitPanelOnTheMapAndPausesAGameInPlayWithNoPanelOpen()
    {
        TestHost.Start();
        Load("Map");
        Panel settings = new GameObject("settings").AddComponent<Panel>();
        settings.Show();
        // On the map, Q opens the exit panel over the settings panel.
        Engine.Frame(KeyCode.Q);
        Assert.Same(Panels.ExitGame, Panels.CurrentlyIn);
        Panels.ExitGame.Close(); // gives back the panel that was open
        Assert.Same(settings, Panels.CurrentlyIn);

        Load("GameBbl");
        Panels.CurrentlyIn = new GameObject("settings").AddComponent<Panel>();
        // Escape must not pause while a panel is open, while balls are not ready, or once the game
        // is over; only the last press, with none of these, opens PauseGame.
        Engine.Frame(KeyCode.Escape);
        (Panels.CurrentlyIn, GridMovement.instance.BallsReady) = (null, false);
        Engine.Frame(KeyCode.Escape);
        (GridMovement.instance.BallsReady, GameEvents.instance.IsGameOver) = (true, true);
        Engine.Frame(KeyCode.Escape);
        Assert.Null(Panels.CurrentlyIn);
        GameEvents.instance.IsGameOver = false;
        Engine.Frame(KeyCode.Escape);
        Assert.Same(Panels.PauseGame, Panels.CurrentlyIn);
    }

    private static GameEvents Game => GameEvents.instance;

    private static void StartLevel(params string[] layout)
    {
        TestHost.Start();
        // Set after Start, which restores the default layout, and before the scene loads, so that
        // this layout is used.
        Example.Level = layout;
        Load("GameBbl");
    }

    // The second shot comes while the first flies.
    private static void Shoot(int type, float x)
    {
        PlayerHandler.instance.ShootingBall.type = type;
        InputHandler.instance.ShootBall(new Vector3(x, 0, 0));
        InputHandler.instance.ShootBall(new Vector3(x, 0, 0));
        // Waits until the grid accepts new balls, then until coroutines finish.
        Example.RunWhile(() => !GridMovement.instance.BallsReady);
        TestHost.Settle();
    }

    [Fact]
    public void TheBotPlaysTwentyGamesThenGoesBackToTheEditor()
    {
        TestHost.Start();
        Example.StartBotTest();
        Example.RunWhile(() => BotHandler.BotMoves.Count < 10);
        // After ten moves, the click is expected to leave the game running at try 11 of 20. Play
        // then goes on until the level builder loads, with 20 scores and 20 level_over posts.
        BotHandler.instance.BackToEditorOnClick();
        Engine.Frame();
        Assert.Equal(("GameBbl", "Trys 11/20"), (SceneManager.GetActiveScene().name, BotHandler.instance.BotGames.text));
        Example.RunWhile(() => SceneManager.GetActiveScene().name != "LevelBuilderBbl");
        TestHost.Settle();
        Assert.Equal((20, 20), (BotHandler.BotScores.Count, TestHost.Posts.FindAll(post => post.StartsWith("level_over")).Count));
    }

    [Fact]
    public void AShotBouncesOffTheWalls()
    {
        StartLevel("1");
        ShootBallData shot = new();
        shot.HitPoints.Add(PlayerHandler.instance.ShootingBallPos.position);
        InputHandler.instance.RayStart(new Vector3(0, InputHandler.instance.GetLowestShootY(), 0), shot);
        // Aimed from x 0 at the lowest shooting height, the path is expected to hit x 0 and then x
        // 7.
        Assert.Equal((0, 7), (shot.HitPoints[1].x, shot.HitPoints[2].x));
    }

    [Fact]
    public void TheSwitchedBallLandsNextToTheBallItHitsTwoDoNotPopAndTheGameIsLostWhenTheMovesRunOut()
    {
        StartLevel("1");
        Ball waiting = PlayerHandler.instance.WaitingBall;
        // Switching first makes the waiting ball the one fired, so it should land in cell 1,
        // beside the type-1 ball in cell 0.
        PlayerHandler.instance.StartCoroutine(PlayerHandler.instance.SwitchBallC());
        // With one move left, this shot ends the level as lost.
        Game.Moves = 1;
        Shoot(1, 1);
        Assert.Equal((waiting, 1, 1, 0), (GameGrid.instance.Cells[1].ContainedBall, GameGrid.instance.Cells[0].ContainedBall.type, Game.MovesPlayed, Game.Score));
        Assert.EndsWith("WIN=0", TestHost.Post("level_over"));
    }

    [Fact]
    public void ThreeOfATypePopTheBallsCutOffFallAndAnEmptyGridWins()
    {
        StartLevel("1", "1", "3");
        Shoot(1, 1);
        // 3 * 10 + 20 = 50: three popped type-1 balls, plus the type-3 ball that falls once it is
        // cut off.
        Assert.Equal(3 * 10 + 20, Game.Score);
        // No active search node means that no ball is left on the grid.
        Assert.DoesNotContain(GameGrid.instance.Cells, c => c.BallSearchNode.isActive);
        Assert.Equal($"GID=0&NAME=Bubble+Shooter&PID=com.program.bubbleshooter&AID={AndroidJavaObject.DeviceId}&LVL=1&WIN=1", TestHost.Post("level_over"));
    }
}
