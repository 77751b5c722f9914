// The host's part, which Unity plays in the real game: it creates the persistent objects, builds
// the scenes, runs frames and reads typed lines as the player's input.
using System;
using System.Collections.Generic;
using BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// Rows are listed top first, with one digit per ball type; their lengths alternate 8 and 7 to
    /// fit even and odd rows between walls at x 0 and 7.
    /// </summary>
    public static string[] Level = { "11223344", "1122334", "33441122", "3344112" };

    public static void Main()
    {
        CreateMain();
        // Runs one frame or more, until no coroutine is left, so whatever the start-up set going
        // has ended before its results are printed.
        RunWhile(() => Engine.Coroutines > 0);
        CrossPromotion promotion = CrossPromotion.instance;
        Console.WriteLine($"new version {AnalyticsHandler.instance.NewVersionAvailable}, reward rating {promotion.RwrdRatingEnabled}, reward install {promotion.RwrdInstallEnabled}");
        promotion.CPdatas.ForEach(cp => Console.WriteLine($"{cp.package}: for CP {cp.CanUseForCP()}, for reward install {cp.CanUseForRewardInstall()}"));
        SceneManager.LoadScene("Map");
        // The first pass has an empty line, so it only runs a frame and prints; the loop ends on
        // quit or at the end of input.
        for (string line = ""; line != "quit" && line != null; line = Console.ReadLine())
        {
            if (line == "esc" || line == "q")
                Engine.Frame(line == "q" ? KeyCode.Q : KeyCode.Escape);
            else if (line == "mute")
                Audio.instance.MuteButton();
            else if (line == "close" && PanelController.instance.CurrentlyIn != null)
                PanelController.instance.CurrentlyIn.Close();
            else if (line == "game" || line == "map")
                SceneManager.LoadScene(line == "game" ? "GameBbl" : "Map");
            else if (line == "bot")
            {
                StartBotTest();
                // Frames run until the active scene is LevelBuilderBbl and no coroutine is left,
                // which is when the bot's results are read.
                RunWhile(() => SceneManager.GetActiveScene().name != "LevelBuilderBbl" || Engine.Coroutines > 0);
                for (int i = 0; i < BotHandler.BotMoves.Count; i++)
                    Console.WriteLine($"game {i + 1}: moves {BotHandler.BotMoves[i]}, score {BotHandler.BotScores[i]}");
                // Cleared so that a later game load plays normally, since GameHandler.Start checks
                // this flag.
                GameHandler.BotTest = false;
            }
            Engine.Frame();
            Panel open = PanelController.instance.CurrentlyIn;
            // After the game scene is left, the instance is a destroyed object, which == null
            // counts as null, so no game fields are printed.
            GameEvents game = GameEvents.instance;
            Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, panel {(open == null ? "none" : open.name)}, mute {Audio.instance.Mute}"
                + (game == null ? "" : $", score {game.Score}, moves {game.MovesPlayed}, balls ready {GridMovement.instance.BallsReady}, game over {game.IsGameOver}"));
        }
    }

    public static void CreateMain()
    {
        SceneManager.sceneBuilders["Map"] = BuildMap;
        SceneManager.sceneBuilders["GameBbl"] = BuildGame;
        GameObject main = new GameObject("Main");
        // ProjectSelector's Awake makes Main persistent, so the two components added with it
        // survive scene loads too.
        ProjectSelector project = main.AddComponent<ProjectSelector>();
        (project.ProductName, project.BundleIdentifier, project.VersionCode) = ("Bubble Shooter", "com.program.bubbleshooter", 1);
        main.AddComponent<AnalyticsHandler>();
        main.AddComponent<CrossPromotion>();
        CreateAudio();
    }

    public static void RunWhile(Func<bool> condition)
    {
        do
            Engine.Frame();
        while (condition());
    }

    // As the level builder's bot button.
    public static void StartBotTest()
    {
        (BotHandler.BotScores, BotHandler.BotMoves, GameHandler.BotTest) = (new List<int>(), new List<int>(), true);
        // Set before the load, since GameHandler.Start reads BotTest when the game scene starts.
        SceneManager.LoadScene("GameBbl");
    }

    private static void CreateAudio()
    {
        GameObject audio = new GameObject("Audio");
        // Music goes to GameMusic; the shoot and pop sources are named like the sounds given to
        // playSound.
        audio.AddComponent<Audio>().GameMusic = Place("music", 0, audio.transform).gameObject.AddComponent<AudioSource>();
        Place("shoot", 0, audio.transform).gameObject.AddComponent<AudioSource>();
        Place("pop", 0, audio.transform).gameObject.AddComponent<AudioSource>();
    }

    private static Transform Place(string name, float x, Transform parent = null, float y = 0)
    {
        Transform place = new GameObject(name).transform;
        place.position = new Vector3(x, y, 0);
        place.SetParent(parent, false);
        return place;
    }

    private static PanelController CreatePanels(string panelName, out Panel panel)
    {
        GameObject muteButton = new GameObject("MuteButton");
        muteButton.AddComponent<Image>();
        Audio.instance.RegisterToMute(muteButton.AddComponent<Button>());
        panel = new GameObject(panelName).AddComponent<Panel>();
        panel.gameObject.SetActive(false);
        return new GameObject("Panels").AddComponent<PanelController>();
    }

    private static void BuildMap()
    {
        CreateAudio();
        CreatePanels("ExitGame", out Panel exit).ExitGame = exit;
    }

    // The grid, the player and the game handler start in this order.
    private static void BuildGame()
    {
        CreatePanels("PauseGame", out Panel pause).PauseGame = pause;
        GameObject game = new GameObject("Game");
        GameGrid grid = game.AddComponent<GameGrid>();
        (grid.Layout, grid.Rows, grid.LeftCollider, grid.RightCollider) = (Level, 10, Place("LeftWall", 0), Place("RightWall", 7));
        // Added after GameGrid so that its Start runs later: new balls take only types already on
        // the grid.
        PlayerHandler player = game.AddComponent<PlayerHandler>();
        // y = -10 × 0.866 = -8.66, one row below the last grid row at -7.794; x 3.5 is midway
        // between the walls.
        player.ShootingBallPos = Place("ShootingBallPos", 3.5f, null, -10 * GameGrid.RowHeight);
        player.WaitingBallPos = Place("WaitingBallPos", 1.5f, null, -10 * GameGrid.RowHeight);
        game.AddComponent<GameHandler>();
        GameEvents events = game.AddComponent<GameEvents>();
        (events.Level, events.Moves) = (1, 25);
        game.AddComponent<GridMovement>();
        game.AddComponent<InputHandler>();
        game.AddComponent<BotHandler>().BotGames = new GameObject("BotGames").AddComponent<Text>();
    }
}
