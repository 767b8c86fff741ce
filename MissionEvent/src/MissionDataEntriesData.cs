using System;
using UnityEngine;

/// <summary>
/// Mission ids, reward lists and staff requirements are stored as given, with no cross-checks
/// between fields or against other records.
/// </summary>
[Serializable]
public class MissionDataEntriesData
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
/// The missiontitle
/// </summary>
	[SerializeField]private string missiontitle ;
	public string Missiontitle {
		get{ return  missiontitle;} 
		set{ missiontitle = value;} 
	}

/// <summary>
/// The missiondescription
/// </summary>
	[SerializeField]private string missiondescription ;
	public string Missiondescription {
		get{ return  missiondescription;} 
		set{ missiondescription = value;} 
	}

/// <summary>
/// The successsubtitle
/// </summary>
	[SerializeField]private string successsubtitle ;
	public string Successsubtitle {
		get{ return  successsubtitle;} 
		set{ successsubtitle = value;} 
	}

/// <summary>
/// The successdescription
/// </summary>
	[SerializeField]private string successdescription ;
	public string Successdescription {
		get{ return  successdescription;} 
		set{ successdescription = value;} 
	}

/// <summary>
/// The successtitle
/// </summary>
	[SerializeField]private string successtitle ;
	public string Successtitle {
		get{ return  successtitle;} 
		set{ successtitle = value;} 
	}

/// <summary>
/// The appearsinlist
/// </summary>
	[SerializeField]private bool appearsinlist ;
	public bool Appearsinlist {
		get{ return  appearsinlist;} 
		set{ appearsinlist = value;} 
	}

/// <summary>
/// The hasaward
/// </summary>
	[SerializeField]private bool hasaward ;
	public bool Hasaward {
		get{ return  hasaward;} 
		set{ hasaward = value;} 
	}

/// <summary>
/// The missionrewardtype
/// </summary>
	[SerializeField]private string[] missionrewardtype= new string[0];
	public string[] Missionrewardtype {
		get{ return  missionrewardtype;} 
		set{ missionrewardtype = value;} 
	}

/// <summary>
/// The missionrewardamount
/// </summary>
	[SerializeField]private string[] missionrewardamount= new string[0];
	public string[] Missionrewardamount {
		get{ return  missionrewardamount;} 
		set{ missionrewardamount = value;} 
	}

