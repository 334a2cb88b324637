using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh world per test, saves in a fresh folder, the console captured, and a bot that plays.
public abstract class GameTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    protected readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    protected Program player;

    protected GameTest()
    {
        Console.SetOut(output);
        UnityEngine.Purchasing.StandInStore.paid.Clear();
        player = new Program(folder);
        UnityEngine.Random.InitState(7);
    }

    // A script's exception is only logged by the engine, so it fails the test here.
    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(folder, true);
        Assert.DoesNotContain("Exception:", Log);
    }

    protected static GameControl Control => GameControl.gameControl;
    protected static GameObject Managers => World.Roots.First(root => root.name == "Managers");
    protected static GameManager Game => Managers.GetComponent<GameManager>();
    protected static int[] PowerUps() =>
        new[] { Control.GetAmountPowerUpGold(), Control.GetAmountPowerUpRock(), Control.GetAmountPowerUpLife() };

    // What was printed so far; Clear() forgets it.
    protected string Log => output.ToString();
    protected void Clear() => output.GetStringBuilder().Clear();
    protected int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    // The app is closed and started again on the same saves.
    protected void Reopen()
    {
        player.Quit();
        Clear();
        player = new Program(folder);
    }

    protected void Wait(float seconds) => player.Run("wait " + seconds);

    protected void Click(string path, float wait = 0f)
    {
        Assert.StartsWith("clicked", player.Run("click " + path));
        Wait(wait);
    }

    // The screen line of the active object whose path ends with path, or null.
    protected string Line(string path) =>
        player.Run("show").Split('\n').FirstOrDefault(line => ("/" + line.Split("  ")[0]).EndsWith("/" + path));

    // The first text on that line.
    protected string Text(string path)
    {
        string line = Line(path);
        Assert.True(line != null, path + " is not on the screen");
        return Regex.Match(line, "\"(.*?)\"").Groups[1].Value;
    }

    protected void StartQuickPlay()
    {
        Click("QuickPlayButton");
        player.Tap();
    }

    protected void StartLevel1()
    {
        Click("Level1", 0.5f);
        Click("StartButton", 0.5f);
        player.Tap();
    }

    // Ends the game at once; waits until the end screen is ready.
    protected void Die()
    {
        Game.OnBombCollected();
        Wait(3f);
    }

    // Three large golds reach level 1's goal of 50.
    protected void CompleteLevel1()
    {
        for (int i = 0; i < 3; i++)
        {
            Game.OnGoldCollected("GoldLarge");
        }
        Wait(3f);
    }

    // Plays until the game ends: taps when a drop to crush will be between the jaws and no drop to keep.
    protected void Play(Func<string, bool> crush, int maxFrames = 60 * 120)
    {
        for (int frame = 0; frame < maxFrames && Time.timeScale > 0f; frame++)
        {
            var drops = World.Roots.Where(root => root.activeInHierarchy && root.GetComponent<DropBehaviour>() != null)
                .Select(drop => (drop.tag, y: drop.transform.position.y, v: drop.GetComponent<Rigidbody2D>().velocity.y)).ToList();
            // The jaws meet about 6 frames after the press and are open again about 8 frames later.
            bool Between((string tag, float y, float v) drop, int from, int to, float margin) =>
                drop.y + drop.v * to / 60f < CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_UNDER + margin
                && drop.y + drop.v * from / 60f > CrusherBehaviour.CRUSH_ROCKS_BETWEEN_Y_POSITIONS_ABOVE - margin;
            bool wanted = drops.Any(drop => crush(drop.tag) && Between(drop, 6, 6, -0.1f));
            bool spared = drops.All(drop => crush(drop.tag) || !Between(drop, 0, 16, 0.2f));
            bool lastChance = drops.Any(drop => drop.tag == "Bomb" && crush("Bomb") && Between(drop, 6, 6, -0.1f) && !Between(drop, 10, 10, 0f));
            if (wanted && (spared || lastChance))
            {
                player.Tap();
            }
            else
            {
                World.RunFrame();
            }
        }
        Assert.Equal(0f, Time.timeScale);
        Wait(3f);
    }

    protected void Win() => Play(tag => tag.StartsWith("Rock") || tag == "Bomb");
    protected void Lose() => Play(tag => tag.StartsWith("Gold") || tag == "Life");
}
