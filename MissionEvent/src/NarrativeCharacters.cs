using UnityEngine;

/// <summary>
/// Eleven narrative characters valued 0 to 10, with Max at 11.
/// </summary>
public enum NarrativeCharacters
{
    Nurse = 0, 
    Paramedic,
    PrWoman,
    Surgeon,
    Mentor,
    Lawyer,
    Doctor,
    Trisha,
    Ethan,
    MaskedMan, 
    MaskedManInjured,
    Max
}
