/*
 * Holds one serializable record describing a staff entry: a string id, a localization key, asset
 * names paired with package strings, StaffCategory, DepartmentType and StaffRank values, and float
 * stats. Unity serializes each value through a private field marked [SerializeField]. Other code
 * reads and writes it through the public property beside that field. Every getter and setter
 * passes the value straight through, with no validation or conversion.
 */
using System;

[System.Serializable]
public class StaffDataEntriesData
{
    /// <summary>
    /// Unity stores this value under the field name, not the property name. Renaming a private
    /// field therefore stops existing serialized data from loading into it, while renaming a
    /// property does not.
    /// </summary>
    [UnityEngine.SerializeField]
    private string stafftypeid;
    public string Stafftypeid { get { return stafftypeid; } set { this.stafftypeid = value; } }
    [UnityEngine.SerializeField]
    private string namelocalizedkey;
    public string Namelocalizedkey { get { return namelocalizedkey; } set { this.namelocalizedkey = value; } }
    [UnityEngine.SerializeField]
    private string photoassetname;
    public string Photoassetname { get { return photoassetname; } set { this.photoassetname = value; } }
    /// <summary>
    /// The asset name and its package string are separate fields that are set independently, so
    /// nothing in this class keeps a name and its package in step.
    /// </summary>
    [UnityEngine.SerializeField]
    private string photoassetabpackage;
    public string Photoassetabpackage { get { return photoassetabpackage; } set { this.photoassetabpackage = value; } }
    /// <summary>
    /// Enum-typed properties use all-caps names, while the other properties capitalize only the
    /// first letter. A new instance holds the enum's zero value until it is assigned.
    /// </summary>
    [UnityEngine.SerializeField]
    private StaffCategory staffcategory;
    public StaffCategory STAFFCATEGORY { get { return staffcategory; } set { this.staffcategory = value; } }
    [UnityEngine.SerializeField]
    private DepartmentType departmenttype;
    public DepartmentType DEPARTMENTTYPE { get { return departmenttype; } set { this.departmenttype = value; } }
    /// <summary>
    /// The setter accepts any float, so a negative or NaN efficiency is stored exactly as given.
    /// </summary>
    [UnityEngine.SerializeField]
    private float efficiency;
    public float Efficiency { get { return efficiency; } set { this.efficiency = value; } }
    [UnityEngine.SerializeField]
    private StaffRank staffrank;
    public StaffRank STAFFRANK { get { return staffrank; } set { this.staffrank = value; } }
    [UnityEngine.SerializeField]
    private string photoalmamaterassetname;
    public string Photoalmamaterassetname { get { return photoalmamaterassetname; } set { this.photoalmamaterassetname = value; } }
    [UnityEngine.SerializeField]
    private string photorarityassetname;
    public string Photorarityassetname { get { return photorarityassetname; } set { this.photorarityassetname = value; } }
    /// <summary>
    /// Skill, empathy, dedication and energybase are unbounded floats that start at 0 in a new
    /// instance. No range is enforced here.
    /// </summary>
    [UnityEngine.SerializeField]
    private float skill;
    public float Skill { get { return skill; } set { this.skill = value; } }
    [UnityEngine.SerializeField]
    private float empathy;
    public float Empathy { get { return empathy; } set { this.empathy = value; } }
    [UnityEngine.SerializeField]
    private float dedication;
    public float Dedication { get { return dedication; } set { this.dedication = value; } }
    [UnityEngine.SerializeField]
    private float energybase;
    public float Energybase { get { return energybase; } set { this.energybase = value; } }
    [UnityEngine.SerializeField]
    private string efficiencyiconassetname;
    public string Efficiencyiconassetname { get { return efficiencyiconassetname; } set { this.efficiencyiconassetname = value; } }
    [UnityEngine.SerializeField]
    private string efficiencyiconabpackage;
    public string Efficiencyiconabpackage { get { return efficiencyiconabpackage; } set { this.efficiencyiconabpackage = value; } }
    [UnityEngine.SerializeField]
    private string staffcollectioniconname;
    public string Staffcollectioniconname { get { return staffcollectioniconname; } set { this.staffcollectioniconname = value; } }
    [UnityEngine.SerializeField]
    private string staffcollectioniconabpackage;
    public string Staffcollectioniconabpackage { get { return staffcollectioniconabpackage; } set { this.staffcollectioniconabpackage = value; } }
}
