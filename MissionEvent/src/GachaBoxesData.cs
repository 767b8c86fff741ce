using System;
using UnityEngine;

/// <summary>
/// Unity serializes the private fields marked SerializeField, not the properties, so renaming a
/// field drops any value already stored under the old name.
/// </summary>
[Serializable]
public class GachaBoxesData
{
/// <summary>
/// The gacha box identifier
/// </summary>
	[SerializeField]private string gachaboxid ;
	public string Gachaboxid {
		get{ return  gachaboxid;} 
		set{ gachaboxid = value;} 
	}

/// <summary>
/// The offer title
/// </summary>
	[SerializeField]private string offertitle ;
	public string Offertitle {
		get{ return  offertitle;} 
		set{ offertitle = value;} 
	}

    /// <summary>
/// The offer description
/// </summary>
	[SerializeField]private string offerdescription ;
	public string Offerdescription {
		get{ return  offerdescription;} 
		set{ offerdescription = value;} 
	}

    /// <summary>
/// The gacha entrydataarray
/// </summary>
	[SerializeField]private string[] gachaentrydataarray= new string[0];
	public string[] Gachaentrydataarray {
		// The getter hands out the stored array itself, so changing its elements changes this
		// record.
		get{ return  gachaentrydataarray;} 
		set{ gachaentrydataarray = value;} 
	}

    /// <summary>
/// The is hardcurrencyoffer
/// </summary>
	[SerializeField]private bool ishardcurrencyoffer ;
	public bool Ishardcurrencyoffer {
		get{ return  ishardcurrencyoffer;} 
		set{ ishardcurrencyoffer = value;} 
	}

/// <summary>
/// The slot identifier
/// </summary>
	[SerializeField]private string slotid ;
	public string Slotid {
		get{ return  slotid;} 
		set{ slotid = value;} 
	}

/// <summary>
/// The is recruitmentoffer
/// </summary>
	[SerializeField]private bool isrecruitmentoffer ;
	public bool Isrecruitmentoffer {
		get{ return  isrecruitmentoffer;} 
		set{ isrecruitmentoffer = value;} 
	}

/// <summary>
/// The repeateablegacha box
/// </summary>
	[SerializeField]private RepeateableGachaBox repeateablegachabox ;
	/// <summary>
	/// A new instance holds a null reference here until one is assigned or deserialized.
	/// </summary>
	public RepeateableGachaBox REPEATEABLEGACHABOX {
		get{ return  repeateablegachabox;} 
		set{ repeateablegachabox = value;} 
	}

/// <summary>
/// The priority
/// </summary>
	[SerializeField]private int priority ;
	public int Priority {
		get{ return  priority;} 
		set{ priority = value;} 
	}

/// <summary>
/// The gacha rank
/// </summary>
	[SerializeField]private GachaRank gacharank ;
	public GachaRank GACHARANK {
		get{ return  gacharank;} 
		set{ gacharank = value;} 
	}

/// <summary>
/// The reputationminumum
/// </summary>
	[SerializeField]private int reputationminumum ;
	/// <summary>
	/// No range is enforced here, so zero and negative values pass through unchanged.
	/// </summary>
	public int Reputationminumum {
		get{ return  reputationminumum;} 
		set{ reputationminumum = value;} 
	}

/// <summary>
/// The missionidminimum
/// </summary>
	[SerializeField]private int missionidminimum ;
	public int Missionidminimum {
		get{ return  missionidminimum;} 
		set{ missionidminimum = value;} 
	}

/// <summary>
/// The offer prefabname
/// </summary>
	[SerializeField]private string offerprefabname ;
	public string Offerprefabname {
		get{ return  offerprefabname;} 
		set{ offerprefabname = value;} 
	}

/// <summary>
/// The offerprefabasset bundle
/// </summary>
	[SerializeField]private string offerprefabab ;
	public string Offerprefabab {
		get{ return  offerprefabab;} 
		set{ offerprefabab = value;} 
	}

/// <summary>
/// The offer iconname
/// </summary>
	[SerializeField]private string offericonname ;
	public string Offericonname {
		get{ return  offericonname;} 
		set{ offericonname = value;} 
	}

/// <summary>
/// The officonasset bundle
/// </summary>
	[SerializeField]private string offericonab ;
	public string Offericonab {
		get{ return  offericonab;} 
		set{ offericonab = value;} 
	}

/// <summary>
/// The issale
/// </summary>
	[SerializeField]private bool issale ;
	public bool Issale {
		get{ return  issale;} 
		set{ issale = value;} 
	}

/// <summary>
/// The salecost
/// </summary>
	[SerializeField]private int salecost ;
	/// <summary>
	/// Kept apart from Issale; this type does not tie the cost to the flag.
	/// </summary>
	public int Salecost {
		get{ return  salecost;} 
		set{ salecost = value;} 
	}

/// <summary>
/// The ftuemissionstohighlight
/// </summary>
	[SerializeField]private int[] ftuemissionstohighlight= new int[0];
	public int[] Ftuemissionstohighlight {
		get{ return  ftuemissionstohighlight;} 
		set{ ftuemissionstohighlight = value;} 
	}

/// <summary>
/// The ftuemissionsidtohighlight
/// </summary>
	[SerializeField]private string[] ftuemissionsidtohighlight= new string[0];
	public string[] Ftuemissionsidtohighlight {
		get{ return  ftuemissionsidtohighlight;} 
		set{ ftuemissionsidtohighlight = value;} 
	}
}
