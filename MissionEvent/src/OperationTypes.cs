/// <summary>
/// Surgery kinds. A mission's Objectiveid holds one of these names for operate missions. NONE asks
/// the brief to pick any surgery; Max marks the end and means "no type".
/// </summary>
public enum OperationTypes
{
    NONE = 0,
    Stitch,
    Polyp,
    BoneFix,
    ObjectRemoval,
    Tumor,
    Brain,
    Max
}
