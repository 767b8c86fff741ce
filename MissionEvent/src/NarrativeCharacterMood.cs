using UnityEngine;

/// <summary>
/// Seven character moods valued 0 to 6, with Max at 7.
/// </summary>
public enum NarrativeCharacterMood
{
    Happy = 0,
    Normal,
    Sad,
    Angry,
    Surprised,
    Dark,
    Depressed,

    Max
}
