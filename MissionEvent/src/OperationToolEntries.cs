/// <summary>
/// Surgery tools, in the order of the HUD tool buttons (OperationHudLogic indexes its lists by
/// value). MAX means no tool is selected.
/// </summary>
public enum OperationToolEntries
{
    NEEDLE_THREAD = 0,
    LASER,
    APPLICATOR,
    SCALPEL,
    SUCTION,
    FORCEPS,
    MAX
}
