/*
 * Checks the settings, social, leaderboard, share, save and sound services from the outside. Each
 * test clicks buttons by path and reads the results back from the recorded log, the saved state on
 * Control and the text on screen. Reopen restarts the game on the same save, so tests that call it
 * show which settings and rewards persist. The last two tests filter the sound lines from the log
 * to check each effect's volume, and that nothing is written while sound is muted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
    /// <summary>
    /// Each row pairs a settings button with the page it opens.
    /// </summary>
    [Theory]
    [InlineData("InstagramButton", "https://www.instagram.com/samplemakers")]
    [InlineData("FacebookButton", "https://www.facebook.com/SampleMakers")]
    [InlineData("TwitterButton", "https://twitter.com/SampleMakers")]
    public void SocialButtonOpensItsPageAndPays200GoldOnce(string button, string url)
    {
        Click("SettingsButton", 0.5f);
        // The unclaimed reward shows on the button as "+200".
        Assert.Contains("\"+200\"", Line(button));
        Click(button);
        Click(button);
        // Two clicks open the page twice but pay 200 only once.
        Assert.Equal(2, Count("Open URL: " + url));
        Assert.Equal(200, Control.GetValuta());
        Reopen();
        Click("SettingsButton", 0.5f);
        // After a reopen the label is gone and another click pays nothing, so the claim is saved.
        Assert.DoesNotContain("+200", Line(button));
        Click(button);
        Assert.Equal(200, Control.GetValuta());
    }

    [Fact]
    public void MusicAndSoundTogglesKeepTheMute()
    {
        Click("SettingsButton", 0.5f);
        Click("MusicToggle");
        Click("SoundToggle");
        // Muting the music stops the current track at once.
        Assert.Contains("Music: wild_west stops", Log);
        Reopen();
        // After the reopen the mute comes from the save, and the music never starts.
        Assert.DoesNotContain("Music: wild_west plays", Log);
        Assert.True(AudioManager.instance.IsMusicMuted() && AudioManager.instance.IsSoundMuted());
        Click("SettingsButton", 0.5f);
        Assert.Contains("<toggle off>", Line("MusicToggle"));
        Assert.Contains("<toggle off>", Line("SoundToggle"));
        Click("MusicToggle");
        // Unmuting starts the music again.
        Assert.Contains("Music: wild_west plays", Log);
    }

    [Fact]
    public void LeaderboardKeepsTheBestQuickPlayScore()
    {
        Click("LeaderboardButton");
        Assert.Contains(": no scores yet", Log);
        StartQuickPlay();
        Game.OnGoldCollected("GoldLarge");
        Game.OnGoldCollected("GoldLarge");
        Die();
        Click("DeadPanel/RestartButton", 1f);
        player.Tap();
        Game.OnGoldCollected("GoldSmall");
        Die();
        // The first game scores 40 and the second 5, so the best stays 40, and only 40 reaches the
        // leaderboard.
        Assert.Equal("BEST 40", Text("HighscoreText"));
        Click("DeadPanel/LeaderboardButton");
        Assert.Contains(": best 40", Log);
        Assert.DoesNotContain("Score 5", Log);
    }

    /// <summary>
    /// Three large golds make 60 and complete level 1 with its goal of 50; one large gold and a
    /// bomb end the round at 20, in quick play or as a failed level.
    /// </summary>
    [Theory]
    [InlineData(true, 1, "I just scored 20 points in 'Gold Crush'! Can you do better?")]
    [InlineData(false, 3, "I just completed level 1 in 'Gold Crush'!")]
    [InlineData(false, 1, "I just scored 20 points in level 1 of 'Gold Crush'! Can you do better?")]
    public void ShareSendsTheTextForTheModeAfterAskingThePermissionOnce(bool quickPlay, int largeGolds, string text)
    {
        if (quickPlay)
        {
            StartQuickPlay();
        }
        else
        {
            StartLevel1();
        }
        for (int i = 0; i < largeGolds; i++)
        {
            Game.OnGoldCollected("GoldLarge");
        }
        // Fewer than three large golds need a bomb to end the round.
        if (largeGolds < 3)
        {
            Game.OnBombCollected();
        }
        Wait(3f);
        Click("ShareButton");
        Click("ShareButton");
        // The storage permission is asked on the first share only, while both shares send the text
        // through a chooser.
        Assert.Equal(1, Count("Android: permission requested: android.permission.WRITE_EXTERNAL_STORAGE"));
        Assert.Equal(2, Count("EXTRA_TEXT=" + text + " (chooser"));
    }

    [Fact]
    public void ProgressSurvivesAQuitAndANewStart()
    {
        Control.AddValuta(500);
        Control.UnlockProductWithId("crusher3");
        Control.SelectProductWithId("crusher3");
        Control.SetHighscore(77);
        Control.LevelCompletedWithStars(1, 2);
        Control.UnlockProductWithId(GameControl.ID_POWER_UP_LIFE);
        Control.UnlockProductWithId(GameControl.ID_POWER_UP_LIFE);
        int[] owned = PowerUps();
        Click("SettingsButton", 0.5f);
        Click("MusicToggle");
        // Reopen restarts on the same save, and every value set above, the music mute included,
        // must come back.
        Reopen();
        Assert.Equal((500, 77, 2), (Control.GetValuta(), Control.GetHighscore(), Control.GetStarsForLevel(1)));
        Assert.True(Control.IsProductWithIdUnlocked("crusher3"));
        Assert.Equal("crusher3", Control.selectedCrusher.GetProductId());
        Assert.Equal(owned, PowerUps());
        Assert.Equal("2", Text("TotalStarsText"));
        // Two stars on level 1 also leave level 2 unlocked.
        Assert.DoesNotContain("not responding", Line("Level2"));
        Assert.DoesNotContain("Music: wild_west plays", Log);
    }

    [Fact]
    public void ASecondGameControlIsDestroyedAndTheFirstStays()
    {
        GameControl first = Control;
        GameObject second = new GameObject("GameControl");
        second.AddComponent<GameControl>();
        // The wait lets the second component start; second == null then uses Unity's comparison
        // for destroyed objects.
        Wait(0.1f);
        Assert.Same(first, Control);
        Assert.True(Control != null);
        Assert.True(second == null);
    }

    [Fact]
    public void EffectsPlayAtTheirVolumes()
    {
        StartQuickPlay();
        Clear();
        Game.OnGoldCollected("GoldSmall");
        Game.OnGoldCollected("GoldMedium");
        Game.OnGoldCollected("GoldLarge");
        Game.OnRockCollected("RockSmall");
        Game.OnLifeCollected();
        Game.OnBombCollected();
        // Volumes follow the drop: small gold and rock 0.38, medium 0.56, large gold and life
        // 0.75, and the bomb's explosion and the game over it causes play at 1.
        Assert.Equal(new[] {
            "Sound: collect_gold (volume 0.38)", "Sound: collect_gold (volume 0.56)", "Sound: collect_gold (volume 0.75)",
            "Sound: collect_rock (volume 0.38)", "Sound: collect_life (volume 0.75)",
            "Sound: explosion (volume 1)", "Sound: game_over (volume 1)" }, Log.Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("Sound:")));
    }

    [Fact]
    public void NoEffectsPlayWhenTheSoundIsOff()
    {
        Click("SettingsButton", 0.5f);
        Click("SoundToggle");
        Click("SettingsPanel/CloseButton", 0.5f);
        StartQuickPlay();
        Game.OnGoldCollected("GoldLarge");
        Die();
        // With sound off, the gold, the death and the game over write no Sound line.
        Assert.DoesNotContain("Sound:", Log);
    }
}
