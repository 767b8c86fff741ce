using UnityEngine;

/// <summary>
/// Outcome conditions on the last operation; Max is 2, the member count.
/// </summary>
public enum ConditionTypes
{
    FailedLastOperation = 0,
    SucceedLastOperation,
    Max
}
