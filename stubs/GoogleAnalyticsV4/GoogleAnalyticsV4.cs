// Stand-in for the Google Analytics V4 component: session starts and hits are recorded in memory; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public readonly List<string> Hits = new List<string>();

    public void StartSession() => Hits.Add("StartSession");
}
