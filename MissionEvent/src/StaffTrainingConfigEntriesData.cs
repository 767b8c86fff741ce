/*
 * Holds one serializable training row: a string id, a StaffRank and a TrainingItemTypes value, an
 * integer level, an integer points requirement and a float boost. All of these are exposed through
 * pass-through properties over Unity-serialized private fields.
 */
using System;

[System.Serializable]
public class StaffTrainingConfigEntriesData
{
    [UnityEngine.SerializeField]
    private string stafftrainingconfigid;
    public string Stafftrainingconfigid { get { return stafftrainingconfigid; } set { this.stafftrainingconfigid = value; } }
    [UnityEngine.SerializeField]
    private StaffRank staffrank;
    public StaffRank STAFFRANK { get { return staffrank; } set { this.staffrank = value; } }
    [UnityEngine.SerializeField]
    private TrainingItemTypes trainingitemtypes;
    public TrainingItemTypes TRAININGITEMTYPES { get { return trainingitemtypes; } set { this.trainingitemtypes = value; } }
    /// <summary>
    /// Level and pointsrequired are plain ints with no range check, so zero or negative values are
    /// stored exactly as written.
    /// </summary>
    [UnityEngine.SerializeField]
    private int level;
    public int Level { get { return level; } set { this.level = value; } }
    [UnityEngine.SerializeField]
    private int pointsrequired;
    public int Pointsrequired { get { return pointsrequired; } set { this.pointsrequired = value; } }
    [UnityEngine.SerializeField]
    private float boostgiven;
    public float Boostgiven { get { return boostgiven; } set { this.boostgiven = value; } }
}
