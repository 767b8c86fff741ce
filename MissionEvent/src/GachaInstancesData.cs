using System;
using UnityEngine;

/// <summary>
/// Holds one weighted pool as two separate arrays.
/// </summary>
[Serializable]
public class GachaInstancesData
{
/// <summary>
/// The gacha entry identifier
/// </summary>
	[SerializeField]private string gachaentryid ;
	public string Gachaentryid {
		get{ return  gachaentryid;} 
		set{ gachaentryid = value;} 
	}

/// <summary>
/// The reward identifier list
/// </summary>
	[SerializeField]private string[] rewardidlist= new string[0];
	public string[] Rewardidlist {
		get{ return  rewardidlist;} 
		set{ rewardidlist = value;} 
	}

/// <summary>
/// The weight list
/// </summary>
	[SerializeField]private int[] weightlist= new int[0];
	public int[] Weightlist {
		get{ return  weightlist;} 
		set{ weightlist = value;} 
	}
}
