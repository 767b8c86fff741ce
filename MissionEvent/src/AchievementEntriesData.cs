/*
 * Serializable row of six private string fields, Achievementid through Appleid, each marked
 * [SerializeField] so Unity stores it even though it is private. Each field has a matching public
 * property whose getter and setter read and write it directly, with no validation or conversion.
 * Values therefore come back exactly as stored, including null or empty strings, so callers must
 * handle those themselves.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementEntriesData
{
    [SerializeField]
    private string achievementid;
    [SerializeField]
    private string achievementname;
    [SerializeField]
    private string triggermission;
    [SerializeField]
    private string description;
    [SerializeField]
    private string googleplayid;
    [SerializeField]
    private string appleid;

    #region properties
    public string Achievementid
    {
        get
        {
            return achievementid;
        }
        set
        {
            achievementid = value;
        }
    }
    public string Achievementname
    {
        get
        {
            return achievementname;
        }
        set
        {
            achievementname = value;
        }
    }
    public string Triggermission
    {
        get
        {
            return triggermission;
        }
        set
        {
            triggermission = value;
        }
    }
    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }
    public string Googleplayid
    {
        get
        {
            return googleplayid;
        }
        set
        {
            googleplayid = value;
        }
    }
    public string Appleid
    {
        get
        {
            return appleid;
        }
        set
        {
            appleid = value;
        }
    }
    #endregion
}
