/*
 * Department kinds, each given an explicit value from NONE (0) to MAX (16), so reordering these
 * lines leaves every number unchanged.
 */
using UnityEngine;

public enum DepartmentType
{
    NONE = 0,
    AMBULANCE_DEPT = 1,
    EXAMINATION_ROOM = 2,
    OPERATING_ROOM = 3,
    WARD = 4,
    PHARMACY = 5,
    EMPTY = 6,
    COVERED = 7,
    RECEPTION = 8,
    MRI = 9,
    BREAK_ROOM = 10 ,
    EXPANSION_FLOOR = 11,
    ICU = 12,
    CLEAN_ROOM = 13,
    EMERGENCY_ROOM = 14,
    RESEARCH_DEPT = 15,
    MAX = 16
}
