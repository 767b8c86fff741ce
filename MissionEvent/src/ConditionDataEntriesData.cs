/*
 * Holds one serializable condition entry: a string id, two integers and six arrays. Four of the
 * arrays describe conditions by family, id, direction and amount, and two list mission ids. Only
 * the private SerializeField fields are serialized, not the properties, so the properties for the
 * two integers can sit at the bottom without affecting stored data. No code here relates the
 * arrays' lengths or contents to each other.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ConditionDataEntriesData {
    [SerializeField]
    private string entryid;

    [SerializeField]
    private int mainnarrativethread;

    [SerializeField]
    private int containerepisode;

    /// <summary>
    /// Every array is set to empty so that a new instance has no null arrays. The setters accept
    /// null and replace the reference, and the getters hand out the stored array, so changes made
    /// through it persist in this entry.
    /// </summary>
    [SerializeField]
    private string[] conditionfamily = new string[0];

    [SerializeField]
    private string[] conditionid = new string[0];

    [SerializeField]
    private string[] conditiondirection = new string[0];

    [SerializeField]
    private int[] conditionamount = new int[0];

    [SerializeField]
    private string[] missionidssucceed = new string[0];

    [SerializeField]
    private string[] missionidsinprogress = new string[0];

    public string Entryid {
        set {
            entryid = value;
        }
        get {
            return entryid;
        }
    }

    public string[] Conditionfamily {
        set {
            conditionfamily = value;
        }
        get {
            return conditionfamily;
        }
    }

    public string[] Conditionid {
        set {
            conditionid = value;
        }
        get {
            return conditionid;
        }
    }

    public string[] Conditiondirection {
        set {
            conditiondirection = value;
        }
        get {
            return conditiondirection;
        }
    }

    public int[] Conditionamount {
        set {
            conditionamount = value;
        }
        get {
            return conditionamount;
        }
    }

    public string[] Missionidssucceed {
        set {
            missionidssucceed = value;
        }
        get {
            return missionidssucceed;
        }
    }

    public string[] Missionidsinprogress {
        set {
            missionidsinprogress = value;
        }
        get {
            return missionidsinprogress;
        }
    }

    public int Mainnarrativethread {
        set {
            mainnarrativethread = value;
        }
        get {
            return mainnarrativethread;
        }
    }

    public int Containerepisode {
        set {
            containerepisode = value;
        }
        get {
            return containerepisode;
        }
    }
}
