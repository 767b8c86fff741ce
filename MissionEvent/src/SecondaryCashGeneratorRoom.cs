/// <summary>
/// A cash generator room whose cycle can always start and end.
/// </summary>
public class SecondaryCashGeneratorRoom : CashGeneratorRoomBase
{
    protected override bool canStartCGCycle()
    {
        return true;
    }

    protected override bool canEndCGCycle()
    {
        return true;
    }
}
