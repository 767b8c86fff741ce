/// <summary>
/// Phases of a quick-time-event block, in the order they run.
/// </summary>
public enum QteStates
{
    FadeIn = 0,
    Countdown,
    Playing,
    FadeOut,
    Stopped
}
