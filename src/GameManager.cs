/*
 * Runs one round of play, either quick play or a numbered level. StartQuickPlay, or LevelSelected
 * followed by StartLevel, resets lifes, prepares RockSpawnManager and spawns the crusher and bag
 * chosen in GameControl. OnWaitingToPlay then holds the round until a click and switches to
 * Playing. Collected items arrive through the On...Collected methods, which change score and lifes
 * and end the round through LevelFinished or GameOver; these pay currency, record stars or the
 * highscore and pass results to GameUIManager. RestartGame and PlayNextLevel clear the round
 * through DestroyLevelWithDelay before the next one is set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {

    public const int AD_PER_GAMES = 2;

    /// <summary>
    /// Indexed by the selected crusher's GetPrefabPosition, so the array order must match those
    /// positions; bagPrefabs works the same way for bags.
    /// </summary>
    [SerializeField]
    private GameObject[] crusherPrefabs;

    [SerializeField]
    private GameObject[] bagPrefabs;

    private GameUIManager gameUiManager;

    private GameObject crusherObj;
    private GameObject bagObj;

    public IGameService gameService;

    private int smallGoldCollected;
    private int mediumGoldCollected;
    private int largeGoldCollected;
    public int score;
    /// <summary>
    /// Float because rock damage can be fractional. SubstractLifes floors it at 0 and AddLifes caps
    /// it at currentLevel.MaxLifes.
    /// </summary>
    private float lifes;
    /// <summary>
    /// Total damage this round, which LevelFinished uses to grade stars.
    /// </summary>
    private float dmgTaken;

    public int gamesPlayed;

    private bool isQuickPlay;

    private Level currentLevel;
    private LevelSetup currentLevelSetup;

    /// <summary>
    /// Only OnWaitingToPlay sets Playing, and only the two end coroutines set Ended. Their opening
    /// check therefore lets a round end once, and items collected while waiting to start cannot end
    /// it.
    /// </summary>
    private GameState gameState;

    // Use this for initialization
    void Start () {
        gameUiManager = GetComponent<GameUIManager>();
        // gameService is later used to submit a beaten quick-play highscore.
        gameService = new GooglePlayGamesService();
        gameService.Initialize();
        gameService.SignIn();
    }

    public bool IsQuickPlay() {
        return isQuickPlay;
    }

    public GameState GetGameState() {
        return gameState;
    }

    public int GetCurrentLevelNr() {
        return currentLevel.LevelNr;
    }

    public bool LevelSuccess() {
        return score >= currentLevel.Goal;
    }

    public void StartQuickPlay() {
        isQuickPlay = true;
        // Quick play uses a fixed level with every power-up off, and
        // LevelsManager.QUICK_PLAY_LEVEL_NR selects that level.
        currentLevel = new LevelsManager().GetLevel(LevelsManager.QUICK_PLAY_LEVEL_NR);
        currentLevelSetup = new LevelSetup(false, false, false);

        lifes = currentLevel.StartLifes;
        gameUiManager.UpdateLifes(lifes);
        gameUiManager.UpdateScore(score, 0);

        GetComponent<RockSpawnManager>().InitRockSpawner(currentLevel, currentLevelSetup);

        CreateCrusherAndBag();

        StartCoroutine(OnWaitingToPlay());
        gameUiManager.OnShowWaitingToPlay(null);
    }

    /// <summary>
    /// Only loads the level and shows the setup screen; play begins when StartLevel receives the
    /// chosen LevelSetup.
    /// </summary>
    public void LevelSelected(int level) {
        isQuickPlay = false;
        InitializeLevel(level);
        gameUiManager.ShowLevelSetup(currentLevel);
    }

    public void StartLevel(LevelSetup levelSetup) {
        currentLevelSetup = levelSetup;

        // Power-ups are taken from the saved stock unless the setup makes them free.
        if (!currentLevelSetup.FreePowerUpsActive) {
            if (currentLevelSetup.PowerUpOneActivated) {
                GameControl.gameControl.PowerUpGoldUsed();
            }

            if (currentLevelSetup.PowerUpTwoActivated) {
                GameControl.gameControl.PowerUpRockUsed();
            }

            if (currentLevelSetup.PowerUpThreeActivated) {
                GameControl.gameControl.PowerUpLifeUsed();
            }
        }

        lifes = currentLevel.StartLifes;

        // Lifes must be reset first so that this bonus adds to StartLifes: with StartLifes 3 and
        // MaxLifes 5 the round starts with 4. LevelFinished later subtracts this life from
        // dmgTaken.
        if (currentLevelSetup.PowerUpThreeActivated) {
            AddLifes(1);
        }

        gameUiManager.UpdateLifes(lifes);
        gameUiManager.UpdateScore(score, currentLevel.Goal);

        GetComponent<RockSpawnManager>().InitRockSpawner(currentLevel, currentLevelSetup);
        CreateCrusherAndBag();

        StartCoroutine(OnWaitingToPlay());
        gameUiManager.OnShowWaitingToPlay(currentLevelSetup);
    }

    public void InitializeLevel(int level) {
        currentLevel = new LevelsManager().GetLevel(level);
    }

    /// <summary>
    /// In a level, the score is capped at the goal, and reaching the goal starts LevelFinished. For
    /// example, with score 90 and goal 100, a nugget worth 50 gives 100, not 140. Quick play has no
    /// cap. An unknown tag adds nothing but still plays the sound at pitch 0.
    /// </summary>
    public void OnGoldCollected(string sizeTag) {
        int amount = 0;
        float pitch = 0f;
        if (string.Equals(sizeTag, "GoldSmall")) {
            smallGoldCollected++;
            amount = currentLevel.WorthSmallGold;
            pitch = 0.5f;
        } else if (string.Equals(sizeTag, "GoldMedium")) {
            mediumGoldCollected++;
            amount = currentLevel.WorthMediumGold;
            pitch = 0.75f;
        } else if (string.Equals(sizeTag, "GoldLarge")) {
            largeGoldCollected++;
            amount = currentLevel.WorthLargeGold;
            pitch = 1f;
        }
        AudioManager.instance.PlaySound("collect_gold", pitch);
        score += amount;

        if(!isQuickPlay && score > currentLevel.Goal) {
            score = currentLevel.Goal;
        }
        gameUiManager.UpdateScore(score, currentLevel.Goal);

        if (!isQuickPlay && score >= currentLevel.Goal) {
            StartCoroutine(LevelFinished());
        }
    }

    /// <summary>
    /// An unknown tag deals 0 damage but still plays the sound and refreshes the lifes display.
    /// </summary>
    public void OnRockCollected(string sizeTag) {
        float dmg = 0.0f;
        float pitch = 0f;
        if (string.Equals(sizeTag, "RockSmall")) {
            dmg = currentLevel.DamageSmallRock;
            pitch = 0.5f;
        } else if (string.Equals(sizeTag, "RockMedium")) {
            dmg = currentLevel.DamageMediumRock;
            pitch = 0.75f;
        } else if (string.Equals(sizeTag, "RockLarge")) {
            dmg = currentLevel.DamageLargeRock;
            pitch = 1f;
        }
        AudioManager.instance.PlaySound("collect_rock", pitch);
        SubstractLifes(dmg);
        gameUiManager.UpdateLifes(lifes);
    }

    public void OnBombCollected() {
        AudioManager.instance.PlaySound("explosion");
        InstantDeath();
    }

    public void OnLifeCollected() {
        AudioManager.instance.PlaySound("collect_life");
        AddLifes(1);
    }

    /// <summary>
    /// The full amount goes into dmgTaken even when it takes lifes below 0.
    /// </summary>
    private void SubstractLifes(float amount) {
        dmgTaken += amount;
        lifes -= amount;
        if (lifes <= 0) {
            lifes = 0;
            StartCoroutine(GameOver());
        }
    }

    /// <summary>
    /// Ends the round whatever lifes remain; dmgTaken is left unchanged.
    /// </summary>
    private void InstantDeath() {
        lifes = 0;
        StartCoroutine(GameOver());
        gameUiManager.UpdateLifes(lifes);
    }

    private void AddLifes(float amount) {
        lifes += amount;
        if(lifes > currentLevel.MaxLifes) {
            lifes = currentLevel.MaxLifes;
        }
        gameUiManager.UpdateLifes(lifes);
    }

    /// <summary>
    /// Stops time and pays the score as currency. The level reward is added only when no stars are
    /// recorded yet, and it is decided before LevelCompletedWithStars records them. After a 0.4 s
    /// real-time wait, which timeScale 0 does not delay, stars start at 3, drop one for any damage
    /// and another for damage above half of StartLifes. With StartLifes 4, taking 1.5 gives 2 stars
    /// and taking 3 gives 1.
    /// </summary>
    private IEnumerator LevelFinished() {
        // Drops collected in the same step as the one that ended the game don't end it again.
        if (gameState != GameState.Playing) {
            yield break;
        }
        gameState = GameState.Ended;
        Time.timeScale = 0f;
        gamesPlayed++;

        int reward = 0;
        if(GameControl.gameControl.GetStarsForLevel(currentLevel.LevelNr) == 0) {
            reward = currentLevel.LevelReward;
        }
        GameControl.gameControl.AddValuta(score);
        GameControl.gameControl.AddValuta(reward);

        yield return new WaitForSecondsRealtime(0.4f);

        int stars = 3;
        if (currentLevelSetup.PowerUpThreeActivated) {
            dmgTaken -= 1;
        }

        if (dmgTaken > 0) {
            stars--;
        }
        if (dmgTaken > (currentLevel.StartLifes/2f)) {
            stars--;
        }

        GameControl.gameControl.LevelCompletedWithStars(currentLevel.LevelNr, stars);

        StartCoroutine(gameUiManager.OnLevelCompleted(currentLevel.LevelNr, true, stars, score, reward));
    }

    /// <summary>
    /// Quick play stores and submits the score only when it beats the highscore. A lost level shows
    /// the completion screen with success false, no stars and no reward. In both modes the score is
    /// still paid as currency.
    /// </summary>
    private IEnumerator GameOver() {
        if (gameState != GameState.Playing) {
            yield break;
        }
        gameState = GameState.Ended;
        AudioManager.instance.PlaySound("game_over");
        Time.timeScale = 0f;
        gamesPlayed++;
        if (isQuickPlay && score > GameControl.gameControl.GetHighscore()) {
            GameControl.gameControl.SetHighscore(score);
            gameService.RegisterScore(score);
        }
        GameControl.gameControl.AddValuta(score);

        yield return new WaitForSecondsRealtime(0.4f);

        if (isQuickPlay) {
            gameUiManager.OnShowDead(score, smallGoldCollected, mediumGoldCollected, largeGoldCollected, currentLevel.WorthSmallGold, currentLevel.WorthMediumGold, currentLevel.WorthLargeGold);
        } else {
            StartCoroutine(gameUiManager.OnLevelCompleted(currentLevel.LevelNr, false, 0, score, 0));
        }
    }

    public IEnumerator PlayNextLevel() {
        yield return StartCoroutine(DestroyLevelWithDelay());

        // When no next level exists (GetLevel gives null), the board is cleared and nothing new is
        // selected.
        Level nextLevel = new LevelsManager().GetLevel(currentLevel.LevelNr + 1);
        if (nextLevel != null) {
            LevelSelected(currentLevel.LevelNr + 1);
        }
    }

    //Restarts the game by the same setup, if null the level setup is shown!
    public void RestartGame(LevelSetup setup) {
        StartCoroutine(RestartGameWithDelay(setup));
    }

    private IEnumerator RestartGameWithDelay(LevelSetup setup) {
        yield return StartCoroutine(DestroyLevelWithDelay());

        if (isQuickPlay) {
            StartQuickPlay();
        } else {
            // A null setup goes back to the setup screen; otherwise the same power-up choice is
            // applied again, taking from stock again.
            if (setup == null) {
                LevelSelected(currentLevel.LevelNr);
            } else {
                StartLevel(setup);
            }
        }
    }

    /// <summary>
    /// Hides the result panel for the current mode, waits for the spawns to reset, then clears
    /// counters and player objects; every new round relies on this cleanup.
    /// </summary>
    private IEnumerator DestroyLevelWithDelay() {
        if (isQuickPlay) {
            yield return StartCoroutine(gameUiManager.OnHideDead());
        } else {
            yield return StartCoroutine(gameUiManager.OnHideLevelCompleted());
        }

        yield return StartCoroutine(GetComponent<RockSpawnManager>().ResetSpawns());

        ResetScores();
    }

    private void ResetScores() {
        score = 0;
        gameUiManager.UpdateScore(score, 0);
        // A new round sets lifes again from StartLifes.
        lifes = 0;
        dmgTaken = 0;
        smallGoldCollected = 0;
        mediumGoldCollected = 0;
        largeGoldCollected = 0;

        Destroy(crusherObj);
        Destroy(bagObj);
    }

    /// <summary>
    /// Same cleanup as DestroyLevelWithDelay, but without the panel animations or waits.
    /// </summary>
    public void DestroyLevelInstantly() {
        GetComponent<RockSpawnManager>().DestroyAllSpawnsInstantly();
        ResetScores();
    }

    private IEnumerator OnWaitingToPlay() {
        // Waits for a left click made while no loading circle is shown. Time scale returns to 1
        // only here, after the end coroutines set it to 0.
        yield return new WaitWhile(() => !Input.GetMouseButtonDown(0) || GetComponent<CanvasManager>().IsLoadingCircleShowing());

        gameState = GameState.Playing;

        Time.timeScale = 1f;
        gameUiManager.OnShowPlaying();
    }

    /// <summary>
    /// The crusher receives the RockSpawnManager and the bag receives this manager.
    /// </summary>
    private void CreateCrusherAndBag() {
        crusherObj = Instantiate(crusherPrefabs[GameControl.gameControl.selectedCrusher.GetPrefabPosition()]);
        crusherObj.GetComponent<CrusherBehaviour>().InitializeRockSpawnManager(GetComponent<RockSpawnManager>());

        bagObj = Instantiate(bagPrefabs[GameControl.gameControl.selectedBag.GetPrefabPosition()]);
        bagObj.GetComponent<BagBehaviour>().InitializeGameManager(this);
    }
}
