/*
 * Declares an empty Unity property attribute that carries no data.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
    public EnumFlagAttribute()
    {
    }
}
