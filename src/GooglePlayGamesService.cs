/*
 * Backs the game-service interface with Google Play Games: Initialize activates the platform,
 * SignIn authenticates the local user, and RegisterScore and OpenLeaderbord both use one fixed
 * leaderboard id. Sign-in and score reports answer through callbacks that only log the outcome, so
 * IsSignedIn is the only way a caller can see whether sign-in worked.
 */
using GooglePlayGames;
using UnityEngine;

public class GooglePlayGamesService : IGameService {
    private const string LEADERBOARD_ID = "CgkI_quick_play_highscores";

    public void Initialize() {
        PlayGamesPlatform.Activate();
    }
    public void SignIn() {
        PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {
            Debug.Log("Google Play Games sign-in " + (success ? "succeeded" : "failed"));
        });
    }
    public bool IsSignedIn() {
        return PlayGamesPlatform.Instance.localUser.authenticated;
    }
    public void OpenLeaderbord() {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_ID);
    }
    /// <summary>
    /// The service keeps only the best score per player, so reporting a lower one is harmless.
    /// </summary>
    public void RegisterScore(int score) {
        PlayGamesPlatform.Instance.ReportScore(score, LEADERBOARD_ID, (bool success) => {
            Debug.Log("Score " + score + (success ? " registered" : " not registered"));
        });
    }
}
