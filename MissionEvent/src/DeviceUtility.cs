using UnityEngine;

/// <summary>
/// Device checks on the engine's SystemInfo.deviceModel; useLQ marks the low quality mode.
/// </summary>
public static class DeviceUtility
{
    public static bool useLQ = false;

    public static bool isDevice(string deviceName)
    {
        return string.Equals(SystemInfo.deviceModel, deviceName, System.StringComparison.OrdinalIgnoreCase);
    }

    public static bool isDeviceContainsName(string namePart)
    {
        string model = SystemInfo.deviceModel;
        return model != null && model.IndexOf(namePart, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
