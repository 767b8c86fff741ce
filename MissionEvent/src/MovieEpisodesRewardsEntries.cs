/*
 * Stores reward rows as a Unity asset, each linking a reward instance id to an episode id and a
 * count of pieces collected. A null row array is replaced by an empty one on enable.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MovieEpisodesRewardsEntriesData
{
    [UnityEngine.SerializeField]
    private System.String rewardinstanceid;
    
    [UnityEngine.SerializeField]
    private System.String movieepisodeid;
    
    /// <summary>
    /// This is a signed 32-bit count, and nothing here rejects negative values.
    /// </summary>
    [UnityEngine.SerializeField]
    private System.Int32 totalepisodepiecescollected;
    
    public System.String Rewardinstanceid {
        get {
            return this.rewardinstanceid;
        }
        set {
            this.rewardinstanceid = value;
        }
    }

    public System.String Movieepisodeid {
        get {
            return this.movieepisodeid;
        }
        set {
            this.movieepisodeid = value;
        }
    }

    public System.Int32 Totalepisodepiecescollected {
        get {
            return this.totalepisodepiecescollected;
        }
        set {
            this.totalepisodepiecescollected = value;
        }
    }

}

[System.Serializable]
public class MovieEpisodesRewardsEntries : ScriptableObject
{
    public MovieEpisodesRewardsEntriesData[] dataArray;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string SheetName = string.Empty;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string WorksheetName = string.Empty;

    private void OnEnable()
    {
        // Unity runs this when it loads or creates the asset, so callers can iterate dataArray
        // without checking for null first.
        if (dataArray == null)
        {
            dataArray = new MovieEpisodesRewardsEntriesData[0];
        }
    }
}
