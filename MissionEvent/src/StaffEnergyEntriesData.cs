/*
 * Holds one serializable pair of a string id and a float amount, each kept in a Unity-serialized
 * private field behind a pass-through property.
 */
using System;

[System.Serializable]
public class StaffEnergyEntriesData
{
    [UnityEngine.SerializeField]
    private string energyconfigurationid;
    public string Energyconfigurationid { get { return energyconfigurationid; } set { this.energyconfigurationid = value; } }
    [UnityEngine.SerializeField]
    private float energyconfigurationamount;
    public float Energyconfigurationamount { get { return energyconfigurationamount; } set { this.energyconfigurationamount = value; } }
}
