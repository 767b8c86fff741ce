/*
 * Keeps per-player progress for one movie episode: whether it was watched, how many pieces were
 * collected in total and last time, and whether the unlock animation was shown.
 */
using System;

public class ProfileEpisodeMoviesData
{
    public ProfileEpisodeMoviesData(string epId, bool isUnlocking)
    {
        MovieEpisodeID = epId;
        IsUnlockInProgress = isUnlocking;
        // Only IsUnlockInProgress takes its constructor argument; UnlockingStartTime is always -1
        // here, whatever isUnlocking is.
        UnlockingStartTime = -1;
        HasBeenWatched = false;
        // Both piece counters and both flags start at zero or false for a new episode.
        TotalPiecesCollected = 0;
        LastPiecesCollected = 0;
        HasShownUnlockedAnimation = false;
    }

    public string MovieEpisodeID { get; set; }

    [Obsolete("This data was used with the previous version of the episode unlock. It remains here to convert old player progress into the new system.")]
    public bool IsUnlockInProgress { get; set; }

    [Obsolete("This data was used with the previous version of the episode unlock. It remains here to convert old player progress into the new system.")]
    public long UnlockingStartTime { get; set; }

    public bool HasBeenWatched { get; set; }

    public int TotalPiecesCollected { get; set; }

    public int LastPiecesCollected { get; set; }

    public bool HasShownUnlockedAnimation { get; set; }
}
