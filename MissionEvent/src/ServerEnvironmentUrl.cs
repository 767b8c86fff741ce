/*
 * Serializable pair that links one ServerEnvironments value to a url string.
 */
using UnityEngine;

[System.Serializable]
public class ServerEnvironmentUrl
{
    public ServerEnvironments environment;
    public string url;
}
