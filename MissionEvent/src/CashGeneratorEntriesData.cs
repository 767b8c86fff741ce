/*
 * Holds one serializable cash generator entry: a string id, an integer max level, an integer cash
 * amount and four arrays of integers or floats. The arrays start empty rather than null, so a
 * fresh instance can be iterated at once. Their lengths are not checked against each other or
 * against Maxlevel.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CashGeneratorEntriesData {
    [SerializeField]
    private string entryid;

    [SerializeField]
    private int maxlevel;

    [SerializeField]
    private int[] staffslots = new int[0];

    [SerializeField]
    private float[] patientlapsesecs = new float[0];

    [SerializeField]
    private int cashgenerated;

    [SerializeField]
    private int[] accumulationcycles = new int[0];

    [SerializeField]
    private float[] upgradedelayssecs = new float[0];

    public string Entryid {
        set {
            entryid = value;
        }
        get {
            return entryid;
        }
    }
    
    public int Maxlevel {
        set {
            maxlevel = value;
        }
        get {
            return maxlevel;
        }
    }

    /// <summary>
    /// The getters return the stored array itself, so writing into it changes this entry. A setter
    /// can still store null.
    /// </summary>
    public int[] Staffslots {
        set {
            staffslots = value;
        }
        get {
            return staffslots;
        }
    }

    public float[] Patientlapsesecs {
        set {
            patientlapsesecs = value;
        }
        get {
            return patientlapsesecs;
        }
    }

    public int Cashgenerated {
        set {
            cashgenerated = value;
        }
        get {
            return cashgenerated;
        }
    }

    public int[] Accumulationcycles {
        set {
            accumulationcycles = value;
        }
        get {
            return accumulationcycles;
        }
    }

    public float[] Upgradedelayssecs {
        set {
            upgradedelayssecs = value;
        }
        get {
            return upgradedelayssecs;
        }
    }
}
