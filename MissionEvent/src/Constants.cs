using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared constants and helpers: SDK reasons and locations, number and time formatting with the
/// localized symbols, enum parsing and a few geometry helpers.
/// </summary>
public static class Constants
{
    public static readonly CultureInfo englishCultureInfo = new CultureInfo("en-US");

    #region SDK reasons and locations
    public const string REASON_CANCEL = "Cancel";
    public const string REASON_CONSUMABLE = "Consumable";
    public const string REASON_DEPARTMENT = "Department";
    public const string REASON_DEPARTMENT_CONSTRUCTION = "DepartmentConstruction";
    public const string REASON_DEPARTMENT_UPGRADE = "DepartmentUpgrade";
    public const string REASON_EVENT_MISSION_REWARD = "EventMissionReward";
    public const string REASON_EVENT_REWARD_GIVEN = "EventRewardGiven";
    public const string REASON_HOSPITAL_EXPANSION = "HospitalExpansion";
    public const string REASON_HOSPITAL_LOGO_UPDATE = "HospitalLogoUpdate";
    public const string REASON_RESEARCH = "Research";
    public const string REASON_REWARD_MISSION = "RewardMission";
    public const string REASON_REWARD_VIDEO = "RewardVideo";
    public const string REASON_RUSH_DISCHARGE = "RushDischarge";
    public const string REASON_RUSH_PASSIVE_MISSION = "RushPassiveMission";
    public const string REASON_STAFF_POPUPOFFER = "StaffPopupOffer";
    public const string REASON_STAFF_PURCHASE_DUPLICATE = "StaffPurchaseDuplicate";
    public const string REASON_STAFF_PURCHASE_NORMAL = "StaffPurchaseNormal";
    public const string REASON_STAFF_PURCHASE_PREMIUM = "StaffPurchasePremium";
    public const string REASON_STAFF_UPGRADE = "StaffUpgrade";
    public const string REASON_TRAINING_CARD = "TrainingCard";
    public const string REASON_TRAINING_PURCHASE_NORMAL = "TrainingPurchaseNormal";
    public const string REASON_TRAINING_PURCHASE_PREMIUM = "TrainingPurchasePremium";

    public const string SLOT_CONSUMABLEUSE = "ConsumableUse";
    public const string SLOT_DATA_MIGRATION = "DataMigration";
    public const string SLOT_EVENT_SCREEN = "EventScreen";
    public const string SLOT_INFOSCREEN = "InfoScreen";
    public const string SLOT_INITIALIZATION = "Initialization";
    public const string SLOT_ITEMUSE = "ItemUse";
    public const string SLOT_MISSIONSCREEN = "MissionScreen";
    public const string SLOT_POPUPOFFER = "PopupOffer";
    public const string SLOT_RESEARCHSCREEN = "ResearchScreen";
    public const string SLOT_REWARD = "Reward";
    public const string SLOT_STAFFSCREEN = "StaffScreen";
    public const string SLOT_STORE = "Store";
    #endregion

    public const string HIGHLIGHT_TRAY = "Tray_";

    // The consumable offers of the store, in the order they are shown.
    public static readonly string[] CONSUMABLE_OFFERS_IN_STORE = { "StoreConsumable_Insurance", "StoreConsumable_Campaign", "StoreConsumable_Hypothermy" };

    public static readonly List<DepartmentType> InvalidDepartmentsForStaffAsignment = new List<DepartmentType>
    {
        DepartmentType.NONE, DepartmentType.EMPTY, DepartmentType.COVERED, DepartmentType.EXPANSION_FLOOR,
    };

    public enum TimeFormatLevelOfDetail
    {
        Days,
        Hours,
        Minutes,
        Seconds,
    }

    public static class ObjectiveAmountType
    {
        // Counted from the stat's value when the goal starts.
        public const global::ObjectiveAmountType ANYTIME = global::ObjectiveAmountType.Local;
    }

    #region Time format
    private static string _daysSymbol = "d";
    private static string _hoursSymbol = "h";
    private static string _minutesSymbol = "m";
    private static string _secondsSymbol = "s";

    /// <summary>
    /// Takes the time unit symbols from the current language.
    /// </summary>
    public static void localizeTimeSymbols()
    {
        _daysSymbol = LocalizedOr("General/Time_Days_Symbol", _daysSymbol);
        _hoursSymbol = LocalizedOr("General/Time_Hours_Symbol", _hoursSymbol);
        _minutesSymbol = LocalizedOr("General/Time_Minutes_Symbol", _minutesSymbol);
        _secondsSymbol = LocalizedOr("General/Time_Seconds_Symbol", _secondsSymbol);
    }

    private static string LocalizedOr(string term, string fallback)
    {
        // A term the language lacks comes back empty or as the term itself.
        string value = I2.Loc.ScriptLocalization.Get(term);
        return string.IsNullOrEmpty(value) || value == term ? fallback : value;
    }

