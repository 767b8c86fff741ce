/*
 * Holds tray position transforms assigned in the Inspector.
 */
using UnityEngine;

public class TrayConfiguration : MonoBehaviour
{
    public Transform[] TrayPositions;
}
