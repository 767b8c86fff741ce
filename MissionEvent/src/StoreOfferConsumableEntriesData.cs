/*
 * Holds one serializable consumable store offer. It combines a ConsumableType, text keys, icon
 * name and bundle strings, an integer amount and duration, a float effect amount, colour strings,
 * minimum thresholds and highlight lists. Unity serializes each value through a private
 * [SerializeField] field. Other code uses it through the matching public property. The getters and
 * setters copy nothing and check nothing.
 */
using System;

[System.Serializable]
public class StoreOfferConsumableEntriesData
{
    [UnityEngine.SerializeField]
    private string offerid;
    public string Offerid { get { return offerid; } set { this.offerid = value; } }
    [UnityEngine.SerializeField]
    private ConsumableType consumabletype;
    public ConsumableType CONSUMABLETYPE { get { return consumabletype; } set { this.consumabletype = value; } }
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
    [UnityEngine.SerializeField]
    private int amount;
    public int Amount { get { return amount; } set { this.amount = value; } }
    /// <summary>
    /// The flag defaults to false, so an offer reads as not on sale unless the data sets it.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool issale;
    public bool Issale { get { return issale; } set { this.issale = value; } }
    /// <summary>
    /// The three card colours are held as plain strings. This class does not parse or validate them
    /// into colour values.
    /// </summary>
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
    /// Duration is an int and effectamount is a float. Both start at 0 in a new instance and accept
    /// any value, including negatives.
    /// </summary>
    [UnityEngine.SerializeField]
    private int duration;
    public int Duration { get { return duration; } set { this.duration = value; } }
    [UnityEngine.SerializeField]
    private float effectamount;
    public float Effectamount { get { return effectamount; } set { this.effectamount = value; } }
    [UnityEngine.SerializeField]
    private string rewardid;
    public string Rewardid { get { return rewardid; } set { this.rewardid = value; } }
    [UnityEngine.SerializeField]
    private string offerdesc;
    public string Offerdesc { get { return offerdesc; } set { this.offerdesc = value; } }
    /// <summary>
    /// Both minimums are ints that start at 0. This class only stores them and performs no
    /// comparison against them.
    /// </summary>
    [UnityEngine.SerializeField]
    private int reputationminumum;
    public int Reputationminumum { get { return reputationminumum; } set { this.reputationminumum = value; } }
    [UnityEngine.SerializeField]
    private int missionidminimum;
    public int Missionidminimum { get { return missionidminimum; } set { this.missionidminimum = value; } }
    /// <summary>
    /// Both highlight arrays start empty rather than null, so a new instance reports Length 0. The
    /// setters still accept null.
    /// </summary>
    [UnityEngine.SerializeField]
    private int[] ftuemissionstohighlight = new int[] {};
    /// <summary>
    /// The getter returns the stored array itself, not a copy, so changing an element through the
    /// property changes this record's data.
    /// </summary>
    public int[] Ftuemissionstohighlight { get { return ftuemissionstohighlight; } set { this.ftuemissionstohighlight = value; } }
    [UnityEngine.SerializeField]
    private string[] ftuemissionsidtohighlight = new string[] {};
    public string[] Ftuemissionsidtohighlight { get { return ftuemissionsidtohighlight; } set { this.ftuemissionsidtohighlight = value; } }
    [UnityEngine.SerializeField]
    private string slotid;
    public string Slotid { get { return slotid; } set { this.slotid = value; } }
}
