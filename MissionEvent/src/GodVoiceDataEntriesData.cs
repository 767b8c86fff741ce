using System;
using UnityEngine;

/// <summary>
/// Each entry is a standalone record; links to other entries are plain string ids with no lookup
/// done here.
/// </summary>
[Serializable]
public class GodVoiceDataEntriesData
{
/// <summary>
/// The entry identifier
/// </summary>
	[SerializeField]private string entryid ;
	public string Entryid {
		get{ return  entryid;} 
		set{ entryid = value;} 
	}

/// <summary>
/// The voicetext
/// </summary>
	[SerializeField]private string voicetext ;
	public string Voicetext {
		get{ return  voicetext;} 
		set{ voicetext = value;} 
	}

/// <summary>
/// The canbeclosed
/// </summary>
	[SerializeField]private bool canbeclosed ;
	public bool Canbeclosed {
		get{ return  canbeclosed;} 
		set{ canbeclosed = value;} 
	}

/// <summary>
/// The god voice place family
/// </summary>
	[SerializeField]private GodVoicePlaceFamily godvoiceplacefamily ;
	public GodVoicePlaceFamily GODVOICEPLACEFAMILY {
		get{ return  godvoiceplacefamily;} 
		set{ godvoiceplacefamily = value;} 
	}

/// <summary>
/// The god voice place identifier
/// </summary>
	[SerializeField]private string godvoiceplaceid ;
	public string Godvoiceplaceid {
		get{ return  godvoiceplaceid;} 
		set{ godvoiceplaceid = value;} 
	}

/// <summary>
/// The godvoiceplacevalue
/// </summary>
	[SerializeField]private int godvoiceplacevalue ;
	public int Godvoiceplacevalue {
		get{ return  godvoiceplacevalue;} 
		set{ godvoiceplacevalue = value;} 
	}

/// <summary>
/// The god voice direction
/// </summary>
	[SerializeField]private GodVoiceDirection godvoicedirection ;
	public GodVoiceDirection GODVOICEDIRECTION {
		get{ return  godvoicedirection;} 
		set{ godvoicedirection = value;} 
	}

/// <summary>
/// The offset
/// </summary>
	[SerializeField]private float[] offset= new float[0];
	public float[] Offset {
		get{ return  offset;} 
		set{ offset = value;} 
	}

/// <summary>
/// The scale
/// </summary>
	[SerializeField]private float[] scale= new float[0];
	public float[] Scale {
		get{ return  scale;} 
		set{ scale = value;} 
	}

/// <summary>
/// The forcecloseconditon
/// </summary>
	[SerializeField]private ForceCloseCondition forceclosecondition ;
	public ForceCloseCondition FORCECLOSECONDITION {
		get{ return  forceclosecondition;} 
		set{ forceclosecondition = value;} 
	}

/// <summary>
/// The nextvoiceonclose
/// </summary>
	[SerializeField]private string nextvoiceonclose ;
	public string Nextvoiceonclose {
		get{ return  nextvoiceonclose;} 
		set{ nextvoiceonclose = value;} 
	}

/// <summary>
/// The fastclose
/// </summary>
	[SerializeField]private bool fastclose ;
	public bool Fastclose {
		get{ return  fastclose;} 
		set{ fastclose = value;} 
	}
}
