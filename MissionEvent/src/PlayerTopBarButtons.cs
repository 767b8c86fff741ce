/// <summary>
/// The buttons of the player's top bar (currencies and research resources). MAX means none.
/// </summary>
public enum PlayerTopBarButtons
{
    SOFT_CURRENCY,
    HARD_CURRENCY,
    RESOURCE_BLOODBAG,
    RESOURCE_STETHOSCOPE,
    RESOURCE_VACCINE,
    MAX
}
