namespace MissionEvent
{
    /// <summary>
    /// A milestone reward of the mission event: not reached yet, reached but not claimed, claimed.
    /// </summary>
    public enum EventRewardState
    {
        NotEarned,
        NotClaimed,
        Claimed
    }
}
