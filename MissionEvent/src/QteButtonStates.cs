/// <summary>
/// Phases of a QTE button: waiting, the circle shrinking, the window where a tap hits, finished.
/// </summary>
public enum QteButtonStates
{
    Idle = 0,
    ReduceCircle,
    ClickTime,
    End
}
