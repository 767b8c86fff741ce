using System;
using UnityEngine;

public class ProfileStaffData
{
    public ProfileStaffData(int staffId, string staffType, float skill, float empathy, float dedication)
    {
        StaffID = staffId;
        StaffTypeID = staffType;
        Skill = skill;
        Empathy = empathy;
        Dedication = dedication;
        // Efficiency is set before energy. Energy setup reads the staff configuration, so
        // StaffTypeID must already be assigned.
        CalculateStaffEfficiency();

        // true fills current energy to the new maximum.
        initializeStaffEnergy(true);
    }

    public int StaffID { get; set; }
    public string StaffTypeID { get; set; }
    public float Efficiency { get; set; }
    public float Skill { get; set; }
    public float Empathy { get; set; }
    public float Dedication { get; set; }

    /// <summary>
    /// Write-only int setter that stores into the float property. Reads go through EnergyBaseFloat.
    /// The same holds for the maximum and current setters below.
    /// </summary>
    public int EnergyBase
    {
        set
        {
            EnergyBaseFloat = value;
        }
    }
    public float EnergyBaseFloat { get; set; }

    public int EnergyMaximum
    {
        set
        {
            EnergyMaximumFloat = value;
        }
    }
    public float EnergyMaximumFloat { get; set; }

    public int EnergyCurrent
    {
        set
        {
            EnergyCurrentFloat = value;
        }
    }
    public float EnergyCurrentFloat { get; set; }

    /// <summary>
    /// UTC file time of the last regeneration point. -1 means no regeneration has started.
    /// </summary>
    public long EnergyRegenerationStartTime { get; set; }

    #region Efficiency
    public void CalculateStaffEfficiency()
    {
        // Fixed at 100 regardless of Skill, Empathy or Dedication.
        Efficiency = 100.0f;
    }
    #endregion


    #region Training
    public float getTotalStats()
    {
        return Skill + Empathy + Dedication;
    }

    public float getTotalCollectedPointsForTrainingStat(TrainingItemTypes trainingType)
    {
        float totalCollectedPoints = 0;
        switch (trainingType)
        {
            case TrainingItemTypes.Skill:
                totalCollectedPoints = Skill;
                break;
            case TrainingItemTypes.Empathy:
                totalCollectedPoints = Empathy;
                break;
            case TrainingItemTypes.Dedication:
                totalCollectedPoints = Dedication;
                break;
        }
        // A training type not listed above yields 0 points.
        return totalCollectedPoints;
    }

