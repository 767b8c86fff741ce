/*
 * Keeps snippet records in a Unity asset, each with an id, a description, a video path, a file
 * name base and a total duration. The asset holds them in one serialized array that is never left
 * null after it is enabled.
 */
using System;
using UnityEngine;

/// <summary>
/// Marked serializable so Unity stores the private fields tagged below inside the asset. The
/// properties read and write those fields directly, with no checks.
/// </summary>
[System.Serializable]
public class MovieEpisodeSnippetsDataEntriesData
{
    [UnityEngine.SerializeField]
    private System.String movieepisodesnippetid;
    
    [UnityEngine.SerializeField]
    private System.String description;
    
    [UnityEngine.SerializeField]
    private System.String pathtovideo;
    
    [UnityEngine.SerializeField]
    private System.String filenamebase;
    
    /// <summary>
    /// Duration is a float in seconds. Nothing here bounds it, so zero or negative values pass
    /// through unchanged.
    /// </summary>
    [UnityEngine.SerializeField]
    private System.Single totaldurationseconds;
    
    public System.String Movieepisodesnippetid {
        get {
            return this.movieepisodesnippetid;
        }
        set {
            this.movieepisodesnippetid = value;
        }
    }

    public System.String Description {
        get {
            return this.description;
        }
        set {
            this.description = value;
        }
    }

    public System.String Pathtovideo {
        get {
            return this.pathtovideo;
        }
        set {
            this.pathtovideo = value;
        }
    }

    public System.String Filenamebase {
        get {
            return this.filenamebase;
        }
        set {
            this.filenamebase = value;
        }
    }

    public System.Single Totaldurationseconds {
        get {
            return this.totaldurationseconds;
        }
        set {
            this.totaldurationseconds = value;
        }
    }

}

[System.Serializable]
public class MovieEpisodeSnippetsDataEntries : ScriptableObject
{
    public MovieEpisodeSnippetsDataEntriesData[] dataArray;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string SheetName = string.Empty;

    [UnityEngine.HideInInspector]
    [UnityEngine.SerializeField]
    public string WorksheetName = string.Empty;

    private void OnEnable()
    {
        // Unity calls OnEnable when the asset loads or is created, so readers can loop over
        // dataArray without a null check. An existing array, even an empty one, is kept.
        if (dataArray == null)
        {
            dataArray = new MovieEpisodeSnippetsDataEntriesData[0];
        }
    }
}
