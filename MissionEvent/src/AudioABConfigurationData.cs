/*
 * Holds one serializable record that pairs an AudioEventAreaType with an asset bundle name and an
 * audio asset entry string. Unity serializes the private fields, and the properties only read or
 * overwrite them without any checks.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AudioABConfigurationData {
    [SerializeField]
    private AudioEventAreaType audioeventareatype;

    [SerializeField]
    private string assetbundlename;

    [SerializeField]
    private string audioassetentry;

    public AudioEventAreaType AUDIOEVENTAREATYPE {
        set {
            audioeventareatype = value;
        }
        get {
            return audioeventareatype;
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

    public string Audioassetentry {
        set {
            audioassetentry = value;
        }
        get {
            return audioassetentry;
        }
    }
}
