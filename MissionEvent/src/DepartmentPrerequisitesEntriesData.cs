/*
 * Holds one serialized prerequisite record whose requirements sit in separate arrays. Its
 * properties read and write those fields directly, with no checks.
 */
using System;
using UnityEngine;

/// <summary>
/// Class used to construct the individual entries to edit the <see cref="DepartmentPrerequisitesData"/>, used on the inspector.
/// </summary>
[Serializable]
public class DepartmentPrerequisitesEntriesData
{
	[SerializeField]
	string prerequisiteid;

	[SerializeField]
	string[]	departmentsrequired = new string[0];

	/// <summary>
	/// Nothing here keeps this array or the amount arrays the same length as their name arrays, so
	/// code that reads them by a shared index must check bounds.
	/// </summary>
	[SerializeField]
	int[]	departmentslevelrequired = new int[0];

	[SerializeField]
	int[]	departmentsamountrequired = new int[0];

	[SerializeField]
	string[]	staffrequired = new string[0];

	[SerializeField]
	int[]	staffamountrequired = new int[0];

	public string Prerequisiteid 
	{
		get{return prerequisiteid;}
		set{prerequisiteid = value;}
	}

	public string[] Departmentsrequired
	{
		get{return departmentsrequired;}
		set{departmentsrequired = value;}
	}

	public int[] Departmentslevelrequired
	{
		get{return departmentslevelrequired;}
		set{departmentslevelrequired = value;}
	}

	public int[] Departmentsamountrequired
	{
		get{return departmentsamountrequired;}
		set{departmentsamountrequired = value;}
	}

	public string[] Staffrequired
	{
		get{return staffrequired;}
		set{staffrequired = value;}
	}

	public int[] Staffamountrequired
	{
		get{return staffamountrequired;}
		set{staffamountrequired = value;}
	}
}
