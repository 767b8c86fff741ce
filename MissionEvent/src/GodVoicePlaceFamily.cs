using UnityEngine;

/// <summary>
/// Two place families: Departments (0) and Menus (1).
/// </summary>
public enum GodVoicePlaceFamily
{
    Departments = 0,
    Menus,
}
