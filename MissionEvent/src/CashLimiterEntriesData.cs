/*
 * Holds one serializable cash limiter entry with the same id, max level, staff slot, patient lapse
 * and upgrade delay fields as the cash generator entry. In place of cash generated and
 * accumulation cycles it has a beds amount array.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CashLimiterEntriesData {
    [SerializeField]
    private string entryid;

    [SerializeField]
    private int maxlevel;

    [SerializeField]
    private int[] staffslots = new int[0];

    [SerializeField]
    private float[] patientlapsesecs = new float[0];

    /// <summary>
    /// Like the other arrays, this one starts empty, so Bedsamount is non-null until a caller or
    /// the serializer assigns something else. Its length is not validated here.
    /// </summary>
    [SerializeField]
    private int[] bedsamount = new int[0];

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

    public int[] Bedsamount {
        set {
            bedsamount = value;
        }
        get {
            return bedsamount;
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
