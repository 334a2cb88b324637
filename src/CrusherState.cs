/// <summary>
/// Four crusher states: open, closed, and the two moves between them.
/// </summary>
public enum CrusherState {
    OPEN,
    OPENING,
    CLOSING,
    CLOSED
}
