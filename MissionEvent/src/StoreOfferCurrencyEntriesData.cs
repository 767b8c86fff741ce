/*
 * Holds one serializable currency store offer. It has text keys, a cost currency and a return
 * currency as strings, an integer return amount, a sale flag, colour and image strings, minimum
 * thresholds, a slot id and highlight lists. Each value lives in a Unity-serialized private field
 * and is exposed through a property that reads and writes it unchanged.
 */
using System;

[System.Serializable]
public class StoreOfferCurrencyEntriesData
{
    [UnityEngine.SerializeField]
    private string offerid;
    public string Offerid { get { return offerid; } set { this.offerid = value; } }
    [UnityEngine.SerializeField]
    private string titlekey;
    public string Titlekey { get { return titlekey; } set { this.titlekey = value; } }
    [UnityEngine.SerializeField]
    private string desckey;
    public string Desckey { get { return desckey; } set { this.desckey = value; } }
    /// <summary>
    /// Both currency types are strings, not enum values. A misspelled type therefore compiles and
    /// deserializes without complaint, and it is stored as written.
    /// </summary>
    [UnityEngine.SerializeField]
    private string currencytypecost;
    public string Currencytypecost { get { return currencytypecost; } set { this.currencytypecost = value; } }
    [UnityEngine.SerializeField]
    private string currencytypereturn;
    public string Currencytypereturn { get { return currencytypereturn; } set { this.currencytypereturn = value; } }
    /// <summary>
    /// Amountreturn is an int starting at 0. No cost amount field appears in this record, only the
    /// cost currency string.
    /// </summary>
    [UnityEngine.SerializeField]
    private int amountreturn;
    public int Amountreturn { get { return amountreturn; } set { this.amountreturn = value; } }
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
    [UnityEngine.SerializeField]
    private string offerimagename;
    public string Offerimagename { get { return offerimagename; } set { this.offerimagename = value; } }
    [UnityEngine.SerializeField]
    private string offerimagebundle;
    public string Offerimagebundle { get { return offerimagebundle; } set { this.offerimagebundle = value; } }
    /// <summary>
    /// These minimums are stored ints with no checks. Any comparison against them happens outside
    /// this class.
    /// </summary>
    [UnityEngine.SerializeField]
    private int reputationminumum;
    public int Reputationminumum { get { return reputationminumum; } set { this.reputationminumum = value; } }
    [UnityEngine.SerializeField]
    private int missionidminimum;
    public int Missionidminimum { get { return missionidminimum; } set { this.missionidminimum = value; } }
    [UnityEngine.SerializeField]
    private string slotid;
    public string Slotid { get { return slotid; } set { this.slotid = value; } }
    /// <summary>
    /// The arrays start empty, so a fresh instance yields Length 0 rather than null. The property
    /// hands out the same array reference it stores.
    /// </summary>
    [UnityEngine.SerializeField]
    private int[] ftuemissionstohighlight = new int[] {};
    public int[] Ftuemissionstohighlight { get { return ftuemissionstohighlight; } set { this.ftuemissionstohighlight = value; } }
    [UnityEngine.SerializeField]
    private string[] ftuemissionsidtohighlight = new string[] {};
    public string[] Ftuemissionsidtohighlight { get { return ftuemissionsidtohighlight; } set { this.ftuemissionsidtohighlight = value; } }
}
