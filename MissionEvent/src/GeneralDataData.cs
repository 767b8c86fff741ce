using System;
using UnityEngine;

/// <summary>
/// Every entry carries an int, a string and a float slot at once, and this type does not record
/// which slot applies to a given id.
/// </summary>
[Serializable]
public class GeneralDataData
{
/// <summary>
/// General data information identifier
/// </summary>
	[SerializeField]private GeneralDataEntriesId generaldataentriesid ;
	public GeneralDataEntriesId GENERALDATAENTRIESID {
		get{ return  generaldataentriesid;} 
		set{ generaldataentriesid = value;} 
	}

/// <summary>
/// The intvalue
/// </summary>
	[SerializeField]private int intvalue ;
	public int Intvalue {
		get{ return  intvalue;} 
		set{ intvalue = value;} 
	}

/// <summary>
/// The stringvalue
/// </summary>
	[SerializeField]private string stringvalue ;
	public string Stringvalue {
		get{ return  stringvalue;} 
		set{ stringvalue = value;} 
	}

/// <summary>
/// The floatvalue
/// </summary>
	[SerializeField]private float floatvalue ;
	public float Floatvalue {
		get{ return  floatvalue;} 
		set{ floatvalue = value;} 
	}

/// <summary>
/// The description
/// </summary>
	[SerializeField]private string description ;
	public string Description {
		get{ return  description;} 
		set{ description = value;} 
	}
}
