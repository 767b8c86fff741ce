/*
 * Holds one serializable audio configuration record: an event type, an asset name, a bundle name,
 * an area type and a float wait between plays. Unity's serializer reads and writes the private
 * SerializeField fields, while other code goes through the properties, which do no validation.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AudioConfigurationEntriesData {
    [SerializeField]
    private AudioEventsType audioeventstype;

    [SerializeField]
    private string audioassetname;

    [SerializeField]
    private string assetbundlename;

    [SerializeField]
    private AudioEventAreaType audioeventareatype;

    [SerializeField]
    private float secondstowaitbetweenplays;

    public AudioEventsType AUDIOEVENTSTYPE {
        set {
            audioeventstype = value;
        }
        get {
            return audioeventstype;
        }
    }

    public string Audioassetname {
        set {
            audioassetname = value;
        }
        get {
            return audioassetname;
        }
    }

    public string Assetbundlename {
        set {
            assetbundlename = value;
        }
        get {
            return assetbundlename;
        }
    }

    public AudioEventAreaType AUDIOEVENTAREATYPE {
        set {
            audioeventareatype = value;
        }
        get {
            return audioeventareatype;
        }
    }

    /// <summary>
    /// The value is stored as given, so a zero or negative wait is not rejected here.
    /// </summary>
    public float Secondstowaitbetweenplays {
        set {
            secondstowaitbetweenplays = value;
        }
        get {
            return secondstowaitbetweenplays;
        }
    }
}
