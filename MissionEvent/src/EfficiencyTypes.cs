using UnityEngine;

/// <summary>
/// Thirteen Scarpel, Laser, Antiseptic, Stitch and Pincer actions valued 0 to 12, with no Max
/// member.
/// </summary>
public enum EfficiencyTypes
{
    ScarpelBigCut = 0,
    ScarpelSmallCut,
    ScarpelRepelCut,
    LaserBigWound,
    LaserSmallWound,
    AntisepticBigWound,
    AntisepticSmallWound,
    AntisepticBigCut,
    AntisepticSmallCut,
    StitchBigCut,
    StitchSmallCut,
    PincerMoveToTray,
    PincerMoveFromTray
}