    /// <summary>
    /// "1d 4h", "3h 20m", "5m 10s", "42s": the two largest units; with showAllUnits every unit from
    /// the largest non-zero one down to seconds.
    /// </summary>
    public static string formatTime(TimeSpan time, bool showAllUnits = false)
    {
        if (time < TimeSpan.Zero)
        {
            time = TimeSpan.Zero;
        }

        List<string> parts = new List<string>();
        int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        string[] symbols = { _daysSymbol, _hoursSymbol, _minutesSymbol, _secondsSymbol };
        int first = 0;
        while (first < 3 && values[first] == 0)
        {
            first++;
        }
        int last = showAllUnits ? 3 : Math.Min(first + 1, 3);
        for (int i = first; i <= last; i++)
        {
            parts.Add(values[i] + symbols[i]);
        }
        return string.Join(" ", parts.ToArray());
    }

    public static void formatTimeAndSetText(Text label, TimeSpan time, bool showAllUnits = false)
    {
        if (label != null)
        {
            label.text = formatTime(time, showAllUnits);
        }
    }

    /// <summary>
    /// Every unit from the largest non-zero one down to the given level of detail.
    /// </summary>
    public static string formatTimeCustom(TimeSpan time, TimeFormatLevelOfDetail levelOfDetail)
    {
        if (time < TimeSpan.Zero)
        {
            time = TimeSpan.Zero;
        }

        int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        string[] symbols = { _daysSymbol, _hoursSymbol, _minutesSymbol, _secondsSymbol };
        int last = (int)levelOfDetail;
        int first = 0;
        while (first < last && values[first] == 0)
        {
            first++;
        }
        List<string> parts = new List<string>();
        for (int i = first; i <= last; i++)
        {
            parts.Add(values[i] + symbols[i]);
        }
        return string.Join(" ", parts.ToArray());
    }
    #endregion

    /// <summary>
    /// The amount with the group separators of the player's culture.
    /// </summary>
    public static string GetCultureLocalizedAmount(int amount)
    {
        InitializationManager initialization = Singleton<InitializationManager>.Instance;
        CultureInfo culture = initialization != null && initialization.CultureInfo != null ? initialization.CultureInfo : englishCultureInfo;
        return amount.ToString("N0", culture);
    }

    /// <summary>
    /// Replaces the player and hospital name tags of a localized text.
    /// </summary>
    public static string ParsePlayerAndHospitalName(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        LocalProfileData profile = Singleton<ProfileManager>.Instance.LocalProfileData;
        return text.Replace("{PLAYER_NAME}", profile.PlayerName).Replace("{HOSPITAL_NAME}", profile.HospitalName);
    }

    /// <summary>
    /// Parses a configuration value into an enum value, ignoring case; an unknown value gives the
    /// enum's default (its first value, NONE for the departments).
    /// </summary>
    public static T ParseEnum<T>(string value) where T : struct
    {
        T result;
        if (!string.IsNullOrEmpty(value) && Enum.TryParse<T>(value.Trim(), true, out result))
        {
            return result;
        }
        GameLog.LogWarning("[Constants] Cannot parse '" + value + "' as " + typeof(T).Name);
        return default(T);
    }

    public static int RoundToClosestInt(float value)
    {
        return (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// The point of segment a-b closest to point.
    /// </summary>
    public static Vector3 closestPointOnLine(Vector3 a, Vector3 b, Vector3 point)
    {
        Vector3 segment = b - a;
        float lengthSquared = Vector3.Dot(segment, segment);
        if (lengthSquared <= 0f)
        {
            return a;
        }
        float t = Mathf.Clamp01(Vector3.Dot(point - a, segment) / lengthSquared);
        return a + segment * t;
    }

    /// <summary>
    /// Whether segments p1-p2 and p3-p4 cross; a and b are the crossing's fractions along each.
    /// </summary>
    public static bool hasLineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref float a, ref float b)
    {
        Vector2 r = p2 - p1;
        Vector2 s = p4 - p3;
        float denominator = r.x * s.y - r.y * s.x;
        if (Mathf.Abs(denominator) < 1e-8f)
        {
            return false;
        }
        Vector2 qp = p3 - p1;
        a = (qp.x * s.y - qp.y * s.x) / denominator;
        b = (qp.x * r.y - qp.y * r.x) / denominator;
        return a >= 0f && a <= 1f && b >= 0f && b <= 1f;
    }

    public static void changeLayersRecursively(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            changeLayersRecursively(child, layer);
        }
    }

    public static string GetDepartmentLocalizedNameByCategory(DepartmentType type)
    {
        DepartmentDataEntriesData data;
        if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(type, out data))
        {
            return I2.Loc.ScriptLocalization.Get(data.Namelocalizedkey);
        }
        return type.ToString();
    }

    /// <summary>
    /// The rich-text colour tag that opens a department's variable in the info pop-up, by its logic.
    /// </summary>
    public static string GetColorForDepartmentVariableInfo(DepartmentLogicType logicType)
    {
        switch (logicType)
        {
            case DepartmentLogicType.PatientGenerator:
                return "<color=#3FA9F5>";
            case DepartmentLogicType.CashGenerator:
            case DepartmentLogicType.SecondaryCashGenerator:
                return "<color=#7AC943>";
            case DepartmentLogicType.CashLimiter:
                return "<color=#FF931E>";
            case DepartmentLogicType.EnergyRegenerator:
                return "<color=#FFD400>";
            case DepartmentLogicType.Research:
                return "<color=#B166CC>";
            default:
                return "<color=#FFFFFF>";
        }
    }
}
