/// <summary>
/// Setup, sign-in and its status, and a leaderboard for scores.
/// </summary>
public interface IGameService {
    void Initialize();
    void SignIn();
    bool IsSignedIn();
    void OpenLeaderbord();
    void RegisterScore(int score);
}