/// <summary>
/// The group type
/// </summary>
	[SerializeField]private GroupType grouptype ;
	public GroupType GROUPTYPE {
		get{ return  grouptype;} 
		set{ grouptype = value;} 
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
/// The narrative snippetid list that will be used to define the narrative content of the mission in the hospital
/// </summary>
	[SerializeField]private string[] narrativeids= new string[0];
	public string[] Narrativeids {
		get{ return  narrativeids;} 
		set{ narrativeids = value;} 
	}

/// <summary>
/// The end narrative snippetid list that will be used to define the narrative content of the mission in the hospital once it has been completed
/// </summary>
	[SerializeField]private string[] endnarrativeids= new string[0];
	public string[] Endnarrativeids {
		get{ return  endnarrativeids;} 
		set{ endnarrativeids = value;} 
	}

/// <summary>
/// Objective that should be attained to finish the mission and colect the award
/// </summary>
	[SerializeField]private ObjectiveFamily objectivefamily ;
	public ObjectiveFamily OBJECTIVEFAMILY {
		get{ return  objectivefamily;} 
		set{ objectivefamily = value;} 
	}

/// <summary>
/// The objective identifier
/// </summary>
	[SerializeField]private string objectiveid ;
	public string Objectiveid {
		get{ return  objectiveid;} 
		set{ objectiveid = value;} 
	}

/// <summary>
/// The objectiveamounttype
/// </summary>
	[SerializeField]private ObjectiveAmountType objectiveamounttype ;
	public ObjectiveAmountType OBJECTIVEAMOUNTTYPE {
		get{ return  objectiveamounttype;} 
		set{ objectiveamounttype = value;} 
	}

/// <summary>
/// The objective amount direction telling us if the player must end with at least as stated or should be a variation
/// </summary>
	[SerializeField]private ObjectiveAmountDirection objectiveamountdirection ;
	public ObjectiveAmountDirection OBJECTIVEAMOUNTDIRECTION {
		get{ return  objectiveamountdirection;} 
		set{ objectiveamountdirection = value;} 
	}

/// <summary>
/// De objective amount
/// </summary>
	[SerializeField]private int objectiveamount ;
	public int Objectiveamount {
		get{ return  objectiveamount;} 
		set{ objectiveamount = value;} 
	}

/// <summary>
/// The repeatetimes
/// </summary>
	[SerializeField]private int repeatetimes ;
	public int Repeatetimes {
		get{ return  repeatetimes;} 
		set{ repeatetimes = value;} 
	}

/// <summary>
/// The daystorepeat
/// </summary>
	[SerializeField]private int daystorepeat ;
	public int Daystorepeat {
		get{ return  daystorepeat;} 
		set{ daystorepeat = value;} 
	}

/// <summary>
/// The conditionid
/// </summary>
	[SerializeField]private string conditionid ;
	public string Conditionid {
		get{ return  conditionid;} 
		set{ conditionid = value;} 
	}

/// <summary>
/// The missions that needs to be dead when this starts
/// </summary>
	[SerializeField]private string[] missionstokillonstart= new string[0];
	public string[] Missionstokillonstart {
		get{ return  missionstokillonstart;} 
		set{ missionstokillonstart = value;} 
	}

/// <summary>
/// The missions that needs to be dead when this finish
/// </summary>
	[SerializeField]private string[] missionstokillonfinish= new string[0];
	public string[] Missionstokillonfinish {
		get{ return  missionstokillonfinish;} 
		set{ missionstokillonfinish = value;} 
	}

/// <summary>
/// The congrat
/// </summary>
	[SerializeField]private bool congrat ;
	public bool Congrat {
		get{ return  congrat;} 
		set{ congrat = value;} 
	}

/// <summary>
/// The forcenarrative
/// </summary>
	[SerializeField]private bool forcenarrative ;
	public bool Forcenarrative {
		get{ return  forcenarrative;} 
		set{ forcenarrative = value;} 
	}

/// <summary>
/// The godvoiceids
/// </summary>
	[SerializeField]private string[] godvoiceids= new string[0];
	public string[] Godvoiceids {
		get{ return  godvoiceids;} 
		set{ godvoiceids = value;} 
	}

/// <summary>
/// The targethospitalroom
/// </summary>
	[SerializeField]private int[] targethospitalroom= new int[0];
	public int[] Targethospitalroom {
		get{ return  targethospitalroom;} 
		set{ targethospitalroom = value;} 
	}

/// <summary>
/// The shownarrativeonce
/// </summary>
	[SerializeField]private bool shownarrativeonce ;
	public bool Shownarrativeonce {
		get{ return  shownarrativeonce;} 
		set{ shownarrativeonce = value;} 
	}

/// <summary>
/// The missiongraphics
/// </summary>
	[SerializeField]private MissionGraphic missiongraphic ;
	public MissionGraphic MISSIONGRAPHIC {
		get{ return  missiongraphic;} 
		set{ missiongraphic = value;} 
	}

/// <summary>
/// The difficulty
/// </summary>
	[SerializeField]private int difficulty ;
	public int Difficulty {
		get{ return  difficulty;} 
		set{ difficulty = value;} 
	}

/// <summary>
/// The ignorecontainer
/// </summary>
	[SerializeField]private bool ignorecontainer ;
	public bool Ignorecontainer {
		get{ return  ignorecontainer;} 
		set{ ignorecontainer = value;} 
	}

/// <summary>
/// The end narrative snippetid
/// </summary>
	[SerializeField]private string endnarrativesnippetid ;
	public string Endnarrativesnippetid {
		get{ return  endnarrativesnippetid;} 
		set{ endnarrativesnippetid = value;} 
	}

/// <summary>
/// The playerlevelrequired
/// </summary>
	[SerializeField]private int playerlevelrequired ;
	public int Playerlevelrequired {
		get{ return  playerlevelrequired;} 
		set{ playerlevelrequired = value;} 
	}

/// <summary>
/// The eventtrackingid
/// </summary>
	[SerializeField]private string eventtrackingid ;
	public string Eventtrackingid {
		get{ return  eventtrackingid;} 
		set{ eventtrackingid = value;} 
	}

/// <summary>
/// The staff list needed to complete the mission
/// </summary>
	[SerializeField]private string[] staff= new string[0];
	public string[] Staff {
		get{ return  staff;} 
		set{ staff = value;} 
	}

/// <summary>
/// The energy required list needed to complete the mission
/// </summary>
	[SerializeField]private int[] staffenergyrequired= new int[0];
	public int[] Staffenergyrequired {
		get{ return  staffenergyrequired;} 
		set{ staffenergyrequired = value;} 
	}

/// <summary>
/// The skill required list needed to complete the mission
/// </summary>
	[SerializeField]private string[] staffskillrequired= new string[0];
	public string[] Staffskillrequired {
		get{ return  staffskillrequired;} 
		set{ staffskillrequired = value;} 
	}

/// <summary>
/// The skilllevelrequired list needed to complete the mission
/// </summary>
	[SerializeField]private int[] staffskilllevelrequired= new int[0];
	public int[] Staffskilllevelrequired {
		get{ return  staffskilllevelrequired;} 
		set{ staffskilllevelrequired = value;} 
	}
}
