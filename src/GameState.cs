/// <summary>
/// A game waits for the first tap before it is played.
/// </summary>
public enum GameState {
    WaitingToPlay,
    Playing
}
