/*
 * Lists four audio areas, COMMON through NARRATIVE, valued 0 to 3.
 */
using UnityEngine;

public enum AudioEventAreaType
{
    COMMON = 0,
    HOSPITAL,
    SURGERY,
    NARRATIVE,
}