    public int getCurrentLevelForTrainingStat(TrainingItemTypes trainingStat)
    {
        StaffDataEntriesData staffInfo;
        if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(StaffTypeID, out staffInfo))
            return getCurrentLevelForTrainingStat(staffInfo, trainingStat);
        // A staff type missing from the configuration gives level 0.
        return 0;
    }

    public int getCurrentLevelForTrainingStat(StaffDataEntriesData staffDataEntry, TrainingItemTypes trainingStat)
    {
        float pointsUntilNextLevel = 0;
        float pointsRemainingForNextLevel = 0;

        return getCurrentLevelForTrainingStat(staffDataEntry, trainingStat, out pointsRemainingForNextLevel, out pointsUntilNextLevel);
    }

    public int getCurrentLevelForTrainingStat(StaffDataEntriesData staffDataEntry, TrainingItemTypes trainingStat, out float pointsRemainingForNextLevel, out float pointsUntilNextLevel)
    {
        //Get the collected points for this training stat
        float totalTrainingPoints = getTotalCollectedPointsForTrainingStat(trainingStat);
        
        return Singleton<DataManager>.Instance.getCurrentTrainingStatLevelByStaffType(staffDataEntry, trainingStat, totalTrainingPoints, out pointsRemainingForNextLevel, out pointsUntilNextLevel);

    }

    public float getTrainingStatBoostForCurrentLevel(TrainingItemTypes trainingStat)
    {
        StaffDataEntriesData staffInfo;
        if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(StaffTypeID, out staffInfo))
        {
            int currentLevel = getCurrentLevelForTrainingStat(staffInfo, trainingStat);
            return Singleton<DataManager>.Instance.getTrainingStatBoostForLevel(StaffTypeID, trainingStat, currentLevel);
        }
        // An unconfigured staff type gives no boost.
        return 0;
    }


    #endregion


    #region Meta Data
    public string GetEfficiencyIconPath()
    {
        StaffDataEntriesData staffInfo = null;
        if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(StaffTypeID, out staffInfo))
        {
            return staffInfo.Efficiencyiconassetname;
        }
        return string.Empty;
    }

    public static string GetLocalizationKeyForStaffCategory(StaffCategory staffCat)
    {
        switch (staffCat)
        {
            case StaffCategory.NURSE:
                return "StaffInfo/Category_Nurse";
            case StaffCategory.AUXILIARY:
                return "StaffInfo/Category_Auxiliary";
            case StaffCategory.DOCTOR:
                return "StaffInfo/Category_Doctor";
            case StaffCategory.PARAMEDIC:
                return "StaffInfo/Category_Paramedic";
            case StaffCategory.SURGEON:
                return "StaffInfo/Category_Surgeon";
            case StaffCategory.NONE:
                return "StaffInfo/Category_All";
        }
        // Categories not listed above yield an empty key.
        return string.Empty;
    }

    /**
     * Calculates the base and maximum for energy.
     * @param resetCurrentEnergy if you want to have at this point the current energy filled, use true.
     */
    public void initializeStaffEnergy(bool resetCurrentEnergy)
    {
        StaffDataEntriesData staffInfo;
        // With a null or unconfigured type, base and maximum keep their old values. For a new
        // record these are 0, so current energy is reset to 0.
        if (StaffTypeID != null && Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(StaffTypeID, out staffInfo))
        {
            EnergyBaseFloat = staffInfo.Energybase;
            EnergyMaximumFloat = EnergyBaseFloat + getTrainingStatBoostForCurrentLevel(TrainingItemTypes.Dedication);
        }

        // Clamps current energy down when the maximum has shrunk, for example after a lower
        // configured base.
        if (resetCurrentEnergy || EnergyCurrentFloat > EnergyMaximumFloat)
        {
            EnergyCurrentFloat = EnergyMaximumFloat;
        }
    }

    /**
     * Only updates the energy max
     */
    public void updateStaffEnergyMax(bool resetCurrentEnergy)
    {
        // Unlike initializeStaffEnergy, the base is not reloaded and current energy is not
        // clamped. If the maximum drops, current energy stays above it until the next
        // updateEnergy.
        EnergyMaximumFloat = EnergyBaseFloat + getTrainingStatBoostForCurrentLevel(TrainingItemTypes.Dedication);
        if (resetCurrentEnergy)
        {
            EnergyCurrentFloat = EnergyMaximumFloat;
        }
    }

    public bool isAtFullEnergy()
    {
        return EnergyCurrentFloat >= EnergyMaximumFloat;
    }

    /**
     * Provide the amount you want to update this to, negative ou positive number.
     */
    public void updateEnergy(float amount)
    {
        // Any spend restarts the regeneration clock, so time already counted toward the next cycle
        // is discarded.
        if (amount < 0)
        {
            EnergyRegenerationStartTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
        }
        EnergyCurrentFloat = EnergyCurrentFloat + amount;
        // Energy is kept within 0 to maximum, so any gain past the maximum is dropped.
        EnergyCurrentFloat = Mathf.Clamp(EnergyCurrentFloat, 0, EnergyMaximumFloat);
    }

    /**
     * Everytime you want to check if you can assign this staff to something that consumes energyToConsume points of this staff this is what you call.
     */
    public bool hasEnoughEnergyToBeAssigned(float energyToConsume, bool requireMinimumEnergyAmount = false)
    {
        //energyToCOnsume should be a negative amount
        if (energyToConsume < 0)
        {
            // With the flag, current energy must cover the whole cost. For example, with 5 energy
            // a cost of -5 passes and -6 fails. Without the flag, any energy above 0 passes, and
            // the spend is later clamped at 0. A zero or positive cost always passes.
            if(requireMinimumEnergyAmount)
            {
                return EnergyCurrentFloat >= Mathf.Abs(energyToConsume);
            }
            return EnergyCurrentFloat > 0;
        }

        return true;
    }

    /***
     * Return seconds until full energy regeneration. Must test for -1 if the value is full.
     */
    public float getSecondsUntilFullEnergyRegeneration(float secondsPerRegenerationCycle, float amountToRegeneratePerCycle)
    {
        // Returns -1 when energy is full or no regeneration start time is set.
        if(isAtFullEnergy() || EnergyRegenerationStartTime == -1)
        {
            return -1;
        }
        //Duration since the start of the regeneration
        TimeSpan elapsedTime = Singleton<TimeManager>.Instance.CurrentTime - DateTime.FromFileTimeUtc(EnergyRegenerationStartTime);
        
        //How much we have to regenerate in full and what total seconds this takes
        float totalSeconds = (EnergyMaximumFloat - EnergyCurrentFloat) * secondsPerRegenerationCycle / amountToRegeneratePerCycle;
        
        //Get the duration remaining from total minus worked period
        totalSeconds = totalSeconds - (float) elapsedTime.TotalSeconds;

        // Example: max 10, current 4, 60 s cycles restoring 2 each. That gives (10-4)*60/2 = 180
        // s, and with 50 s elapsed the result is 130 s. The result goes negative when an update is
        // overdue. A per-cycle amount of 0 gives infinity.
        return totalSeconds;
    }

    public float getSecondsForFullEnergyRegeneration(float secondsPerRegenerationCycle, float amountToRegeneratePerCycle)
    {
        //How much we have to regenerate in full and what total seconds this takes. Don't care current energy in this case. Just max.
        float totalSeconds = EnergyMaximumFloat * secondsPerRegenerationCycle / amountToRegeneratePerCycle;

        // Time from empty to full. For example, max 10 with 60 s cycles restoring 2 each gives 300
        // s.
        return totalSeconds;
    }

    /**
     * Syncs everything and updates start time accordingly.
     * Returns true if there was an update.
     */
    public bool checkForEnergyRegenerationUpdate(DateTime currentTime, float secondsPerRegenerationCycle, float amountToRegeneratePerCycle)
    {
        //If the staff already has full energy we don't need to check for updating anything, just return
        if (isAtFullEnergy())
        {
            // Returns before the time checks, so a full staff's start time is left unchanged.
            return false;
        }

        //If start time is invalid return.
        if (EnergyRegenerationStartTime == -1)
        {
            GameLog.LogError("checkForEnergyRegenerationTotalProgress(): staff " + StaffTypeID + " with EnergyRegenerationStartTime -1. Will force to current time to avoid further issues.");
            // Starts the clock now so the next call can make progress.
            EnergyRegenerationStartTime = currentTime.ToFileTimeUtc();
            return false;
        }

        DateTime lastUpdateTime = DateTime.FromFileTimeUtc(EnergyRegenerationStartTime);

        //If the user may have changed time, reset and exit 
        if(currentTime < lastUpdateTime)
        {
            GameLog.EnergyLog("checkForEnergyRegenerationTotalProgress(): probably cheating, reset the start time");
            // The clock moved backwards. Restarting from now discards any time already
            // accumulated.
            EnergyRegenerationStartTime = currentTime.ToFileTimeUtc();
            return false;
        }

        //Difference between lastUpdateTime and current
        TimeSpan elapsedPeriod = currentTime - lastUpdateTime;
        // Only whole cycles count. For example, 70 min elapsed with 20 min cycles gives 3 cycles.
        // The start then moves forward 60 min, so the remaining 10 min carry into the next check.
        // A positive update leaves the start time alone, and updateEnergy clamps the gain at the
        // maximum.
        float seconds = (float)elapsedPeriod.TotalSeconds;

        //Should we update?
        if(seconds >= secondsPerRegenerationCycle)
        {
            //Get number of regenerations (ie: for 20 minutelly regeneration and 70 minutes total => 3 regenerations for 3 charges and 10 other minutes)
            int numberOfTotalCycles = (int)(seconds / secondsPerRegenerationCycle);

            //Get amount to update
            float amountToUpdate = amountToRegeneratePerCycle * numberOfTotalCycles;

            //Update
            updateEnergy(amountToUpdate);

            //Get last regeneration
            lastUpdateTime += TimeSpan.FromSeconds(numberOfTotalCycles * secondsPerRegenerationCycle);

            //Reset start time
            EnergyRegenerationStartTime = lastUpdateTime.ToFileTimeUtc();

            return true;
        }

        return false;
    }
    #endregion

}
