/*
 * Holds one serializable training card record. It has a string id, a TrainingItemTypes and a
 * StaffRank value, an integer amount, image asset and bundle strings, and a boolean flag. Each
 * value is kept in a Unity-serialized private field behind a property that passes it through
 * unchanged.
 */
using System;

[System.Serializable]
public class TrainingCardEntriesData
{
    [UnityEngine.SerializeField]
    private string trainingcardid;
    public string Trainingcardid { get { return trainingcardid; } set { this.trainingcardid = value; } }
    [UnityEngine.SerializeField]
    private TrainingItemTypes trainingitemtypes;
    public TrainingItemTypes TRAININGITEMTYPES { get { return trainingitemtypes; } set { this.trainingitemtypes = value; } }
    [UnityEngine.SerializeField]
    private StaffRank staffrank;
    public StaffRank STAFFRANK { get { return staffrank; } set { this.staffrank = value; } }
    /// <summary>
    /// Amount is an unchecked int that starts at 0.
    /// </summary>
    [UnityEngine.SerializeField]
    private int amount;
    public int Amount { get { return amount; } set { this.amount = value; } }
    [UnityEngine.SerializeField]
    private string imageasset;
    public string Imageasset { get { return imageasset; } set { this.imageasset = value; } }
    [UnityEngine.SerializeField]
    private string imagebundle;
    public string Imagebundle { get { return imagebundle; } set { this.imagebundle = value; } }
    /// <summary>
    /// Defaults to false in a new instance. This class only stores the flag and applies no rule
    /// based on it.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool duplicateexclusive;
    public bool Duplicateexclusive { get { return duplicateexclusive; } set { this.duplicateexclusive = value; } }
}
