using UnityEngine;

/// <summary>
/// The game's log, on the engine's Debug. Normal logs are muted while hideNormalLogs is set (fast
/// simulation); warnings and errors always show.
/// </summary>
public static class GameLog
{
    public static bool hideNormalLogs = false;

    public static void Log(string message)
    {
        if (!hideNormalLogs)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void IAPLog(string message)
    {
        Log("[IAP] " + message);
    }

    public static void EnergyLog(string message)
    {
        Log("[ENERGY] " + message);
    }

    public static void AnalyticsLog(string message)
    {
        Log("[ANALYTICS] " + message);
    }

    public static void MissionSeasonLog(string message)
    {
        Log("[MISSIONSEASON] " + message);
    }
}
