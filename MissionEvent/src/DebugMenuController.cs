/// <summary>
/// Debug settings: SpeedModifier scales every room cycle length (1 = normal speed).
/// </summary>
public static class DebugMenuController
{
    public static float SpeedModifier = 1f;
}
