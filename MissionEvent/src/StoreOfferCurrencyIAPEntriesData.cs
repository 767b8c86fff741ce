/*
 * Holds one serializable offer record. It carries an offer id and an iapid, text keys, a product
 * type and a return currency as strings, an integer return amount, display strings, minimum
 * thresholds, a float price, a purchase limit and two parallel string arrays of reward types and
 * amounts. Unity serializes each private field through [SerializeField]. The public properties
 * pass values through unchanged and validate nothing.
 */
using System;

[System.Serializable]
public class StoreOfferCurrencyIAPEntriesData
{
    [UnityEngine.SerializeField]
    private string offerid;
    public string Offerid { get { return offerid; } set { this.offerid = value; } }
    /// <summary>
    /// Offerid and iapid are independent strings. This class does not link them or check either for
    /// uniqueness.
    /// </summary>
    [UnityEngine.SerializeField]
    private string iapid;
    public string Iapid { get { return iapid; } set { this.iapid = value; } }
    [UnityEngine.SerializeField]
    private string titlekey;
    public string Titlekey { get { return titlekey; } set { this.titlekey = value; } }
    [UnityEngine.SerializeField]
    private string desckey;
    public string Desckey { get { return desckey; } set { this.desckey = value; } }
    /// <summary>
    /// Producttype is free text rather than an enum, so any string is accepted and stored.
    /// </summary>
    [UnityEngine.SerializeField]
    private string producttype;
    public string Producttype { get { return producttype; } set { this.producttype = value; } }
    [UnityEngine.SerializeField]
    private string currencytypereturn;
    public string Currencytypereturn { get { return currencytypereturn; } set { this.currencytypereturn = value; } }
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
    [UnityEngine.SerializeField]
    private int reputationminumum;
    public int Reputationminumum { get { return reputationminumum; } set { this.reputationminumum = value; } }
    [UnityEngine.SerializeField]
    private int missionidminimum;
    public int Missionidminimum { get { return missionidminimum; } set { this.missionidminimum = value; } }
    [UnityEngine.SerializeField]
    private int[] ftuemissionstohighlight = new int[] {};
    public int[] Ftuemissionstohighlight { get { return ftuemissionstohighlight; } set { this.ftuemissionstohighlight = value; } }
    [UnityEngine.SerializeField]
    private string[] ftuemissionsidtohighlight = new string[] {};
    public string[] Ftuemissionsidtohighlight { get { return ftuemissionsidtohighlight; } set { this.ftuemissionsidtohighlight = value; } }
    /// <summary>
    /// The price is a float and is not exact for most decimals. For example, 4.99 is stored as the
    /// nearest float, about 4.9899998, so rounding or formatting is needed before showing or
    /// comparing it.
    /// </summary>
    [UnityEngine.SerializeField]
    private float priceinusd;
    public float Priceinusd { get { return priceinusd; } set { this.priceinusd = value; } }
    /// <summary>
    /// An int limit starting at 0 in a new instance. This class does not count purchases or enforce
    /// the limit.
    /// </summary>
    [UnityEngine.SerializeField]
    private int amountofallowedpurchases;
    public int Amountofallowedpurchases { get { return amountofallowedpurchases; } set { this.amountofallowedpurchases = value; } }
    /// <summary>
    /// The reward type and reward amount arrays are read side by side by index. Nothing here forces
    /// them to the same length, and the amounts are strings, so any numeric use needs parsing.
    /// </summary>
    [UnityEngine.SerializeField]
    private string[] iaprewardtype = new string[] {};
    public string[] Iaprewardtype { get { return iaprewardtype; } set { this.iaprewardtype = value; } }
    [UnityEngine.SerializeField]
    private string[] iaprewardamount = new string[] {};
    public string[] Iaprewardamount { get { return iaprewardamount; } set { this.iaprewardamount = value; } }
}
