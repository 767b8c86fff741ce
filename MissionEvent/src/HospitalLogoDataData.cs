using System;
using UnityEngine;

/// <summary>
/// A plain pair of strings; a new instance leaves both null.
/// </summary>
[Serializable]
public class HospitalLogoDataData
{
/// <summary>
/// The logoidname
/// </summary>
	[SerializeField]private string logoid ;
	public string Logoid {
		get{ return  logoid;} 
		set{ logoid = value;} 
	}

/// <summary>
/// The stringvalue
/// </summary>
	[SerializeField]private string stringvalue ;
	public string Stringvalue {
		get{ return  stringvalue;} 
		set{ stringvalue = value;} 
	}
}
