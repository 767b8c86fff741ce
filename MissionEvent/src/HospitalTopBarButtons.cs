using UnityEngine;

/// <summary>
/// Hospital top bar buttons valued 0 to 13, with MAX at 14, which equals their count.
/// </summary>
public enum HospitalTopBarButtons
{
    DEPARTMENTS = 0,
    NARRATIVE,
    OPERATIONS,
    SOCIAL,
    MISSIONS,
    SHOP,
    CANCEL,
    INFO,
    STAFFCOLLECTION,
    EPISODECOLLECTION,
    EDITMODE,
    SPECIALOFFERIAP,
    RESEARCH,
    POPUPOFFER,
    MAX
}
