using UnityEngine;

/// <summary>
/// Chooses All, Even or Odd places, valued 0 to 2.
/// </summary>
public enum DepartmentPlaceToUse
{
    All = 0,
    Even,
    Odd,

}
