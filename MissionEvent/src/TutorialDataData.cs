/*
 * Holds one serializable tutorial record pairing a TutorialId enum value with a path string and a
 * title key string, each behind a pass-through property.
 */
using System;

[System.Serializable]
public class TutorialDataData
{
    [UnityEngine.SerializeField]
    private TutorialId tutorialid;
    public TutorialId TUTORIALID { get { return tutorialid; } set { this.tutorialid = value; } }
    [UnityEngine.SerializeField]
    private string tutorialpath;
    public string Tutorialpath { get { return tutorialpath; } set { this.tutorialpath = value; } }
    [UnityEngine.SerializeField]
    private string tutorialtitlekey;
    public string Tutorialtitlekey { get { return tutorialtitlekey; } set { this.tutorialtitlekey = value; } }
}
