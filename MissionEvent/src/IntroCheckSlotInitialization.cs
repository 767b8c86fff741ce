/*
 * Keeps a singleton that survives scene loads and turns Spil SDK callbacks into flags that other
 * code can poll. Awake subscribes the handlers. Two handlers track whether player data and the
 * private game state have arrived, and a third records a game-state error. Two more handlers
 * record deep-link and push-notification rewards. The two reward properties are read-once: a read
 * that returns true clears the flag. A deep-link token is claimed as soon as it arrives, and a
 * failed claim clears its flag again.
 */
using System.Collections.Generic;
using SelriNex.Unity;
using SelriNex.Unity.Base;
using SelriNex.Unity.Base.SDK;
using SelriNex.Unity.Json;
using UnityEngine;

public class IntroCheckSlotInitialization : Singleton<IntroCheckSlotInitialization>
{
    private bool _spilPlayerDataReady;
    private bool _spilPrivateSaveReady;

    /// <summary>
    /// Set by the error callback, and recomputed by both readiness handlers as "not both ready
    /// yet".
    /// </summary>
    private bool _gameStateErrorOcurred;

    private bool _receivedDeepLinkReward;
    public bool SpilPlayerDataReady { get { return _spilPlayerDataReady; } }
    public bool SpilPrivateSaveReady { get { return _spilPrivateSaveReady; } }
    public bool SelriNextateErrorOcurred { get { return _gameStateErrorOcurred; } }
    /// <summary>
    /// Read-once: a read that returns true clears the flag. A second read returns false until
    /// another token arrives.
    /// </summary>
    public bool ReceivedDeepLinkReward
    {
        get {
            if ( _receivedDeepLinkReward ) {
                _receivedDeepLinkReward = false;
                return true;
            }
            return _receivedDeepLinkReward;
        }
    }
    private bool _receivedNotificationReward;
    /// <summary>
    /// Read-once like ReceivedDeepLinkReward. The matching response object stays in
    /// ReceivedNotificationRewardData after the flag is cleared.
    /// </summary>
    public bool ReceivedNotificationReward
    {
        get {
            if ( _receivedNotificationReward ) {
                _receivedNotificationReward = false;
                return true;
            }
            return _receivedNotificationReward;
        }
    }
    private PushNotificationRewardResponse _receivedNotificationRewardData;
    public PushNotificationRewardResponse ReceivedNotificationRewardData
    {
        get { return _receivedNotificationRewardData; }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps these subscriptions alive across scene changes. Both readiness flags
    /// are reset before subscribing, so only events raised later can set them.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        _spilPlayerDataReady = false;
        _spilPrivateSaveReady = false;

        Spil.Instance.OnGameStateUpdated += OnSelriNextateUpdated;

        Spil.Instance.OnPlayerDataAvailable += OnSpilPlayerDataAvailable;

        Spil.Instance.OnRewardTokenReceived += OnRewardTokenReceived;
        Spil.Instance.OnRewardTokenClaimFailed += OnRewardTokenClaimFailed;

        Spil.Instance.OnGameStateError += OnSelriNextateError;

        Spil.Instance.OnReward += OnSpilPushNotificationReward;
    }

    void OnSpilPushNotificationReward( PushNotificationRewardResponse rewardResponse )
    {
        GameLog.Log( "[PUSHNOTIFICATIONS]: Received push notification reward response." );
        GameLog.Log( "[PUSHNOTIFICATIONS]: " + JsonHelper.getJSONFromObject( rewardResponse ) );
        _receivedNotificationReward = true;
        // Overwrites any earlier response that has not been read, so only the latest push reward
        // is kept.
        _receivedNotificationRewardData = rewardResponse;
    }

    void OnSpilIAPRequestPurchase(string skuId)
    {
        GameLog.Log("IAP Request skuId:" + skuId);
    }

    void OnSelriNextateError(SpilErrorMessage errorMessage)
    {
        string errorLog = "[LOADPROFILE] Error receiving GameState: ";
        errorLog += "{ id: " + errorMessage.id;
        errorLog += ", name: " + errorMessage.name;
        errorLog += ", message: " + errorMessage.message + " }";
        GameLog.Log(errorLog);

        _gameStateErrorOcurred = true;
    }

    void OnSelriNextateUpdated(string access)
    {
        // Only the "private" access value marks the save as ready. Any other value is ignored.
        if (access == "private")
        {
            GameLog.Log("[LOADPROFILE] Spil private game state ready to use");
            _spilPrivateSaveReady = true;
            // Whichever readiness event comes first leaves the error flag true. For example, if
            // private state arrives first, this gives !(false && true) = true. Player data
            // arriving later then gives !(true && true) = false.
            _gameStateErrorOcurred = !(_spilPlayerDataReady && _spilPrivateSaveReady);
        }
    }

    void OnSpilPlayerDataAvailable()
    {
        GameLog.Log("[LOADPROFILE] Spil player data tready to use");
        _spilPlayerDataReady = true;
        _gameStateErrorOcurred = !(_spilPlayerDataReady && _spilPrivateSaveReady);
    }

    private void OnRewardTokenReceived( string token, List<RewardObject> reward, string rewardType )
    {
        // Set before the claim is sent. If the claim fails, OnRewardTokenClaimFailed clears the
        // flag, but only if it has not already been read.
        _receivedDeepLinkReward = true;
        GameLog.Log( "[DEEPLINKING] Received reward with token: " + token +
                         "-- Rewards: " + JsonHelper.getJSONFromObject( reward ) +
                         "-- For Type: " + rewardType );

        // Claims the token at once, with the same reward type it arrived with.
        Spil.Instance.ClaimToken( token, rewardType );
    }

    private void OnRewardTokenClaimFailed(string rewardType, SpilErrorMessage error)
    {
        _receivedDeepLinkReward = false;
        GameLog.Log("[DEEPLINKING] Error claiming reward for: " + rewardType + "-- With message: " + error.message );
    }
}
