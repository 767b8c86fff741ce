/*
 * Serialized list of operation tools, named as those to disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToolsForOperationConfiguration : MonoBehaviour
{
    public List<OperationToolEntries> ToolsToDisableInOperation;
}
