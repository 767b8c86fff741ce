using System;
using System.Collections.Generic;

public class StaffSorterLogic
{
    // This sort only applies to the Session/Mission tray and to the Hospital staff list from the MainScene in Department creation.
    public static int categorySorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y, bool isDescending)
    {
        // If category is the same, sort by energy.
        StaffCategory categoryX = x.Key.STAFFCATEGORY;
        StaffCategory categoryY = y.Key.STAFFCATEGORY;
        if (categoryX == categoryY)
        {
            return energySorting(x, y, isDescending);
        }

        // Otherwise sort by category order.
        return c_staffSortingValues[categoryX] < c_staffSortingValues[categoryY] ? 1 : -1;
    }

    // This sort only applies to the Hopsital staff list from the MainScene in department edition mode.
    public static int categorySorting(StaffSlotController x, StaffSlotController y, bool isDescending)
    {
        // If category is the same, sort by energy.
        StaffCategory categoryX = x.CurrentStaffConfigData.STAFFCATEGORY;
        StaffCategory categoryY = y.CurrentStaffConfigData.STAFFCATEGORY;
        if (categoryX == categoryY)
        {
            return energySorting(x, y, isDescending);
        }

        // Otherwise sort by category order.
        return c_staffSortingValues[categoryX] < c_staffSortingValues[categoryY] ? 1 : -1;
    }

    public static int energySorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y, bool isDescending)
    {
        // Sort the opposite way when needed.
        int invertor = isDescending ? 1 : -1;

        // Get energy. Use dedication as energy, when user does not have this staff on its profile.
        float energyX = x.Value.ProfileData == null ? x.Key.Dedication : x.Value.ProfileData.EnergyCurrentFloat;
        float energyY= y.Value.ProfileData == null ? y.Key.Dedication : y.Value.ProfileData.EnergyCurrentFloat;

        // When energy is the same, sort by name.
        if (energyX == energyY)
        {
            return nameSorting(x, y);
        }

        // Otherwise sort by energy as requested.
        if (energyX > energyY)
        {
            return -1 * invertor;
        }

        return 1 * invertor;
    }

    public static int energySorting(StaffSlotController x, StaffSlotController y, bool isDescending)
    {
        // Sort the opposite way when needed.
        int invertor = isDescending ? 1 : -1;

        // Get energy. Use dedication as energy, when user does not have this staff on its profile.
        var staffX = x.GetStaffInfoCard().ProfileData;
        var staffY = y.GetStaffInfoCard().ProfileData;
        float energyX = staffX == null ? x.CurrentStaffConfigData.Dedication : staffX.EnergyCurrentFloat;
        float energyY = staffY == null ? y.CurrentStaffConfigData.Dedication : staffY.EnergyCurrentFloat;

        // Keep the busy staff apart from the available ones.
        bool isBusyX = UsedStaffManager.Instance.IsBusy(x.CurrentStaffData.StaffID) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(x.CurrentStaffData.StaffID);
        bool isBusyY = UsedStaffManager.Instance.IsBusy(y.CurrentStaffData.StaffID) || Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(y.CurrentStaffData.StaffID); 
        if (!isBusyX && isBusyY)
            return -1 * invertor;
        else if (isBusyX && !isBusyY)
            return 1 * invertor;
                
        // When energy is the same, sort by name.
        if (energyX == energyY)
        {
            return nameSorting(x, y);
        }

        // Otherwise sort by energy as requested.
        if (energyX > energyY)
        {
            return -1 * invertor;
        }

        return 1 * invertor;
    }

    public static int raritySorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y, bool isDescending)
    {
        // Sort the opposite way when needed.
        int invertor = isDescending ? 1 : -1;

        // Get rarity.
        StaffRank rarityX = x.Key.STAFFRANK;
        StaffRank rarityY = y.Key.STAFFRANK;

        // When rarity is the same, sort by name.
        if (rarityX == rarityY)
        {
            return nameSorting(x, y);
        }

        // Otherwise sort by rarity as requested.
        if (c_staffRankValues[rarityX] > c_staffRankValues[rarityY])
        {
            return -1 * invertor;
        }

        return 1 * invertor;
    }

    public static int statsSorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y, bool isDescending)
    {
        // Sort the opposite way when needed.
        int invertor = isDescending ? 1 : -1;

        // Get stat totals.
        float statTotalX = getTotalStatsForStaff(x);
        float statTotalY = getTotalStatsForStaff(y);

        // When stats are the same, sort by name.
        if (statTotalX == statTotalY)
        {
            return nameSorting(x, y);
        }

        // Otherwise sort by stats as requested.
        if (statTotalX > statTotalY)
        {
            return -1 * invertor;
        }

        return 1 * invertor;
    }

    // Get total stat amount for staff
    private static float getTotalStatsForStaff(KeyValuePair<StaffDataEntriesData, StaffInfoCard> staff)
    {
        float totalStats = 0;

        var profile = staff.Value.ProfileData;
        var config = staff.Key;

        if (profile != null)
        {
            totalStats = profile.getTotalStats();
        }
        else
        {
            // Without a profile, the config base stats are summed. For example, 10 + 20 + 30 gives
            // 60.
            totalStats = config.Dedication + config.Skill + config.Empathy;
        }
        
        return totalStats;
    }

    public static int availabilitySorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y, bool isDescending)
    {
        // Sort the opposite way when needed.
        int invertor = isDescending ? 1 : -1;

        // Get availability. This staff is available, if it has a profile data.
        bool availablityX = x.Value.ProfileData != null;
        bool availablityY = y.Value.ProfileData != null;

        // When availability is the same, sort by name.
        if (availablityX == availablityY)
        {
            return nameSorting(x, y);
        }

        // Otherwise sort by availability as requested.
        if (availablityX && !availablityY)
        {
            return -1 * invertor;
        }

        return 1 * invertor;
    }

    // Many sortings come to this method to break tie.
    private static int nameSorting(KeyValuePair<StaffDataEntriesData, StaffInfoCard> x, KeyValuePair<StaffDataEntriesData, StaffInfoCard> y)
    {
        string nameX = x.Key.Stafftypeid;
        string nameY = y.Key.Stafftypeid;

        // The tie-break is on the staff type id with string.CompareTo, which is culture-sensitive.
        // Equal ids compare as 0.
        return nameX.CompareTo(nameY);
    }

    // Many sortings come to this method to break tie.
    private static int nameSorting(StaffSlotController x, StaffSlotController y)
    {
        string nameX = x.CurrentStaffConfigData.Stafftypeid;
        string nameY = y.CurrentStaffConfigData.Stafftypeid;

        // Needs CurrentStaffConfigData on both slots, or a NullReferenceException is thrown.
        return nameX.CompareTo(nameY);
    }

    // These dictionaries handle the scoring to compare quickly staffs rarity and staff category.
    private static Dictionary<StaffCategory, int> c_staffSortingValues = new Dictionary<StaffCategory, int>
    {
        { StaffCategory.NURSE, 4 },
        { StaffCategory.DOCTOR, 3 },
        { StaffCategory.SURGEON, 2 },
        { StaffCategory.PARAMEDIC, 1 },
        { StaffCategory.AUXILIARY, 0 },
    };

    private static Dictionary<StaffRank, int> c_staffRankValues = new Dictionary<StaffRank, int>
    {
        { StaffRank.GOLD, 2 },
        { StaffRank.SILVER, 1 },
        { StaffRank.NONE, 0 },
    };
}
