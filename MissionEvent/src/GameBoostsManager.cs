/*
 * Tracks game boosts for the local profile in three sets: active, completed but unclaimed, and
 * requested placeholders that have not started. startBoostsData must run first; it binds to the
 * profile's boost list, sorts each saved entry into active or completed by IsValid, sets
 * IsInitialized and starts a coroutine that ends expired boosts every half second. StartGameBoost
 * moves a boost into the active set and the profile list, ending it moves it to the completed set,
 * and ClaimCompletedGameBoost drops it from both the completed set and the profile list. Listeners
 * learn of starts and ends through OnGameBoostStart and OnGameBoostEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 0649

public class GameBoostsManager : Singleton<GameBoostsManager>
{
    /// <summary>
    /// Active boosts are kept twice, as a dictionary for lookup by id and as a list for ordered
    /// scans; every add or remove touches both.
    /// </summary>
    private Dictionary<string, GameBoostStatus> activeGameBoostsDict { get; set; }
    private List<GameBoostStatus> activeGameBoostsList { get; set; }
    /// <summary>
    /// Placeholders handed out by GetGameBoostById for unknown ids, with startTime set to
    /// long.MaxValue; StartGameBoost reuses them so a caller holding one sees it start.
    /// </summary>
    private Dictionary<string, GameBoostStatus> requestedGameBoostsDict { get; set; }

    /// <summary>
    /// Same list object as the profile's ProfileGameBoostsStatus, so adding or removing here
    /// changes the saved profile data directly.
    /// </summary>
    private List<ProfileGameBoostStatus> allBoosts;
    private List<GameBoostStatus> completedGameBoostsList { get; set; }
    private Dictionary<string, GameBoostStatus> completedGameBoostsDict { get; set; }

    private YieldInstruction waitTime = new WaitForSeconds(0.5f);

    public System.Action<GameBoostStatus> OnGameBoostStart = delegate { };
    public System.Action<GameBoostStatus> OnGameBoostEnd = delegate { };

    public bool IsInitialized { get; private set; }

    public void startBoostsData()
    {
        activeGameBoostsList  = new List<GameBoostStatus>();
        activeGameBoostsDict = new Dictionary<string, GameBoostStatus>();

        requestedGameBoostsDict = new Dictionary<string, GameBoostStatus>();

        completedGameBoostsList = new List<GameBoostStatus>();
        completedGameBoostsDict = new Dictionary<string, GameBoostStatus>();

        allBoosts = Singleton<ProfileManager>.Instance.LocalProfileData.ProfileGameBoostsStatus;

        if (allBoosts == null || allBoosts.Count == 0)
        {
            GameLog.Log("There are no boosts active. Skipping game boosts intialization");
        }
        else
        {
            HandleGameBoostsFromProfile();
        }
        // Set even when the profile has no boosts, so later starts work from an empty state.
        IsInitialized = true;
        StartCoroutine(UpdateCoroutine());

    }

    private void HandleGameBoostsFromProfile()
    {
        for (int i = 0, count = allBoosts.Count; i < count; i++)
        {
            var gameBoost = new GameBoostStatus(allBoosts[i]);
            // IsValid is false for an empty id, a start still in the future or an elapsed end, and
            // all of these land in the completed set. With two saved entries of the same id the
            // dictionary keeps the later one while the list holds both.
            if (gameBoost.IsValid)
            {
                activeGameBoostsDict[gameBoost.boostId] = gameBoost;
                activeGameBoostsList.Add(gameBoost);
            }
            else
            {
                completedGameBoostsDict[gameBoost.boostId] = gameBoost;
                completedGameBoostsList.Add(gameBoost);
            }
        }
    }

    public bool IsGameBoostCompleted(string boostId)
    {
        return completedGameBoostsDict.ContainsKey(boostId);
    }

    public void ClaimCompletedGameBoost(string boostId)
    {
        // Both indexes are found before anything is removed; only the first match in each list is
        // dropped.
        var index = completedGameBoostsList.FindIndex(x => x.boostId == boostId);
        var allBoostsIndex = allBoosts.FindIndex(x => x.boostId == boostId);
        
        if (index >= 0 && completedGameBoostsDict.Remove(boostId))
        {
            completedGameBoostsList.RemoveAt(index);
        }
        else
        {
            GameLog.LogWarning($"Couldn't find game boost with id: {boostId} to claim, either this game boost isn't completed or it doesn't exist");
        }

        // The profile entry is removed whether or not the completed lookup succeeded.
        if (allBoostsIndex >= 0)
        {
            allBoosts.RemoveAt(allBoostsIndex);
        }
    }

    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            // This unity update is a little hacky, but currently necessary If Endtime is to be calculated on every device for absolute time
            var toRemove = new List<GameBoostStatus>();

            // Expired boosts are collected first and ended in a second pass, because EndGameBoost
            // removes from activeGameBoostsList and would shift the indexes of this loop.
            for (int i = 0, count = activeGameBoostsList.Count; i < count; i++)
            {
                if (activeGameBoostsList[i].HasExpired)
                {
                    toRemove.Add(activeGameBoostsList[i]);
                }
            }

            for (int i = 0, count = toRemove.Count; i < count; i++)
            {
                EndGameBoost(toRemove[i].boostId);
            }

            yield return waitTime;
        }
    }

    public bool StartGameBoost(string boostId, int level)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call StartBoost with id {boostId} but GameBoostManager is not initialized");
            return false;
        }

        GameBoostStatus gameBoost = null;
        // Only an active id is rejected; an id that is merely completed can start again and
        // replaces its completed entry when it ends.
        if (activeGameBoostsDict.TryGetValue(boostId, out gameBoost)) // We can't start boosts if we already have that boost started.
        {
            GameLog.LogError($"Unable to start boost id [{boostId}] because it's already started");
            return false;
        }

        // A requested placeholder is reused and taken out of the requested set, so the object a
        // caller got from GetGameBoostById becomes the active one.
        if (!requestedGameBoostsDict.TryGetValue(boostId, out gameBoost))
        {
            gameBoost = new GameBoostStatus(boostId, level);
        }
        else
        {
            requestedGameBoostsDict.Remove(boostId);
        }
        
        // These overwrite the placeholder's long.MaxValue and any level stored by an earlier
        // GetGameBoostById call.
        gameBoost.startTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
        gameBoost.level = level;

        lock (activeGameBoostsDict)
        {
            // A profile without a boost list gets a new one, attached to the profile so the save
            // below includes it.
            if (allBoosts == null)
            {
                allBoosts = new List<ProfileGameBoostStatus>();
                Singleton<ProfileManager>.Instance.LocalProfileData.ProfileGameBoostsStatus = allBoosts;
            }

            allBoosts.Add(gameBoost);
            activeGameBoostsDict.Add(gameBoost.boostId, gameBoost);
            activeGameBoostsList.Add(gameBoost);
            OnGameBoostStart(gameBoost);
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);

        // Right after the start, timeRemaining is about the full duration, for example 30 minutes
        // for a span of 30.
        Singleton<AnalyticsManager>.Instance.GameBoostStart(gameBoost.boostId, gameBoost.boostData.GAMEBOOSTTYPE, gameBoost.timeRemaining, gameBoost.boostData.Effectmultiplier);

        return true;
    }

    public bool EndGameBoost(string boostId)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call EndGameBoost with id {boostId} but GameBoostManager is not initialized");
            return false;
        }

        var gameBoost = activeGameBoostsDict.TryGetValueWithDefaultReturn(boostId, null);
        if (gameBoost == null)
        {
            return false;
        }

        EndGameBoost(gameBoost);

        return true;
    }

    private void EndGameBoost(GameBoostStatus gameBoost)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call EndGameBoost with id {gameBoost.boostId} but GameBoostManager is not initialized");
            return;
        }

        GameLog.Log($"Ending Game Boost: {gameBoost.boostId}:{gameBoost.boostData.Name} of type : {gameBoost.boostData.Desc}");

        // Listeners run before the boost leaves the active set, so IsBoostActive still returns
        // true for it during OnGameBoostEnd.
        OnGameBoostEnd(gameBoost);
        // An entry still completed and unclaimed from an earlier run of this id is replaced.
        completedGameBoostsList.RemoveAll(x => x.boostId == gameBoost.boostId);
        completedGameBoostsList.Add(gameBoost);
        completedGameBoostsDict[gameBoost.boostId] = gameBoost;
        activeGameBoostsDict.Remove(gameBoost.boostId);
        activeGameBoostsList.Remove(gameBoost);
    }

    public GameBoostStatus GetFirstActiveGameBoost()
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call GetFirstActiveGameBoost but GameBoostManager is not initialized");
            return null;
        }

        return activeGameBoostsList.FirstOrDefault();
    }

    public List<GameBoostStatus> GetActiveGameBoosts()
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call GetActiveGameBoosts but GameBoostManager is not initialized");
            return null;
        }

        // Returns the live list, not a copy; it changes as boosts start and end.
        return activeGameBoostsList;
    }

    public GameBoostStatus GetActiveGameBoostStatus(string boostId)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call GetActiveGameBoostStatus with id {boostId} but GameBoostManager is not initialized");
            return null;
        }

        return activeGameBoostsDict.TryGetValueWithDefaultReturn(boostId, null);
    }

    public GameBoostStatus GetActiveGameBoostStatusByType(GameBoostType gameBoostType)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call GetActiveGameBoostStatusByType with type {gameBoostType} but GameBoostManager is not initialized");
            return null;
        }

        return activeGameBoostsList.FirstOrDefault(w=>w.boostData.GAMEBOOSTTYPE == gameBoostType);
    }

    public GameBoostStatus GetGameBoostById(string boostId, int level)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call GetGameBoostById with id {boostId} but GameBoostManager is not initialized");
            return null;
        }

        GameBoostStatus status = null;

        // Lookup order is active, then completed, then requested; only the requested case updates
        // the stored level.
        if (activeGameBoostsDict.TryGetValue(boostId, out status))
        {
            return status; // If our boost is started (active) already we can just return that.
        }
        else if (completedGameBoostsDict.TryGetValue(boostId, out status))
        {
            return status;
        }
        else if (requestedGameBoostsDict.TryGetValue(boostId, out status))
        {
            status.level = level;
            return status;
        }

        // If the boost isn't known yet we return a GameBoostStatus that never starts.
        status = new GameBoostStatus(boostId, level);
        // The constructor stamped the current time; long.MaxValue replaces it so HasStarted and
        // IsValid stay false until StartGameBoost sets a real start.
        status.startTime = long.MaxValue;
        requestedGameBoostsDict[boostId] = status;
        return status;
    }

    public bool IsBoostActive(string boostId)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call IsBoostActive with id {boostId} but GameBoostManager is not initialized");
            return false;
        }

        return activeGameBoostsDict.ContainsKey(boostId);
    }

    public bool IsBoostActive(GameBoostType gameBoostType)
    {
        if (!IsInitialized)
        {
            GameLog.LogError($"Trying to call IsBoostActive with type {gameBoostType} but GameBoostManager is not initialized");
            return false;
        }

        return activeGameBoostsList.Any(w => w.boostData.GAMEBOOSTTYPE == gameBoostType);
    }

    public bool IsAnyBoostActive
    {
        get { return IsInitialized && activeGameBoostsDict.Count > 0; }
    }

    public bool IsAnyBoostCompletedButNotClaimed
    {
        // Counts every completed entry, including saved ones found invalid at load.
        get { return IsInitialized && completedGameBoostsList.Count > 0; }
    }
}
