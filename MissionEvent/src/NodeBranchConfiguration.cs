/*
 * Bit flags for the directions a node's branches take, combined with |; for example, Right | Top
 * is 2 + 128 = 130.
 */
using System;

[Flags]
public enum NodeBranchConfiguration
{
    /// <summary>
    /// Values start at 1 &lt;&lt; 1 = 2, so bit 0 (value 1) matches no member.
    /// </summary>
    Right =		        1 << 1,
    TopRight =          1 << 2,
    BottomRight =       1 << 3,     
    Left =              1 << 4,     
    TopLeft =           1 << 5,     
    BottomLeft =        1 << 6,     
    Top =               1 << 7,     
    Bottom =            1 << 8,     

    None =              0, 
}
