/// <summary>
/// A game waits for the first tap before it is played, and has ended once it is won or lost.
/// </summary>
public enum GameState {
    WaitingToPlay,
    Playing,
    Ended
}
