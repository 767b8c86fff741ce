/*
 * Two-way comparison choice, with Over at 0 and Less at 1.
 */
using UnityEngine;

public enum ConditionDirection
{
    Over = 0,
    Less,
}
