/// <summary>
/// Phases of a QTE slider: waiting, the sliding window, then finished.
/// </summary>
public enum QteSliderStates
{
    Idle = 0,
    SlideTime,
    End
}
