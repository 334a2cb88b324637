/*
 * Drives the game through its menu, level intro, play and end screens, and checks what the screens
 * show and what is saved, in quick play and in numbered levels. Each test works through the
 * GameTest helpers: Click presses a scene object by path, Text and Line read it, Log and Count
 * read the recorded output, and Control and Game reach the saved progress and the running round.
 * Most tests start a round and end it by winning, losing or dying. They then compare the end
 * screen with the stored gold, stars and highscore. Two private helpers turn the stars panel and
 * the lives bar into values the star and life tests can compare.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Line gives null for an object that is not on screen, so this counts the star images shown; a
    /// two-star result yields 2.
    /// </summary>
    private int StarsShown() => new[] { "StarOne", "StarTwo", "StarThree" }.Count(star => Line("StarsPanel/" + star) != null);

    /// <summary>
    /// Pulls the width from the lives panel description, as "126" from "width=126", and keeps it as
    /// text for comparison with strings.
    /// </summary>
    private string LivesWidth() => Regex.Match(Line("LifesPanel"), @"width=(\S+)").Groups[1].Value;

    [Fact]
    public void StartShowsTheMenuAndPlaysTheMusic()
    {
        // The menu is the first screen, so the music starts without any click.
        Assert.Contains("Music: wild_west plays", Log);
        Assert.Contains("<button>", Line("QuickPlayButton"));
        Assert.Contains("<button>", Line("Level1"));
        // On a fresh save Level 2 is locked, which shows as a button that does not respond, while
        // Level 1 is open.
        Assert.Contains("not responding", Line("Level2"));
        Assert.Equal("0", Text("TotalStarsText"));
    }

    [Fact]
    public void QuickPlayEndsOnTheDeadScreenAndPaysTheScore()
    {
        StartQuickPlay();
        // Guards the bag until 50 gold are in, then lets the rocks and bombs through.
        Play(tag => Game.score < 50 && (tag.StartsWith("Rock") || tag == "Bomb"));
        // The score is read from the dead screen, as 60 from "SCORE 60", and then checked against
        // every other place it must appear.
        int score = int.Parse(Text("DeadScoreText").Replace("SCORE ", ""));
        Assert.True(score >= 50);
        Assert.Equal(score.ToString(), Text("TotalGoldWorthText"));
        Assert.Equal("+" + score, Text("GoldEarnedText"));
        // On a fresh save the first score is also the best one.
        Assert.Equal("BEST " + score, Text("HighscoreText"));
        Assert.Equal(score, Control.GetValuta());
        // Small, medium and large golds are worth 5, 10 and 20, so 2 small, 1 medium and 2 large
        // give 10 + 10 + 40 = 60, which must equal the score.
        int[] golds = new[] { "Small", "Medium", "Large" }.Select(size => int.Parse(Text(size + "GoldCollectedText"))).ToArray();
        Assert.Equal(score, golds[0] * 5 + golds[1] * 10 + golds[2] * 20);
    }

    [Fact]
    public void LevelIntroShowsTheLevelAndThePowerUpPricesOnAFreshStart()
    {
        Click("Level1", 0.5f);
        Assert.Equal("LEVEL 1", Text("LevelText"));
        Assert.Equal("DUSTY CREEK 1", Text("LevelNameText"));
        Assert.Equal("GOAL: 50", Text("GoalText"));
        // Each of the three power-ups costs 150 gold.
        Assert.All(new[] { "PowerUpGoldPanel", "PowerUpRockPanel", "PowerUpLifePanel" }, panel => Assert.Equal("150", Text(panel)));
    }

    [Fact]
    public void PowerUpIsBoughtOnClickWhenAffordableAndStartUsesIt()
    {
        Click("Level1", 0.5f);
        // With no gold this click buys nothing.
        Click("PowerUpGoldPanel");
        Assert.Equal(0, Control.GetAmountPowerUpGold());
        Control.AddValuta(150);
        Click("PowerUpGoldPanel");
        // Exactly 150 gold buys one power-up and leaves 0.
        Assert.Equal((1, 0), (Control.GetAmountPowerUpGold(), Control.GetValuta()));
        Assert.Equal("1", Text("PowerUpGoldPanel"));
        Click("StartButton", 0.5f);
        // Starting the level spends the owned power-up and lists it among the active ones.
        Assert.Equal(0, Control.GetAmountPowerUpGold());
        Assert.Contains("[PowerUps/PowerUpGold]", Line("ActivePowerUpsPanel/ActivePowerUp(Clone)"));
    }

    [Fact]
    public void WinningLevel1KeepsItsStarsAndUnlocksLevel2()
    {
        StartLevel1();
        Win();
        Assert.Equal("LEVEL 1 COMPLETED!", Text("LevelCompletedText"));
        Assert.Equal("+50", Text("GoldRewardPanel/RewardText"));
        // The first win pays the 50 gold collected plus the 50 reward, giving 100.
        Assert.Equal(100, Control.GetValuta());
        int stars = Control.GetStarsForLevel(1);
        Assert.InRange(stars, 1, 3);
        Assert.Equal(stars, StarsShown());
        Click("MenuButton", 0.5f);
        // Back in the menu Level 2 responds, and the total stars equals this level's stars.
        Assert.DoesNotContain("not responding", Line("Level2"));
        Assert.Equal(stars.ToString(), Text("TotalStarsText"));
    }

    [Fact]
    public void LosingLevel1ShowsItFailed()
    {
        StartLevel1();
        Lose();
        Assert.Equal("LEVEL 1 FAILED", Text("FailedText"));
        // A failed level stores no stars.
        Assert.Equal(0, Control.GetStarsForLevel(1));
    }

    [Fact]
    public void RestartStartsANewGameWithAnInterstitialAfterTwoGames()
    {
        StartQuickPlay();
        Die();
        Click("DeadPanel/RestartButton", 1f);
        // Restart closes the dead screen and waits for a tap, which player.Tap gives before each
        // next death.
        Assert.Null(Line("DeadScoreText"));
        Assert.Equal("TAP TO START", Text("InstructionsText"));
        // No interstitial follows the first game; the restart after the second game brings the
        // count to 1, and the third restart adds none.
        Assert.Equal(0, Count("Ads: interstitial ad shows"));
        player.Tap();
        Die();
        Click("DeadPanel/RestartButton", 1f);
        Assert.Equal(1, Count("Ads: interstitial ad shows"));
        player.Tap();
        Die();
        Click("DeadPanel/RestartButton", 1f);
        Assert.Equal(1, Count("Ads: interstitial ad shows"));
    }

    [Fact]
    public void NextLevelShowsAnInterstitialAndOpensLevel2()
    {
        StartLevel1();
        CompleteLevel1();
        // Moving on to the next level shows an interstitial after only one game.
        Click("NextButton", 1f);
        Assert.Contains("Ads: interstitial ad shows", Log);
        Assert.Equal("LEVEL 2", Text("LevelText"));
    }

    [Fact]
    public void MenuButtonReturnsToTheMenu()
    {
        StartQuickPlay();
        Die();
        Click("DeadPanel/MenuButton", 0.5f);
        Assert.Contains("<button>", Line("QuickPlayButton"));
        Assert.Null(Line("DeadScoreText"));
        // Back in the menu the field holds no crusher, as the player's "show" command reports.
        Assert.Contains("Field: no crusher", player.Run("show"));
    }

    [Fact]
    public void VideoOnTheDeadScreenPays100GoldOnce()
    {
        StartQuickPlay();
        Die();
        Click("DeadPanel/WatchVideoButton", 0.1f);
        Assert.Equal(100, Control.GetValuta());
        Assert.Equal("100", Text("TotalGoldText"));
        // The video button disappears once used, so it pays its 100 gold one time.
        Assert.Null(Line("WatchVideoButton"));
    }

    [Fact]
    public void VideoOnAFailedLevelReplaysItWithAFreePowerUp()
    {
        StartLevel1();
        Die();
        // The button's description names the offered power-up, as "PowerUpGold" from
        // "ReplayWithPowerUpGold".
        string powerUp = Regex.Match(Line("VideoForPowerUp"), @"ReplayWith(PowerUp\w+)").Groups[1].Value;
        int[] owned = PowerUps();
        Click("VideoForPowerUp", 1f);
        Assert.Contains("Ads: rewarded video shows", Log);
        Assert.Equal("TAP TO START", Text("InstructionsText"));
        Assert.Contains("[PowerUps/" + powerUp + "]", Line("ActivePowerUp(Clone)"));
        // The free power-up takes none from those owned, and no gold is paid or spent.
        Assert.Equal(owned, PowerUps());
        Assert.Equal(0, Control.GetValuta());
    }

    /// <summary>
    /// No rock keeps 3 stars, a small rock alone or after a medium one gives 2, a large and a small
    /// give 1, and with the life power-up a medium rock still leaves 3.
    /// </summary>
    [Theory]
    [InlineData(false, new string[0], 3)]
    [InlineData(false, new[] { "RockSmall" }, 2)]
    [InlineData(false, new[] { "RockMedium", "RockSmall" }, 2)]
    [InlineData(false, new[] { "RockLarge", "RockSmall" }, 1)]
    [InlineData(true, new[] { "RockMedium" }, 3)]
    public void StarsCountTheDamageTaken(bool lifePowerUp, string[] rocks, int stars)
    {
        // Adds one life power-up to the save, so the row that uses it does not need gold.
        Control.UnlockProductWithId(GameControl.ID_POWER_UP_LIFE);
        Click("Level1", 0.5f);
        if (lifePowerUp)
        {
            Click("PowerUpLifePanel");
        }
        Click("StartButton", 0.5f);
        player.Tap();
        foreach (string rock in rocks)
        {
            // Rocks go straight to the game, one per entry, before the goal is reached.
            Game.OnRockCollected(rock);
        }
        CompleteLevel1();
        Assert.Equal(stars, Control.GetStarsForLevel(1));
        Assert.Equal(stars, StarsShown());
    }

    [Fact]
    public void LivesNeverExceedTheMaximum()
    {
        StartQuickPlay();
        Assert.Equal("126", LivesWidth());
        Game.OnLifeCollected();
        // The width steps by 42 per life, from 126 to 168.
        Assert.Equal("168", LivesWidth());
        Game.OnLifeCollected();
        Game.OnLifeCollected();
        // Two more lives raise the width only one step, to 210, so the bar stops there.
        Assert.Equal("210", LivesWidth());
    }

    [Fact]
    public void ScoreStopsAtTheGoal()
    {
        StartLevel1();
        Game.OnGoldCollected("GoldLarge");
        Game.OnGoldCollected("GoldLarge");
        Game.OnGoldCollected("GoldLarge");
        // Three large golds add 60, but the score stops at the goal of 50.
        Assert.Equal("50/50", Text("ScoreText"));
        // A gold caught in the same step as the one that reached the goal ends the level no second time.
        Game.OnGoldCollected("GoldLarge");
        Wait(3f);
        // The level pays once: 50 collected plus the 50 reward make 100, and one game is counted.
        Assert.Equal((100, 1), (Control.GetValuta(), Game.gamesPlayed));
    }

    [Fact]
    public void DropsCaughtInTheStepThatEndsTheGameEndItOnce()
    {
        StartQuickPlay();
        Game.OnGoldCollected("GoldLarge");
        Game.OnBombCollected();
        Game.OnRockCollected("RockLarge");
        Game.OnBombCollected();
        Wait(3f);
        // Only the first large gold's 20 is paid, and the later rock and bomb add neither a game
        // nor a second game over sound.
        Assert.Equal((20, 1), (Control.GetValuta(), Game.gamesPlayed));
        Assert.Equal(1, Count("Sound: game_over"));
    }

    [Fact]
    public void LevelRewardIsPaidOnlyTheFirstTime()
    {
        StartLevel1();
        CompleteLevel1();
        // Restart from the completed panel goes back to the intro, so Start and a tap are needed
        // again.
        Click("LevelCompletedPanel/InfoPanel/RestartButton", 1f);
        Click("StartButton", 0.5f);
        player.Tap();
        CompleteLevel1();
        Assert.Null(Line("GoldRewardPanel/RewardText"));
        Assert.Equal("+50", Text("GoldEarnedText"));
        // The 100 from the first win plus the 50 collected the second time give 150.
        Assert.Equal(150, Control.GetValuta());
    }

    [Fact]
    public void LastLevelOffersNoNextLevel()
    {
        // Marking level 74 complete opens level 75; the menu callback rebuilds the level buttons
        // from the save.
        Control.LevelCompletedWithStars(74, 1);
        Managers.GetComponent<MenuManager>().OnCanvasOpened();
        Click("Level75", 0.5f);
        Click("StartButton", 0.5f);
        player.Tap();
        // Forty large golds at 20 each add 800, and the completed screen below shows that this
        // passes level 75's goal.
        for (int i = 0; i < 40; i++)
        {
            Game.OnGoldCollected("GoldLarge");
        }
        Wait(3f);
        Assert.Equal("LEVEL 75 COMPLETED!", Text("LevelCompletedText"));
        // With no level after 75, the Next button is absent and Restart remains.
        Assert.Null(Line("NextButton"));
        Assert.NotNull(Line("LevelCompletedPanel/InfoPanel/RestartButton"));
    }
}
