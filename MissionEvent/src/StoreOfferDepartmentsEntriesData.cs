/*
 * Holds one serializable store offer tied to a DepartmentType. It has text keys, icon name and
 * bundle strings, a sale flag, three colour strings and two highlight lists. Unlike the consumable
 * and currency offers, it carries no amount, minimum or slot field. Each value sits in a
 * Unity-serialized private field behind a pass-through property.
 */
using System;

[System.Serializable]
public class StoreOfferDepartmentsEntriesData
{
    [UnityEngine.SerializeField]
    private string offerid;
    public string Offerid { get { return offerid; } set { this.offerid = value; } }
    /// <summary>
    /// A new instance holds the enum's zero value until the data assigns one.
    /// </summary>
    [UnityEngine.SerializeField]
    private DepartmentType departmenttype;
    public DepartmentType DEPARTMENTTYPE { get { return departmenttype; } set { this.departmenttype = value; } }
    [UnityEngine.SerializeField]
    private string titlekey;
    public string Titlekey { get { return titlekey; } set { this.titlekey = value; } }
    [UnityEngine.SerializeField]
    private string desckey;
    public string Desckey { get { return desckey; } set { this.desckey = value; } }
    [UnityEngine.SerializeField]
    private string iconname;
    public string Iconname { get { return iconname; } set { this.iconname = value; } }
    [UnityEngine.SerializeField]
    private string iconbundle;
    public string Iconbundle { get { return iconbundle; } set { this.iconbundle = value; } }
    /// <summary>
    /// Defaults to false, so the offer reads as not on sale unless set.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool issale;
    public bool Issale { get { return issale; } set { this.issale = value; } }
    [UnityEngine.SerializeField]
    private string offercardcolorborder;
    public string Offercardcolorborder { get { return offercardcolorborder; } set { this.offercardcolorborder = value; } }
    [UnityEngine.SerializeField]
    private string offercardcolorbackground;
    public string Offercardcolorbackground { get { return offercardcolorbackground; } set { this.offercardcolorbackground = value; } }
    [UnityEngine.SerializeField]
    private string offercardcolorquantitybg;
    public string Offercardcolorquantitybg { get { return offercardcolorquantitybg; } set { this.offercardcolorquantitybg = value; } }
    /// <summary>
    /// The highlight arrays start empty rather than null. Their getters return the stored arrays by
    /// reference, so edits through a property change this record.
    /// </summary>
    [UnityEngine.SerializeField]
    private int[] ftuemissionstohighlight = new int[] {};
    public int[] Ftuemissionstohighlight { get { return ftuemissionstohighlight; } set { this.ftuemissionstohighlight = value; } }
    [UnityEngine.SerializeField]
    private string[] ftuemissionsidtohighlight = new string[] {};
    public string[] Ftuemissionsidtohighlight { get { return ftuemissionsidtohighlight; } set { this.ftuemissionsidtohighlight = value; } }
}
