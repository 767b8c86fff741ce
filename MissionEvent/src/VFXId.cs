/// <summary>
/// Effects of the VFX pool. A scene's pool holds one template per id (VFX.vfxId); the pool keeps
/// lists for the ids 0 to 10. Unassigned stands for "no effect" (a tool without one).
/// </summary>
public enum VFXId
{
    Unassigned,
    ToolApplicatorHealing,
    SoftCurrency,
    HardCurrency
}
