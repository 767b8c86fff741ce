/*
 * Holds one serializable message record with an id, a dialog key, character icon name and bundle
 * strings, and a float active time, each exposed through a pass-through property.
 */
using System;

[System.Serializable]
public class SurgeryMessageCommonData
{
    [UnityEngine.SerializeField]
    private string messageid;
    public string Messageid { get { return messageid; } set { this.messageid = value; } }
    [UnityEngine.SerializeField]
    private string messagedialogkey;
    public string Messagedialogkey { get { return messagedialogkey; } set { this.messagedialogkey = value; } }
    [UnityEngine.SerializeField]
    private string charactericonname;
    public string Charactericonname { get { return charactericonname; } set { this.charactericonname = value; } }
    [UnityEngine.SerializeField]
    private string charactericonabundle;
    public string Charactericonabundle { get { return charactericonabundle; } set { this.charactericonabundle = value; } }
    /// <summary>
    /// The time is a float starting at 0. The setter accepts any value, including zero or
    /// negatives, without checks.
    /// </summary>
    [UnityEngine.SerializeField]
    private float messageactivetime;
    public float Messageactivetime { get { return messageactivetime; } set { this.messageactivetime = value; } }
}
