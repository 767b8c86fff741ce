/*
 * Holds the current player's save state in memory and moves it to and from Unity PlayerPrefs. Load
 * reads plain values with GetInt and GetString, and most collections as Newtonsoft JSON with type
 * names off; when a key is absent it falls back to an empty collection or a sentinel value.
 * initAfterLoad must run after Load: it derives the ad cooldown ends from the loaded ticks and
 * marks the first load as done. Reset deletes the stored keys and clears the collections Load
 * created, so it expects Load to have run. The other methods change this state for staff,
 * departments, floors, missions, research, gacha boxes, movie episodes, purchases, consumables,
 * popups and ads, reading the time, config tables and other managers through Singleton instances.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


/// <summary>
/// This class represents all the save data for the current user who is playing the game
/// </summary>
public class LocalProfileData
{
    /// <summary>
    /// Becomes true only at the end of initAfterLoad, and hasFirstLoad reports it, so it shows
    /// whether the derived cooldown ends have been computed at least once.
    /// </summary>
    private bool _hasFirstLoad = false;
    
    /// <summary>
    /// Both version fields are filled by Load and overwritten by SaveGameVersion and
    /// SaveLocalizationVersion; -1 matches the Load default when no localization version has been
    /// stored.
    /// </summary>
    private string _latestGameVersion = string.Empty;
    private int _latestLocalizationVersion = -1;

    /// <summary>
    /// -1 and an empty hash are the unsaved markers: IsProfileSaved returns true only once both
    /// have been replaced.
    /// </summary>
    private int _playerID = -1;
    private string _playerHash = string.Empty;
    private string _playerName = string.Empty;
    
    private string _hospitalName = string.Empty;
    private string _latestHospitalName = string.Empty;
    private string _hospitalLogo = string.Empty;
    
    /// <summary>
    /// Load reads this flag and the other bools stored as ints with a default of 1 for the
    /// first-time flow, slot transfer, tutorials, music and sound, so a fresh install starts with
    /// all of them on.
    /// </summary>
    private bool _initializeFTUE = true;
    /// <summary>
    /// Cleared by initialMigrationFinished; a Load that finds no stored value sets it back to true.
    /// </summary>
    private bool _initialSlotTransfer = true;

    private bool _isMusicEnabled = true;
    private bool _isSfxEnabled = true;

    private bool _showICloudMsg = false;
    private bool _tutorialEnabled = false;
    private bool _cloudEnabled = false;
    private bool _socialSignInShown = false;
    /// <summary>
    /// DateTime ticks. When nothing is stored, Load falls back to the TimeManager's current time,
    /// so after Load the simulation clock does not start at tick zero.
    /// </summary>
    private long _hospitalSimulationTimeTicks = 0;
    private CurrencyDataResponse _softCurrencyData = new CurrencyDataResponse();
    private CurrencyDataResponse _reputationData = new CurrencyDataResponse();
    /// <summary>
    /// Running counters, each raised by one through its Add method and persisted under its own key;
    /// the recruit counter is stored under _recruitmentPurchased rather than its field name.
    /// </summary>
    private int _recruitPurchased = 0;
    private int _rushConstructions = 0;
    private int _rushUpgrades = 0;
    private int _trainingUsed = 0;
    private int _patientsDischarged = 0;
    private int _mainNarrativeThread = 0;
    private int _grindSurgeryDifficultyLevel = 0;
    /// <summary>
    /// Video ad state: the watch count, the ticks of the first watch in the current cycle, and the
    /// cycle end. The end is not loaded; initAfterLoad rebuilds it from the start ticks plus the
    /// configured hour lapse.
    /// </summary>
    private int _videoAdsCurrentWatchedAmount = 0;
    private long _videoAdsWatchedStartLapseTicks = 0;
    private DateTime _videoAdsCooldownEnding = default(DateTime);
    /// <summary>
    /// Billboard ad counterpart: SaveBillboardVideoAdsStart sets the start ticks. The cooldown end
    /// is fixed when the first ad of a cycle finishes, or rebuilt by initAfterLoad when the count
    /// is above zero.
    /// </summary>
    private long _billboardAdsStartLapseTicks = 0;
    private int _billboardVideoAdsCurrentWatchedAmount = 0;
    private DateTime _billboardVideoAdsCooldownEnding = default(DateTime);
    private bool _firstFacebookLogin = false;
    private bool _facebookLikePopupTimerStarted = false;
    private bool _facebookLikePopupAccepted = false;
    private bool _whatsComingUpPopupTimerStarted = false;
    /// <summary>
    /// ResetWaitforWhatsComingUpPopUp and ResetWaitforFacebookLikePopUp store the current time plus
    /// a configured delay in hours in these StartLapse fields. These ticks therefore mark when the
    /// wait ends, not when it began.
    /// </summary>
    private long _whatsComingUpPopupStartLapseTicks = 0;
    private long _facebookLikePopupStartLapseTicks = 0;
    /// <summary>
    /// Ticks of the first share in the current 24-hour window; CheckFacebookShareStartTimeLapse
    /// measures the window from this value.
    /// </summary>
    private long _firstDailyShareTimeTicks = 0;
    private int _dailyShareAmount = 0;
    /// <summary>
    /// Zero means the rate popup has never been shown; hasShownRateUsPopUp tests for a positive
    /// value.
    /// </summary>
    private long _rateUsLastShownTimeTicks = 0;
    private bool _rateUsDeclinedToRate = false;
    private long _lastOperationSecondaryMissionTimeTicks = 0;
    private string _lastOperationTypeSecondaryMission = string.Empty;
    /// <summary>
    /// SaveLastManagementFamily trims this list to its newest entry, so after each call through it
    /// the list holds one family.
    /// </summary>
    private List<ObjectiveFamily> _lastManagementSecondaryMission = new List<ObjectiveFamily>();
    /// <summary>
    /// Accumulated by addCashFromDepartments, which adds whatever value it is given.
    /// </summary>
    private int _cashFromDepartments = 0;

    //Simulation
    private Dictionary<string, DailyGrindRoom.GrindRoomState> _grindState = new Dictionary<string, DailyGrindRoom.GrindRoomState>();
    /// <summary>
    /// These collections start null and are created by Load, each first as an empty instance and
    /// then replaced by the stored JSON when its key exists; the methods that use them expect Load
    /// to have run.
    /// </summary>
    private List<ProfileHospitalData> _hospitalWingsOwned;
    private List<ProfileDepartmentData> _departmentsOwned;
    private Dictionary<int, ProfileExpansionFloorData> _extraFloorsData = new Dictionary<int, ProfileExpansionFloorData>();
    private List<ProfileStaffData> _staffOwned = new List<ProfileStaffData>();
    private List<TransactionData> _scTransactionLog;

    private int _currentMissionContainerEpisode = 1;
    private bool _canDisplayTutorials = true;

    private List<ProfileIapPurchasedData> _iapsPurchasedData = new List<ProfileIapPurchasedData>();

    private List<ConsumableDescriptor> _consumablesList;
    
    private Dictionary<string, int> _trainingItemMap;
    private Dictionary<TrainingItemTypes, int> _trainingPointsPools;
    
    private List<ProfileSurgeryData> _lastSurgeries;
    private Dictionary<OperationTypes, ProfileSurgeryStatistics> _surgeriesStatistics;
    private Dictionary<DepartmentType, int> _cyclesStatistic;
    /// <summary>
    /// Cap for _lastSurgeries: addSurgeryData drops the oldest entries until at most this many
    /// remain.
    /// </summary>
    private int _surgeriesToSave = 10;
    
    private Dictionary<string, ProfileMissionData> _missionStates;
    private List<ProfileActiveMissionData> _listMissions;
    private List<ProfileActiveMissionData> _hiddenMissions;
    private List<ProfileActiveSecondaryMissionData> _listSecondaryMissions;
    private List<ProfileActiveGrindMissionData> _listGrindMissions;
    
    private PlayerRankView.PlayerRankAndLevel _playerRankAndLevel;

    private Dictionary<string, ProfilePassiveMissionData> _passiveMissionStates;
    private List<ProfileProcessingPassiveMissionData> _listPassiveMissions;

    private string _latestHighlightMissionSelected;
    private Dictionary<string, ProfileResearchNodeData> _listResearchNodes;
    private Dictionary<string, ProfileResearchTopicData> _listResearchTopics;

    /// <summary>
    /// Grid size values exposed only through properties here; CreateNewHospital and
    /// HasMoreSpaceInHospital use DepartmentGridLogic.DepartmentsSlots instead.
    /// </summary>
    private int _hospitalDepartmentSlots = 16;
    private int _hospitalDepartmentByRow = 4;

    /// <summary>
    /// Selection state that Load restores with a default of 0 (the mission id defaults to an empty
    /// string); SaveLatestHighlightIndex and SaveLatestHighlightMissionSelected write it.
    /// </summary>
    private int _latestHighlightIndex;

    /// <summary>
    /// Seen flags keyed by tutorial id and by GodBoxID name. A key mapped to false counts as unseen
    /// in HasTutorialBeenSeen and HasGodBoxBeenSeen.
    /// </summary>
    private Dictionary<string, bool> _tutorialSeenStates;
    private Dictionary<string, bool> _godboxSeenStates;
    /// <summary>
    /// Per gacha box, the number of entries already handed out; SaveGachaBoxProgression raises it
    /// and IsGachaBoxMaxProgressionReached compares it with the box's entry count.
    /// </summary>
    private Dictionary<string, int> _gachaBoxesProgression;

    /// <summary>
    /// Keyed by movie episode or part id. Most movie methods below look up here and log an error
    /// when the id is missing.
    /// </summary>
    private Dictionary<string, ProfileEpisodeMoviesData> _movieEpisodesInGame;
    private long _localizationUpdateTimeTicks = 0;
    /// <summary>
    /// Written by saveTimeStamp with the TimeManager's current time in ticks.
    /// </summary>
    private long _saveTimeStampTicks = 0;

    private int _seenResearchDetailsHighlightSequence = 0;
    private bool _startedResearchTutorialMission;

    /// <summary>
    /// Key constant shared by Load and Reset, so the read and the delete target the same
    /// PlayerPrefs entry.
    /// </summary>
    private const string PROFILE_GAME_BOOSTS_STATUS_KEY = "_profileGameBoostsStatus";
    private List<ProfileGameBoostStatus> _profileGameBoostsStatus;

    //Popup Offer
    private ProfilePopupOfferData _popupOfferData;
    /// <summary>
    /// One-shot flag: OverrideWithRemote returns its value and clears it.
    /// </summary>
    private bool _overrideLocalProfileWithRemote;
    /// <summary>
    /// Popup offer settings cached by updatePopupOffer from GeneralDataMap: the time of day a new
    /// day begins, the schedule start date as text, the cycle length in days, and the parsed start.
    /// </summary>
    private string _changeDayTime;
    private string _popupOfferStartDate;
    private float _popupOfferLengthInDays;
    private DateTime _popupOfferStartDateTime;
    
    //MissionEvent
    private const string PROFILE_MISSION_EVENT_DATA_KEY = "_profileMissionEventData";
    /// <summary>
    /// Created non-null, and the property setter ignores null, so it stays usable. Load replaces it
    /// with a fresh dictionary or the stored one.
    /// </summary>
    private Dictionary<string, MissionEvent.MissionEventProfileData> _profileMissionEventData = new Dictionary<string, MissionEvent.MissionEventProfileData>();

    //Patients
    private Dictionary<string, int> _newWoundsShowCounter = new Dictionary<string, int>();

    /// <summary>
    /// Tool indices whose gesture has been registered; SetToolUsage and SetDragToolUsage add each
    /// index at most once.
    /// </summary>
    private List<int> _toolGesturesRegistered = new List<int>();
    private List<int> _toolDragGesturesRegistered = new List<int>();

    //Used to keep track of the game state between profile resets
    private bool _isDuringProfileReset = false;

    //Department
    private Dictionary<DepartmentType, bool> _departmentsLockState = new Dictionary<DepartmentType, bool>();

    private Stopwatch _watch = new Stopwatch();

    #region Properties
    public string LatestGameVersion
    {
        get { return _latestGameVersion; }
        set { _latestGameVersion = value; }
    }

    public int LatestLocalizationVersion
    {
        get { return _latestLocalizationVersion; }
        set { _latestLocalizationVersion = value; }
    }

    public int PlayerID
    {
        get { return _playerID; }
        set { _playerID = value; }
    }

    public string PlayerHash
    {
        get { return _playerHash; }
        set { _playerHash = value; }
    }
    
    public string PlayerName
    {
        get { return _playerName; }
        set { _playerName = value; }
    }

    public string HospitalName
    {
        get { return _hospitalName; }
        set { _hospitalName = value; }
    }

    public string LatestHospitalName
    {
        get { return _latestHospitalName; }
        set { _latestHospitalName = value; }
    }

    public string HospitalLogo
    {
        get { return _hospitalLogo; }
        set { _hospitalLogo = value; }
    }

    public bool InitializeFTUE
    {
        get { return _initializeFTUE; }
        set { _initializeFTUE = value; }
    }

    public bool InitialSlotTransfer
    {
        get { return _initialSlotTransfer; }
        set { _initialSlotTransfer = value; }
    }

    public bool IsMusicEnabled
    {
        get { return _isMusicEnabled; }
        set { _isMusicEnabled = value; }
    }

    public bool IsSfxEnabled
    {
        get { return _isSfxEnabled; }
        set { _isSfxEnabled = value; }
    }

    public bool ShowICloudMsg
    {
        get { return _showICloudMsg; }
        set { _showICloudMsg = value; }
    }

    public bool TutorialEnabled
    {
        get { return _tutorialEnabled; }
        set { _tutorialEnabled = value; }
    }

    public bool CloudEnabled
    {
        get { return _cloudEnabled; }
        set { _cloudEnabled = value; }
    }

    public bool SocialSignInShown
    {
        get { return _socialSignInShown; }
        set { _socialSignInShown = value; }
    }

    public long HospitalSimulationTimeTicks
    {
        get { return _hospitalSimulationTimeTicks; }
        set { _hospitalSimulationTimeTicks = value; }
    }

    public CurrencyDataResponse SoftCurrencyData
    {
        get { return _softCurrencyData; }
        set { _softCurrencyData = value; }
    }

    public CurrencyDataResponse ReputationData
    {
        get { return _reputationData; }
        set { _reputationData = value; }
    }

    public int RecruitPurchased
    {
        get { return _recruitPurchased; }
        set { _recruitPurchased = value; }
    }

    public int RushConstructions
    {
        get { return _rushConstructions; }
        set { _rushConstructions = value; }
    }

    public int RushUpgrades
    {
        get { return _rushUpgrades; }
        set { _rushUpgrades = value; }
    }

    public int TrainingUsed
    {
        get { return _trainingUsed; }
        set { _trainingUsed = value; }
    }

    public int PatientsDischarged
    {
        get { return _patientsDischarged; }
        set { _patientsDischarged = value; }
    }

    public int MainNarrativeThread
    {
        get { return _mainNarrativeThread; }
        set
        {
            _mainNarrativeThread = value;

        }
    }

    public int GrindSurgeryDifficultyLevel
    {
        get { return _grindSurgeryDifficultyLevel; }
        set { _grindSurgeryDifficultyLevel = value; }
    }

    public int VideoAdsCurrentWatchedAmount
    {
        get {return _videoAdsCurrentWatchedAmount; }
        set {_videoAdsCurrentWatchedAmount = value; }
    }

    public long VideoAdsWatchedStartLapseTicks
    {
        get {return _videoAdsWatchedStartLapseTicks; }
        set {_videoAdsWatchedStartLapseTicks = value; }
    }

    public long BillboardAdsStartLapseTicks
    {
        get {return _billboardAdsStartLapseTicks; }
        set {_billboardAdsStartLapseTicks = value; }
    }

    public int BillboardVideoAdsCurrentWatchedAmount
    {
        get {return _billboardVideoAdsCurrentWatchedAmount; }
        set {_billboardVideoAdsCurrentWatchedAmount = value; }
    }

    public DateTime BillboardVideoAdsCooldownEnding
    {
        get { return _billboardVideoAdsCooldownEnding; }
        set { _billboardVideoAdsCooldownEnding = value; }
    }

    public bool FirstFacebookLogin
    {
        get {return _firstFacebookLogin; }
        set {_firstFacebookLogin = value; }
    }

    public bool FacebookLikePopupTimerStarted
    {
        get {return _facebookLikePopupTimerStarted; }
        set {_facebookLikePopupTimerStarted = value; }
    }

    public bool FacebookLikePopupAccepted
    {
        get {return _facebookLikePopupAccepted; }
        set {_facebookLikePopupAccepted = value; }
    }

    public bool WhatsComingUpPopupTimerStarted
    {
        get {return _whatsComingUpPopupTimerStarted; }
        set {_whatsComingUpPopupTimerStarted = value; }
    }

    public long WhatsComingUpPopupStartLapseTicks
    {
        get {return _whatsComingUpPopupStartLapseTicks; }
        set {_whatsComingUpPopupStartLapseTicks = value; }
    }

    public long FacebookLikePopupStartLapseTicks
    {
        get {return _facebookLikePopupStartLapseTicks; }
        set {_facebookLikePopupStartLapseTicks = value; }
    }

    public long FirstDailyShareTimeTicks
    {
        get {return _firstDailyShareTimeTicks; }
        set {_firstDailyShareTimeTicks = value; }
    }

    public int DailyShareAmount
    {
        get {return _dailyShareAmount; }
        set {_dailyShareAmount = value; }
    }

    public long RateUsLastShownTimeTicks
    {
        get { return _rateUsLastShownTimeTicks; }
        set { _rateUsLastShownTimeTicks = value; }
    }

    public bool RateUsDeclinedToRate
    {
        get { return _rateUsDeclinedToRate; }
        set { _rateUsDeclinedToRate = value; }
    }

    public long LastOperationSecondaryMissionTimeTicks
    {
        get {return _lastOperationSecondaryMissionTimeTicks; }
        set {_lastOperationSecondaryMissionTimeTicks = value; }
    }

    public string LastOperationTypeSecondaryMission
    {
        get {return _lastOperationTypeSecondaryMission; }
        set {_lastOperationTypeSecondaryMission = value; }
    }

    public List<ObjectiveFamily> LastManagementSecondaryMission
    {
        get {return _lastManagementSecondaryMission; }
        set {_lastManagementSecondaryMission = value; }
    }

    public int CashFromDepartments
    {
        get {return _cashFromDepartments; }
        set {_cashFromDepartments = value; }
    }

    //Simulation
    public Dictionary<string, DailyGrindRoom.GrindRoomState> GrindState
    {
        get { return _grindState; }
        set { _grindState = value; }
    }

    public List<ProfileHospitalData> HospitalWingsOwned
    {
        get { return _hospitalWingsOwned; }
        set { _hospitalWingsOwned = value; }
    }

    public List<ProfileDepartmentData> DepartmentsOwned
    {
        get { return _departmentsOwned; }
        set { _departmentsOwned = value; }
    }

    /// <summary>
    /// Exposes _extraFloorsData, whose keys are wing indices.
    /// </summary>
    public Dictionary<int, ProfileExpansionFloorData> HospitalExtraFloors
    {
        get { return _extraFloorsData; }
        set { _extraFloorsData = value; }
    }

    public List<ProfileStaffData> StaffOwned
    {
        get { return _staffOwned; }
        set { _staffOwned = value; }
    }

    /// <summary>
    /// Write-only: the log can be assigned through this property but not read back through the
    /// class.
    /// </summary>
    public List<TransactionData> ScTransactionLog
    {
        set { _scTransactionLog = value; }
    }

    public List<ConsumableDescriptor> ConsumablesList
    {
        get { return _consumablesList; }
        set { _consumablesList = value; }
    }

    public Dictionary<string, int> TrainingItemMap
    {
        get { return _trainingItemMap; }
        set { _trainingItemMap = value; }
    }

    public Dictionary<TrainingItemTypes, int> TrainingPointsPools
    {
        get { return _trainingPointsPools; }
        set { _trainingPointsPools = value; }
    }

    public List<ProfileSurgeryData> LastSurgeries
    {
        get { return _lastSurgeries; }
        set { _lastSurgeries = value; }
    }

    public Dictionary<OperationTypes, ProfileSurgeryStatistics> SurgeriesStatistics
    {
        get { return _surgeriesStatistics; }
        set { _surgeriesStatistics = value; }
    }

    public Dictionary<DepartmentType, int> CyclesStatistic
    {
        get { return _cyclesStatistic; }
        set { _cyclesStatistic = value; }
    }

    public Dictionary<string, ProfileMissionData> MissionStates
    {
        get { return _missionStates; }
        set { _missionStates = value; }
    }

    public List<ProfileActiveMissionData> ListMissions
    {
        get { return _listMissions; }
        set { _listMissions = value; }
    }

    public List<ProfileActiveMissionData> HiddenMissions
    {
        get { return _hiddenMissions; }
        set { _hiddenMissions = value; }
    }

    public List<ProfileActiveSecondaryMissionData> ListSecondaryMissions
    {
        get { return _listSecondaryMissions; }
        set { _listSecondaryMissions = value; }
    }

    public List<ProfileActiveGrindMissionData> ListGrindMissions
    {
        get { return _listGrindMissions; }
        set { _listGrindMissions = value; }
    }

    public int CurrentMissionContainerEpisode
    {
        get { return _currentMissionContainerEpisode; }
        set { _currentMissionContainerEpisode = value; }
    }

    public PlayerRankView.PlayerRankAndLevel PlayerRankAndLevel
    {
        get { return _playerRankAndLevel; }
        set { _playerRankAndLevel = value; }
    }

    public Dictionary<string, ProfilePassiveMissionData> PassiveMissionStates
    {
        get { return _passiveMissionStates; }
        set { _passiveMissionStates = value; }
    }

    public List<ProfileProcessingPassiveMissionData> ListPassiveMissions
    {
        get { return _listPassiveMissions; }
        set { _listPassiveMissions = value; }
    }

    public string LatestHighlightMissionSelected
    {
        get { return _latestHighlightMissionSelected; }
        set { _latestHighlightMissionSelected = value; }
    }

    public Dictionary<string, ProfileResearchNodeData> ListResearchNodes
    {
        get { return _listResearchNodes; }
        set { _listResearchNodes = value; }
    }

    public Dictionary<string, ProfileResearchTopicData> ListResearchTopics
    {
        get { return _listResearchTopics; }
        set { _listResearchTopics = value; }
    }

    public int LatestHighlightIndex
    {
        get { return _latestHighlightIndex; }
        set {_latestHighlightIndex = value; }
    }

    public Dictionary<string, bool> TutorialSeenStates
    {
        get { return _tutorialSeenStates; }
        set { _tutorialSeenStates = value; }
    }

    public bool CanDisplayTutorials
    {
        get { return _canDisplayTutorials; }
        set { _canDisplayTutorials = value; }
    }

    public Dictionary<string, bool> GodBoxSeenStates
    {
        get { return _godboxSeenStates; }
        set { _godboxSeenStates = value; }
    }

    public Dictionary<string, int> GachaBoxesProgression
    {
        get { return _gachaBoxesProgression; }
        set { _gachaBoxesProgression = value; }
    }

    public Dictionary<string, ProfileEpisodeMoviesData> MovieEpisodesInGame
    {
        get { return _movieEpisodesInGame; }
        set { _movieEpisodesInGame = value; }
    }

    public List<ProfileIapPurchasedData> IapsPurchasedData
    {
        get { return _iapsPurchasedData; }
        set { _iapsPurchasedData = value; }
    }

    public long LocalizationUpdateTimeTicks
    {
        get { return _localizationUpdateTimeTicks; }
        set { _localizationUpdateTimeTicks = value; }
    }

    public long SaveTimeStampTicks
    {
        get { return _saveTimeStampTicks; }
        set { _saveTimeStampTicks = value; }
    }
 
	public int SeenResearchDetailsHighlightSequence
	{
		get { return _seenResearchDetailsHighlightSequence; }
		set { _seenResearchDetailsHighlightSequence = value; }
	}

    public bool StartedResearchTutorialMission
    {
        get {return _startedResearchTutorialMission; }
        set {_startedResearchTutorialMission = value; }
    }
    
    public List<ProfileGameBoostStatus> ProfileGameBoostsStatus
    {
        get { return _profileGameBoostsStatus; }
        set { _profileGameBoostsStatus = value; }
    }

    public ProfilePopupOfferData PopupOfferData
    {
        get { return _popupOfferData; }
        set { _popupOfferData = value; }
    }

    public int HospitalDepartmentSlots
    {
        get {return _hospitalDepartmentSlots; }
        set { _hospitalDepartmentSlots = value; }
    }

    public int HospitalDepartmentByRow
    {
        get {return _hospitalDepartmentByRow; }
        set { _hospitalDepartmentByRow = value; }
    }

    public bool OverrideLocalProfileWithRemote
    {
        get { return _overrideLocalProfileWithRemote; }
        set { _overrideLocalProfileWithRemote = value; }
    }
    
    public Dictionary<string, MissionEvent.MissionEventProfileData> ProfileMissionEventData
    {
    	get { return _profileMissionEventData; }
    	// A null assignment is ignored, so the event mission methods can index the dictionary
    	// without a null check.
    	set {if (value != null) {_profileMissionEventData = value; }}
    }

    public Dictionary<string, int> NewWoundsShowCounter
    {
        get { return _newWoundsShowCounter; }
        set { _newWoundsShowCounter = value; }
    }

    public Dictionary<DepartmentType, bool> DepartmentLockState
    {
        get { return _departmentsLockState; }
        set { _departmentsLockState = value;}
    }
    #endregion

    /// <summary>
    /// Restores the fields that have a stored key, using the key names below; a missing key leaves
    /// a default or an empty collection. Some key names differ from the fields they fill, such as
    /// _recruitmentPurchased and the date keys without a Ticks suffix, so a rename must change the
    /// key here and in Reset together.
    /// </summary>
    public void Load()
    {
        //Load all of the data from the savegame
        //LocalProfileData only contains plain data
        _latestGameVersion = PlayerPrefs.GetString("_latestGameVersion", string.Empty);
        _latestLocalizationVersion = PlayerPrefs.GetInt("_latestLocalizationVersion", -1);

        _playerID = PlayerPrefs.GetInt("_playerID", -1);
        _playerHash = PlayerPrefs.GetString("_playerHash", string.Empty);
        _playerName = PlayerPrefs.GetString("_playerName", string.Empty);
        
        _hospitalName = PlayerPrefs.GetString("_hospitalName", string.Empty);
        _hospitalLogo = PlayerPrefs.GetString("_hospitalLogo", string.Empty);
        _latestHospitalName = PlayerPrefs.GetString("_latestHospitalName", string.Empty);
        _latestHighlightMissionSelected = PlayerPrefs.GetString("_latestHighlightMissionSelected", string.Empty);
        _latestHighlightIndex = PlayerPrefs.GetInt("_latestHighlightIndex", 0);
		_seenResearchDetailsHighlightSequence = PlayerPrefs.GetInt ("_seenResearchDetailsHighlightSequence", 0);

        // Bools are stored as ints. Convert.ToBoolean returns true for any non-zero value, so both
        // 1 and 2 load as true.
        _initializeFTUE = Convert.ToBoolean(PlayerPrefs.GetInt("_initializeFTUE", 1));
        _initialSlotTransfer =  Convert.ToBoolean(PlayerPrefs.GetInt("_initialSlotTransfer", 1));
        _canDisplayTutorials = Convert.ToBoolean(PlayerPrefs.GetInt("_canDisplayTutorials", 1));
        _isMusicEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("_isMusicEnabled", 1));
        _isSfxEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("_isSfxEnabled", 1));
        
        _recruitPurchased = PlayerPrefs.GetInt("_recruitmentPurchased", 0);
        _rushConstructions = PlayerPrefs.GetInt("_rushConstructions", 0);
        _rushUpgrades = PlayerPrefs.GetInt("_rushUpgrades", 0);
        _trainingUsed = PlayerPrefs.GetInt("_trainingUsed", 0);
        _patientsDischarged = PlayerPrefs.GetInt("_patientsDischarged", 0);
        _mainNarrativeThread = PlayerPrefs.GetInt("_mainNarrativeThread", 0);
        _grindSurgeryDifficultyLevel = PlayerPrefs.GetInt("_grindSurgeryDifficultyLevel", 0);
        _videoAdsCurrentWatchedAmount = PlayerPrefs.GetInt("_videoAdsCurrentWatchedAmount", 0);
        _billboardVideoAdsCurrentWatchedAmount = PlayerPrefs.GetInt("_billboardVideoAdsCurrentWatchedAmount", 0);
        _firstFacebookLogin = Convert.ToBoolean(PlayerPrefs.GetInt("_firstFacebookLogin", 0));
        _facebookLikePopupTimerStarted = Convert.ToBoolean(PlayerPrefs.GetInt("_facebookLikePopupTimerStarted", 0));
        _facebookLikePopupAccepted = Convert.ToBoolean(PlayerPrefs.GetInt("_facebookLikePopupAccepted", 0));
        _whatsComingUpPopupTimerStarted = Convert.ToBoolean(PlayerPrefs.GetInt("_whatsComingUpPopupTimerStarted", 0));
        _rateUsDeclinedToRate = Convert.ToBoolean(PlayerPrefs.GetInt("_rateUsDeclinedToRate", 0));

        _dailyShareAmount = PlayerPrefs.GetInt("_dailyShareAmount", 0);
        _lastOperationTypeSecondaryMission = PlayerPrefs.GetString("_lastOperationTypeSecondaryMission", string.Empty);
        _cashFromDepartments = PlayerPrefs.GetInt("_cashFromDepartments", 0);

        // Staff and the two currency objects keep their current values when no key is stored. The
        // collections further down are first set to empty, so a missing key does not leave them
        // null.
        string stringValue = PlayerPrefs.GetString("_staffOwned", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _staffOwned = JsonConvert.DeserializeObject<List<ProfileStaffData>>(stringValue, settings);
        }

        // Currency keys are built from the enum name with a leading underscore, which matches the
        // deletes in Reset.
        stringValue = PlayerPrefs.GetString("_" + CurrencyTypes.SoftCurrency.ToString(), string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _softCurrencyData = JsonConvert.DeserializeObject<CurrencyDataResponse>(stringValue, settings);
        }

        stringValue = PlayerPrefs.GetString("_" + CurrencyTypes.Reputation.ToString(), string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _reputationData = JsonConvert.DeserializeObject<CurrencyDataResponse>(stringValue, settings);
        }

        _hospitalWingsOwned = new List<ProfileHospitalData>();
        stringValue = PlayerPrefs.GetString("_hospitalWingsOwned", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
            _hospitalWingsOwned = JsonConvert.DeserializeObject<List<ProfileHospitalData>>(stringValue, settings);
        }

        _departmentsOwned = new List<ProfileDepartmentData>();
        stringValue = PlayerPrefs.GetString("_departmentsOwned", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _departmentsOwned = JsonConvert.DeserializeObject<List<ProfileDepartmentData>>(stringValue, settings);
        }

        _lastSurgeries = new List<ProfileSurgeryData>();
        stringValue = PlayerPrefs.GetString("_lastSurgeries", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _lastSurgeries = JsonConvert.DeserializeObject<List<ProfileSurgeryData>>(stringValue, settings);
        }

        _surgeriesStatistics = new Dictionary<OperationTypes, ProfileSurgeryStatistics>();
        stringValue = PlayerPrefs.GetString("_surgeriesStatistics", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _surgeriesStatistics = JsonConvert.DeserializeObject<Dictionary<OperationTypes, ProfileSurgeryStatistics>>(stringValue, settings);
        }

        _departmentsLockState = new Dictionary<DepartmentType, bool>();
        stringValue = PlayerPrefs.GetString("_departmentsLockState", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _departmentsLockState = JsonConvert.DeserializeObject<Dictionary<DepartmentType, bool>>(stringValue, settings);
        }

        _cyclesStatistic = new Dictionary<DepartmentType, int>();
        stringValue = PlayerPrefs.GetString("_cyclesStatistic", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _cyclesStatistic = JsonConvert.DeserializeObject<Dictionary<DepartmentType, int>>(stringValue, settings);
        }

        _missionStates = new Dictionary<string, ProfileMissionData>();
        stringValue = PlayerPrefs.GetString("_missionStates", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _missionStates = JsonConvert.DeserializeObject<Dictionary<string, ProfileMissionData>>(stringValue, settings);
        }

        _listMissions = new List<ProfileActiveMissionData>();
        stringValue = PlayerPrefs.GetString("_listMissions", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listMissions = JsonConvert.DeserializeObject<List<ProfileActiveMissionData>>(stringValue, settings);
        }

        _hiddenMissions = new List<ProfileActiveMissionData>();
        stringValue = PlayerPrefs.GetString("_hiddenMissions", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _hiddenMissions = JsonConvert.DeserializeObject<List<ProfileActiveMissionData>>(stringValue, settings);
        }

        _listSecondaryMissions = new List<ProfileActiveSecondaryMissionData>();
        stringValue = PlayerPrefs.GetString("_listSecondaryMissions", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listSecondaryMissions = JsonConvert.DeserializeObject<List<ProfileActiveSecondaryMissionData>>(stringValue, settings);
        }

        _listGrindMissions = new List<ProfileActiveGrindMissionData>();
        stringValue = PlayerPrefs.GetString("_listGrindMissions", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listGrindMissions = JsonConvert.DeserializeObject<List<ProfileActiveGrindMissionData>>(stringValue, settings);
        }

        _playerRankAndLevel = new PlayerRankView.PlayerRankAndLevel();
        stringValue = PlayerPrefs.GetString("_playerRankAndLevel", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _playerRankAndLevel = JsonConvert.DeserializeObject<PlayerRankView.PlayerRankAndLevel>(stringValue, settings);
        }

        _passiveMissionStates = new Dictionary<string, ProfilePassiveMissionData>();
        stringValue = PlayerPrefs.GetString("_passiveMissionStates", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _passiveMissionStates = JsonConvert.DeserializeObject<Dictionary<string, ProfilePassiveMissionData>>(stringValue, settings);
        }

        _listPassiveMissions = new List<ProfileProcessingPassiveMissionData>();
        stringValue = PlayerPrefs.GetString("_listPassiveMissions", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listPassiveMissions = JsonConvert.DeserializeObject<List<ProfileProcessingPassiveMissionData>>(stringValue, settings);
        }

        _listResearchNodes = new Dictionary<string, ProfileResearchNodeData>();
        stringValue = PlayerPrefs.GetString("_listResearchNodes", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listResearchNodes = JsonConvert.DeserializeObject<Dictionary<string, ProfileResearchNodeData>>(stringValue, settings);
        }

        _listResearchTopics = new Dictionary<string, ProfileResearchTopicData>();
        stringValue = PlayerPrefs.GetString("_listResearchTopics", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _listResearchTopics = JsonConvert.DeserializeObject<Dictionary<string, ProfileResearchTopicData>>(stringValue, settings);
        }

        _tutorialSeenStates = new Dictionary<string, bool>();
        stringValue = PlayerPrefs.GetString("_tutorialSeenStates", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _tutorialSeenStates = JsonConvert.DeserializeObject<Dictionary<string, bool>>(stringValue, settings);
        }

        _godboxSeenStates = new Dictionary<string, bool>();
        stringValue = PlayerPrefs.GetString("_godboxSeenStates", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
            _godboxSeenStates = JsonConvert.DeserializeObject<Dictionary<string, bool>>(stringValue, settings);
        }

        _gachaBoxesProgression = new Dictionary<string, int>();
        stringValue = PlayerPrefs.GetString("_gachaBoxesProgression", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _gachaBoxesProgression = JsonConvert.DeserializeObject<Dictionary<string, int>>(stringValue, settings);
        }

        _movieEpisodesInGame = new Dictionary<string, ProfileEpisodeMoviesData>();
        stringValue = PlayerPrefs.GetString("_movieEpisodesInGame", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _movieEpisodesInGame = JsonConvert.DeserializeObject<Dictionary<string, ProfileEpisodeMoviesData>>(stringValue, settings);
        }

        _iapsPurchasedData = new List<ProfileIapPurchasedData>();
        stringValue = PlayerPrefs.GetString("_iapsPurchasedData", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _iapsPurchasedData = JsonConvert.DeserializeObject<List<ProfileIapPurchasedData>>(stringValue, settings);
        }

        _consumablesList = new List<ConsumableDescriptor>();
        stringValue = PlayerPrefs.GetString("_consumablesList", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _consumablesList = JsonConvert.DeserializeObject<List<ConsumableDescriptor>>(stringValue, settings);
        }

        // Pads the list so every ConsumableType below Max has a slot and
        // Get/SetConsumableDescriptor can index by the enum value. For example, with 2 stored
        // entries and a Max of 5, three new descriptors are appended. A stored list that is
        // already long enough is left as it is.
        for (int i = _consumablesList.Count; i < (int)ConsumableType.Max; i++)
        {
            _consumablesList.Add(new ConsumableDescriptor());
        }

        _trainingItemMap = new Dictionary<string, int>();
        stringValue = PlayerPrefs.GetString("_trainingItemMap", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _trainingItemMap = JsonConvert.DeserializeObject<Dictionary<string, int>>(stringValue, settings);
        }

        _trainingPointsPools = new Dictionary<TrainingItemTypes, int>();
        stringValue = PlayerPrefs.GetString("_trainingPointsPools", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _trainingPointsPools = JsonConvert.DeserializeObject<Dictionary<TrainingItemTypes, int>>(stringValue, settings);
        }

        // Timestamps are stored as JSON DateTime strings and kept in memory as ticks. When a key
        // is missing, the field keeps its current value.
        stringValue = PlayerPrefs.GetString("_videoAdsWatchedStartLapse", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _videoAdsWatchedStartLapseTicks = data.Ticks;
        }

        stringValue = PlayerPrefs.GetString("_facebookLikePopupStartLapse", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _facebookLikePopupStartLapseTicks = data.Ticks;
        }

        // This key name ends in Ticks, but it still holds a JSON DateTime, not a raw tick count.
        stringValue = PlayerPrefs.GetString("_billboardAdsStartLapseTicks", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _billboardAdsStartLapseTicks = data.Ticks;
        }

        stringValue = PlayerPrefs.GetString("_whatsComingUpPopupStartLapse", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _whatsComingUpPopupStartLapseTicks = data.Ticks;
        }

        stringValue = PlayerPrefs.GetString("_firstDailyShareTime", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _firstDailyShareTimeTicks = data.Ticks;
        }

        stringValue = PlayerPrefs.GetString("_rateUsLastShownTime", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _rateUsLastShownTimeTicks = data.Ticks;
        }

        // Unlike the collections above, the gesture lists are not reset when their key is missing,
        // so they keep their current contents.
        stringValue = PlayerPrefs.GetString("_toolGesturesRegistered", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _toolGesturesRegistered = JsonConvert.DeserializeObject<List<int>>(stringValue, settings);
        }

        stringValue = PlayerPrefs.GetString("_toolDragGesturesRegistered", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _toolDragGesturesRegistered = JsonConvert.DeserializeObject<List<int>>(stringValue, settings);
        }

        // Stored as a JSON bool; a missing key forces false.
        stringValue = PlayerPrefs.GetString("_socialSignInShown", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _socialSignInShown = JsonConvert.DeserializeObject<bool>(stringValue, settings);
        }
        else
        {
            _socialSignInShown = false;
        }

        stringValue = PlayerPrefs.GetString("_hospitalSimulationTime", string.Empty);
        DateTime data_;
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            data_ = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _hospitalSimulationTimeTicks = data_.Ticks;
        }
        else
        {
            // On a profile with no stored simulation time, this needs the TimeManager singleton to
            // be ready when Load runs.
            DateTime now = Singleton<TimeManager>.Instance.CurrentTime;
            _hospitalSimulationTimeTicks = now.Ticks;
        }

        stringValue = PlayerPrefs.GetString("_localizationUpdateTime", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _localizationUpdateTimeTicks = data.Ticks;
        }
        else
        {
            // Zero ticks mean localization has never been updated; getLocalizationUpdateTime then
            // returns DateTime.MinValue.
            _localizationUpdateTimeTicks = 0;
        }

        stringValue = PlayerPrefs.GetString("_lastOperationSecondaryMissionTime", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            DateTime data = JsonConvert.DeserializeObject<DateTime>(stringValue, settings);
            _lastOperationSecondaryMissionTimeTicks = data.Ticks;
        }
        else
        {
            _lastOperationSecondaryMissionTimeTicks = 0;
        }

        _lastManagementSecondaryMission = new List<ObjectiveFamily>();
        stringValue = PlayerPrefs.GetString("_lastManagementSecondaryMission", string.Empty);
        if(!string.IsNullOrEmpty(stringValue))
        {
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};
            _lastManagementSecondaryMission = JsonConvert.DeserializeObject< List<ObjectiveFamily>>(stringValue, settings);
        }


        // These two keys are read with the default serializer settings. Newtonsoft's default
        // TypeNameHandling is already None, so they behave like the reads above.
        _profileGameBoostsStatus = new List<ProfileGameBoostStatus>();
        string profileGameBoostsStatus = PlayerPrefs.GetString(PROFILE_GAME_BOOSTS_STATUS_KEY, string.Empty);
        if(!string.IsNullOrEmpty(profileGameBoostsStatus))
        {
            _profileGameBoostsStatus = JsonConvert.DeserializeObject<List<ProfileGameBoostStatus>>(profileGameBoostsStatus);
        }

        _profileMissionEventData = new Dictionary<string, MissionEvent.MissionEventProfileData>();
        string profileMissionEventData = PlayerPrefs.GetString(PROFILE_MISSION_EVENT_DATA_KEY, string.Empty);
        if(!string.IsNullOrEmpty(profileMissionEventData))
        {
            _profileMissionEventData = JsonConvert.DeserializeObject<Dictionary<string, MissionEvent.MissionEventProfileData>>(profileMissionEventData);
        }
    }

    /// <summary>
    /// Inserts or updates the lock flag for a department type; Load and Reset handle this map under
    /// _departmentsLockState.
    /// </summary>
    public void DepartmentLock(DepartmentType type, bool lockState)
    {
        if(_departmentsLockState.ContainsKey(type))
        {
            _departmentsLockState[type] = lockState;
        }
        else
        {
            _departmentsLockState.Add(type, lockState);
        }
    }

    /// <summary>
    /// Derives runtime values that Load does not store, so it must run after Load. It may expire
    /// the daily share count, rebuilds both ad cooldown ends from the loaded start ticks, and marks
    /// the first load as done.
    /// </summary>
    public void initAfterLoad()
    {
        // With no shares counted there is no window to expire.
        if (_dailyShareAmount > 0)
        {
            CheckFacebookShareStartTimeLapse();
        }

        //Compute video ads cooldown ending time after loading from memory
        DateTime videoAdsStartDate = new DateTime(_videoAdsWatchedStartLapseTicks);
        // With no stored start the ticks are 0, so the end is the minimum date plus the lapse,
        // which is already past; GetVideoAdsCooldown then resets the count. Example: a start 1
        // hour ago with a 4-hour lapse gives an end 3 hours from now.
        _videoAdsCooldownEnding = videoAdsStartDate.AddHours(Singleton<InitializationManager>.Instance.SpilConfig.hourLapse);
        
        //refresh billboardads cooldown
        if (_billboardVideoAdsCurrentWatchedAmount > 0)
        {
            // Only a cycle that already has watched ads has a running cooldown. Otherwise the end
            // is tick zero, which GetBillboardVideoAdsCooldown treats as expired.
            DateTime billboardVideoAdsStartDate = new DateTime(_billboardAdsStartLapseTicks);
            _billboardVideoAdsCooldownEnding = billboardVideoAdsStartDate.AddHours(Singleton<InitializationManager>.Instance.SpilConfig.gachaHourLapse);
        }
        else
        {
            _billboardVideoAdsCooldownEnding = new DateTime(0);
        }
        _hasFirstLoad = true;
    }

    /// <summary>
    /// Consumes the override flag: the first call after it is set returns true, and later calls
    /// return false until it is set again.
    /// </summary>
    public bool OverrideWithRemote()
    {
        if(_overrideLocalProfileWithRemote)
        {
            _overrideLocalProfileWithRemote = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SaveGameVersion()
    {
        // Records the running build's Application.version as the latest version seen.
        _latestGameVersion = Application.version;
    }

    public void SaveLocalizationVersion(int newVersion)
    {
        _latestLocalizationVersion = newVersion;
    }

    /// <summary>
    /// Deletes the stored keys and empties the in-memory collections, then flags that a reset is in
    /// progress. Scalar fields such as _playerID, the names and the counters keep their in-memory
    /// values; only their stored keys are removed, so a later Load returns the defaults. The
    /// collections it clears must already exist, so Load should have run first.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey("_latestGameVersion");
        PlayerPrefs.DeleteKey("_latestLocalizationVersion");

        PlayerPrefs.DeleteKey("_playerID");
        PlayerPrefs.DeleteKey("_playerHash");
        PlayerPrefs.DeleteKey("_playerName");

        PlayerPrefs.DeleteKey("_hospitalName");
        PlayerPrefs.DeleteKey("_latestHospitalName");
		PlayerPrefs.DeleteKey("_seenResearchDetailsHighlightSequence");
        PlayerPrefs.DeleteKey("_hospitalLogo");
        PlayerPrefs.DeleteKey("_latestHighlightMissionSelected");
        PlayerPrefs.DeleteKey("_latestHighlightIndex");

        PlayerPrefs.DeleteKey("_initializeFTUE");
        PlayerPrefs.DeleteKey("_initialSlotTransfer");
        PlayerPrefs.DeleteKey("_canDisplayTutorials");
        PlayerPrefs.DeleteKey("_isMusicEnabled");
        PlayerPrefs.DeleteKey("_isSfxEnabled");
        
        PlayerPrefs.DeleteKey("_recruitmentPurchased");
        PlayerPrefs.DeleteKey("_rushConstructions");
        PlayerPrefs.DeleteKey("_rushUpgrades");
        PlayerPrefs.DeleteKey("_trainingUsed");
        PlayerPrefs.DeleteKey("_patientsDischarged");
        PlayerPrefs.DeleteKey("_mainNarrativeThread");
        PlayerPrefs.DeleteKey("_grindSurgeryDifficultyLevel");
        PlayerPrefs.DeleteKey("_firstFacebookLogin");
        PlayerPrefs.DeleteKey("_facebookLikePopupAccepted");
        PlayerPrefs.DeleteKey("_facebookLikePopupTimerStarted");

        PlayerPrefs.DeleteKey("_videoAdsCurrentWatchedAmount");
        PlayerPrefs.DeleteKey("_videoAdsWatchedStartLapse");
        PlayerPrefs.DeleteKey("_billboardVideoAdsCurrentWatchedAmount");
        PlayerPrefs.DeleteKey("serializedbillboardAdsData");
        PlayerPrefs.DeleteKey("_whatsComingUpPopupTimerStarted");
        PlayerPrefs.DeleteKey("_facebookLikePopupStartLapse");
        PlayerPrefs.DeleteKey("_whatsComingUpPopupStartLapse");

        PlayerPrefs.DeleteKey("_dailyShareAmount");
        PlayerPrefs.DeleteKey("_cashFromDepartments");
        PlayerPrefs.DeleteKey("_firstDailyShareTime");

        PlayerPrefs.DeleteKey("_grindState");
        PlayerPrefs.DeleteKey("_lastOperationTypeSecondaryMission");
        PlayerPrefs.DeleteKey("_rateUsLastShownTime");
        PlayerPrefs.DeleteKey("_rateUsDeclinedToRate");

        PlayerPrefs.DeleteKey("_hospitalSimulationTime");

        PlayerPrefs.DeleteKey("_socialSignInShown");

        PlayerPrefs.DeleteKey("_lastOperationSecondaryMissionTime");

        PlayerPrefs.DeleteKey("_localizationUpdateTime");

        //Staff
        PlayerPrefs.DeleteKey("_staffOwned");
        _staffOwned.Clear();

        //Currencies
        PlayerPrefs.DeleteKey("_" + CurrencyTypes.SoftCurrency.ToString());
        // The currency objects are cleared in place, not replaced, so references handed out
        // through SoftCurrencyData and ReputationData remain the same objects.
        _softCurrencyData.Clear();

        PlayerPrefs.DeleteKey("_" + CurrencyTypes.Reputation.ToString());
        _reputationData.Clear();

        //sclog
        PlayerPrefs.DeleteKey("_scTransactionLog");
        _scTransactionLog.Clear();

        PlayerPrefs.DeleteKey("_hospitalWingsOwned");
        _hospitalWingsOwned.Clear();

        PlayerPrefs.DeleteKey("_departmentsOwned");
        _departmentsOwned.Clear();

        PlayerPrefs.DeleteKey("_lastSurgeries");
        _lastSurgeries.Clear();

        PlayerPrefs.DeleteKey("_surgeriesStatistics");
        _surgeriesStatistics.Clear();

        PlayerPrefs.DeleteKey("_departmentsLockState");
        _departmentsLockState.Clear();

        PlayerPrefs.DeleteKey("_cyclesStatistic");
        _cyclesStatistic.Clear();

        PlayerPrefs.DeleteKey("_missionStates");
        _missionStates.Clear();

        PlayerPrefs.DeleteKey("_listMissions");
        _listMissions.Clear();

        PlayerPrefs.DeleteKey("_hiddenMissions");
        _hiddenMissions.Clear();

        PlayerPrefs.DeleteKey("_listSecondaryMissions");
        _listSecondaryMissions.Clear();

        PlayerPrefs.DeleteKey("_listGrindMissions");
        _listGrindMissions.Clear();

        PlayerPrefs.DeleteKey("_playerRankAndLevel");
        _playerRankAndLevel.Clear();

        PlayerPrefs.DeleteKey("_passiveMissionStates");
        _passiveMissionStates.Clear();

        PlayerPrefs.DeleteKey("_tutorialSeenStates");
        _tutorialSeenStates.Clear();

        PlayerPrefs.DeleteKey("_godboxSeenStates");
        _godboxSeenStates.Clear();

        PlayerPrefs.DeleteKey("_listPassiveMissions");
        _listPassiveMissions.Clear();

        PlayerPrefs.DeleteKey("_listResearchNodes");
        _listResearchNodes.Clear();

        PlayerPrefs.DeleteKey("_listResearchTopics");
        _listResearchTopics.Clear();

        PlayerPrefs.DeleteKey("_gachaBoxesProgression");
        _gachaBoxesProgression.Clear();

        PlayerPrefs.DeleteKey("_movieEpisodesInGame");
        _movieEpisodesInGame.Clear();

        PlayerPrefs.DeleteKey("_iapsPurchasedData");
        _iapsPurchasedData.Clear();

        PlayerPrefs.DeleteKey("_consumablesList");
        // After this the consumables list is empty until the next Load pads it again, so in
        // between GetConsumableDescriptor returns null for every type.
        _consumablesList.Clear();

        PlayerPrefs.DeleteKey("_trainingItemMap");
        _trainingItemMap.Clear();

        PlayerPrefs.DeleteKey("_trainingPointsPools");
        _trainingPointsPools.Clear();

        PlayerPrefs.DeleteKey("_toolGesturesRegistered");
        _toolGesturesRegistered.Clear();

        PlayerPrefs.DeleteKey("_toolDragGesturesRegistered");
        _toolDragGesturesRegistered.Clear();

        PlayerPrefs.DeleteKey("_lastManagementSecondaryMission");
        _lastManagementSecondaryMission.Clear();

        //Booster
        PlayerPrefs.DeleteKey(PROFILE_GAME_BOOSTS_STATUS_KEY);
        _profileGameBoostsStatus.Clear();

        PlayerPrefs.DeleteKey(PROFILE_MISSION_EVENT_DATA_KEY);
        _profileMissionEventData.Clear();

        // Marks that the profile is in the middle of a reset.
        _isDuringProfileReset = true;
    }
    
    /// <summary>
    /// A profile counts as saved once both the player id and the hash have replaced their -1 and
    /// empty defaults.
    /// </summary>
    public bool IsProfileSaved()
    {
        return _playerID != -1 && _playerHash != string.Empty;
    }

    public void UpdatePlayerID(int playerID)
    {
        _playerID = playerID;
    }

    public void UpdatePlayerName(string name)
    {
        _playerName = name;
    }
    
    public void UpdateHospitalName(string name)
    {
        _hospitalName = name;
    }

    public void UpdateLatestHospitalName(string name)
    {
        _latestHospitalName = name;
    }

    public void UpdateHospitalLogoID(string id)
    {
        _hospitalLogo = id;
    }

    /// <summary>
    /// Rejects a null or empty hash with an error log and keeps the old value, so an empty hash
    /// cannot satisfy IsProfileSaved.
    /// </summary>
    public void UpdatePlayerHash(string playerHash)
    {
        if (string.IsNullOrEmpty(playerHash))
        {
            GameLog.LogError("Trying to add a playerHash with value NULL. Check with backend why a valid response has a NULL hash.");
            return;
        }

        _playerHash = playerHash;
    }

    public void UpdateInitializeFTUE(bool initialize)
    {
        _initializeFTUE = initialize;
    }

    /// <summary>
    /// Method that updates _canDisplayTutorials which determines if tutorials can be shown to the player or not
    /// </summary>
    /// <param name="displayTutorials">Value to be assigned to _canDisplayTutorials</param>
    public void UpdateCanDisplayTutorials(bool displayTutorials)
    {
        _canDisplayTutorials = displayTutorials;
    }

    public void UpdateIsMusicEnabled(bool isMusicEnabled)
    {
        _isMusicEnabled = isMusicEnabled;
    }

    public void UpdateIsSfxEnabled(bool isSfxEnabled)
    {
        _isSfxEnabled = isSfxEnabled;
    }

    /// <summary>
    /// The new id is the current staff count plus one: with 3 staff, the next one gets id 4. When
    /// updateSlot is set, the slot inventory gets one item of that staff type only if it holds
    /// none, so repeated adds do not stack inventory. Returns the new id.
    /// </summary>
    public int AddNewStaff(string staffType, float staffSkill, float staffEmpathy, float staffDedication, string reason, string location, bool updateSlot = true, string reasonDetails = null)
    {
        int _newStaffID = _staffOwned.Count + 1;
        _staffOwned.Add(new ProfileStaffData(_newStaffID, staffType, staffSkill, staffEmpathy, staffDedication));
        if (updateSlot)
        {
            //Check if really has the item in slot
            if (!Singleton<SlotManager>.Instance.hasItemInInventory(staffType))
            {
                if (reasonDetails == null)
                    reasonDetails = string.Empty;
                Singleton<SlotManager>.Instance.changeInventory(staffType, 1, reason, location, true, reasonDetails);
            }
        }
        return _newStaffID;
    }

    /// <summary>
    /// Calls initializeStaffEnergy(false) on each owned staff entry.
    /// </summary>
    public void initializeAllStaffEnergy()
    {
        foreach (var staffData in _staffOwned)
        {
            staffData.initializeStaffEnergy(false);
        }
    }

    public bool HasAllAvailableStaff()
    {
        // True once the owned staff count reaches the number of configured staff types. It
        // compares counts only, not which types are owned.
        return _staffOwned.Count >= Singleton<DataManager>.Instance.StaffConfigurationDataMap.Count;
    }

    public ProfileStaffData GetStaffProfileDataByID(int staffID)
    {
        // These lookups return the first match by id or type, or null or false when the list is
        // null or has no match.
        return _staffOwned == null ? null : _staffOwned.FirstOrDefault(x => x.StaffID == staffID);
    }

    public ProfileStaffData GetStaffProfileDataByType(string staffType)
    {
        return _staffOwned == null ? null : _staffOwned.FirstOrDefault(x => x.StaffTypeID == staffType);
    }

    public bool hasStaffProfileDataByID(int staffID)
    {
        return _staffOwned != null && _staffOwned.Any(x => x.StaffID == staffID);
    }

    public bool hasStaffProfileDataByType(string staffType)
    {
        return _staffOwned != null && _staffOwned.Any(x => x.StaffTypeID == staffType);
    }

    /// <summary>
    /// Get the StaffDataEntriesData for the given staff id, null if nonexistent
    /// </summary>
    /// <param name="staffID"></param>
    /// <returns></returns>
    public StaffDataEntriesData GetStaffDataById(int staffID)
    {
        var profileData = GetStaffProfileDataByID(staffID);
        if (profileData != null)
        {
            StaffDataEntriesData staffData;
            // Second step: maps the owned entry's StaffTypeID to its configuration row. A type
            // missing from the configuration also yields null.
            if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(profileData.StaffTypeID, out staffData))
            {
                return staffData;
            }
        }
        return null;
    }

    /// <summary>
    /// Stores the start as a UTC file time. regenerateStaffEnergyAll later sets it to -1, which
    /// marks that no regeneration is running.
    /// </summary>
    public void startStaffEnergyRegeneration(ProfileStaffData data, DateTime currentTime, bool onFastSimulation)
    {
        if (data != null)
        {
            data.EnergyRegenerationStartTime = currentTime.ToFileTimeUtc();
        }
        return;
    }

    /// <summary>
    /// Fills energy to the maximum and clears the regeneration start.
    /// </summary>
    public void regenerateStaffEnergyAll(ProfileStaffData data)
    {
        if (data != null)
        {
            data.updateEnergy(data.EnergyMaximumFloat);
            data.EnergyRegenerationStartTime = -1;
        }
        return;
    }

    /// <summary>
    /// Lifetime statistics: collected and spent are separate running totals, each raised by the
    /// given value.
    /// </summary>
    public void addSoftCurrencyStatistic(int value)
    {
        _softCurrencyData.currency_collected += value;
    }

    public void removeSoftCurrencyStatistic(int value)
    {
        _softCurrencyData.currency_spent += value;
    }

    /// <summary>
    /// The new wing's index is the current wing count, so wings are numbered 0, 1, 2 in creation
    /// order and GetHospitalWing indexes the list by that number. An index out of range throws.
    /// </summary>
    public void CreateNewHospital()
    {
        //Create a new hospital
        int wing = _hospitalWingsOwned.Count;
        int towersSlots = DepartmentGridLogic.DepartmentsSlots;
        ProfileHospitalData hospitalData = new ProfileHospitalData(wing, towersSlots);
        _hospitalWingsOwned.Add(hospitalData);
    }

    public ProfileHospitalData GetHospitalWing(int wing)
    {
        return _hospitalWingsOwned[wing];
    }

    /// <summary>
    /// Departments are identified by wing and room number. The entry starts with
    /// ConstructionStartTime set to now as a UTC file time, and FinishConstructionInDepartment sets
    /// it to -1 once the department is built.
    /// </summary>
    public ProfileDepartmentData CreateNewDepartmentEntry(int wing, int roomNumber, DepartmentType type, string reason)
    {
        ProfileDepartmentData departmentData = new ProfileDepartmentData(wing, roomNumber, type);
        departmentData.ConstructionStartTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
        _departmentsOwned.Add(departmentData);

        return departmentData;
    }

    /// <summary>
    /// The lookups here use List.Find, which returns the first entry matching the wing and room; an
    /// unknown pair does nothing.
    /// </summary>
    public void RemoveDepartmentEntry(int wing, int roomNumber)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            _departmentsOwned.Remove(departmentData);
        }
    }

    public void FinishConstructionInDepartment(int wing, int roomNumber)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            departmentData.ConstructionStartTime = -1;
        }
    }

    /// <summary>
    /// ownedExtraFloors counts floors bought and completedExtraFloors counts floors finished.
    /// Example: two calls for wing 0 give owned 2 and completed 0; one FinishHospitalFloorExpansion
    /// then gives completed 1, so GetExtraFloorsAmount returns 1 while GetOwnedRoomAmount for
    /// EXPANSION_FLOOR returns 2.
    /// </summary>
    public void CreateNewHospitalExpansionFloor(int wing)
    {
        if (_extraFloorsData.ContainsKey(wing))
        {
            _extraFloorsData[wing].ownedExtraFloors++;
        }
        else
        {
            ProfileExpansionFloorData extraFloorsData = new ProfileExpansionFloorData();
            extraFloorsData.ownedExtraFloors = 1;
            extraFloorsData.completedExtraFloors = 0;
            _extraFloorsData.Add(wing, extraFloorsData);
        }
    }

    /// <summary>
    /// Expects CreateNewHospitalExpansionFloor to have created the wing's entry; otherwise the
    /// dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void FinishHospitalFloorExpansion(int wing)
    {
        _extraFloorsData[wing].completedExtraFloors++;
    }

    /// <summary>
    /// Counts completed floors only; a wing with no entry gives 0.
    /// </summary>
    public int GetExtraFloorsAmount(int wing)
    {
        return !_extraFloorsData.ContainsKey(wing) ? 0 : _extraFloorsData[wing].completedExtraFloors;
    }

    /// <summary>
    /// Returns a new list built by FindAll, so editing it does not change the owned list, although
    /// the entries are the same objects.
    /// </summary>
    public void GetDepartmentsbyWing(int wingIdx, out List<ProfileDepartmentData> map)
    {
        map = _departmentsOwned.FindAll(x => x.WingId == wingIdx);
    }

    /// <summary>
    /// Returns the one-based position of this department among departments of the same type in the
    /// same wing, in the order they were added. Example: operating rooms created in room 5 and then
    /// room 2 of wing 0 give room 5 number 1 and room 2 number 2. Falls back to 1 when the room is
    /// not found.
    /// </summary>
    public int GetDepartmentInstanceNumber(ProfileDepartmentData departmentData)
    {
        int wing = departmentData.WingId;
        var type = departmentData.Type;
        var listData = _departmentsOwned.FindAll(x => x.WingId == wing && x.Type == type);
        if(listData != null)
        {
            for (int i = 0, total = listData.Count; i < total; i++)
            {
                if (listData[i].RoomNumber == departmentData.RoomNumber)
                    return i + 1;
            }
        }

        return 1;
    }

    /// <summary>
    /// UpgradeStartTime holds a UTC file time while an upgrade runs and -1 otherwise.
    /// FinishDepartmentUpdate and DepartmentLevelUp both reset it, and DepartmentLevelUp also
    /// raises Level by one.
    /// </summary>
    public void StartUpgradeInDepartment(int wing, int roomNumber)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            departmentData.UpgradeStartTime = Singleton<TimeManager>.Instance.CurrentTime.ToFileTimeUtc();
        }
    }

    public void FinishDepartmentUpdate(int wing, int roomNumber)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            departmentData.UpgradeStartTime = -1;
        }
    }

    public void DepartmentLevelUp(int wing, int roomNumber)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            departmentData.Level += 1;
            departmentData.UpgradeStartTime = -1;
        }
    }

    /// <summary>
    /// A department accepts staff only when its type is in RoomsTypeDataMap, it is built
    /// (ConstructionStartTime below zero), and it has fewer staff than the slot count for its
    /// current level. Null data or an unknown type gives false.
    /// </summary>
    public bool canAddStaffToDepartment(ProfileDepartmentData data)
    {
        if (data != null)
        {
            DepartmentDataEntriesData departmentData;
            if (Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue(data.Type, out departmentData))
            {
                if (data.StaffData.Count < DepartmentObjectLogic.getStaffSlots(departmentData, data.Level) && data.ConstructionStartTime < 0)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds the staff id when there is room and otherwise logs an error; an unknown wing and room
    /// pair is ignored without a log.
    /// </summary>
    public void AddStaffToDepartment(int wing, int roomNumber, int staffId)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            if (canAddStaffToDepartment(departmentData))
                departmentData.StaffData.Add(staffId);
            else
                GameLog.LogError("Trying to put staffId "+staffId+" in a already level cap reached department!");
        }
    }

    /// <summary>
    /// Returns the index the staff id held in the department's list before removal, or -1 when the
    /// department or the id is not found. Only the first occurrence is removed.
    /// </summary>
    public int RemoveStaffToDepartment(int wing, int roomNumber, int staffId)
    {
        int result = -1;

        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            if (departmentData.StaffData.Contains(staffId))
            {
                result = departmentData.StaffData.IndexOf(staffId);
                departmentData.StaffData.Remove(staffId);
            }
            else
                GameLog.LogError("Trying to remove staffId " + staffId + " from a department it wasnt there!!");
        }

        return result;
    }

    public void UpdateDepartmentEfficiency(int wing, int roomNumber, int efficiency)
    {
        ProfileDepartmentData departmentData = _departmentsOwned.Find(x => x.WingId == wing && x.RoomNumber == roomNumber);
        if (departmentData != null)
        {
            departmentData.Efficiency = efficiency;
        }
    }

    /// <summary>
    /// These three setters write one field of the given department data and do nothing for null.
    /// </summary>
    public void SetStartWorkingCycleTime(ProfileDepartmentData data, long time, bool onFastSimulation)
    {
        if (data != null)
        {
            data.WorkingStartTime = time;
        }
        return;
    }

    public void SaveSpecialState(ProfileDepartmentData data, int value, bool onFastSimulation)
    {
        if (data != null)
        {
            // Logs the value cast to a grind room state before storing the raw int.
            UnityEngine.Debug.LogWarning("Saving : "+data+", state: "+((DailyGrindRoom.GrindRoomState)value));
            data.SpecialState = value; 
        }

        return;
    }

    public void SaveInternalValue(ProfileDepartmentData data, int value, bool onFastSimulation)
    {
        if (data != null)
        {
            data.InternalNumber = value;
        }

        return;
    }

    /// <summary>
    /// For expansion floors, the count comes from the wing's owned extra floors. When that lookup
    /// yields null, and for every other type, it counts the department entries of that type in the
    /// wing.
    /// </summary>
    public int GetOwnedRoomAmount(DepartmentType type, int wing = 0)
    {
        if (type == DepartmentType.EXPANSION_FLOOR)
        {
            var extraFloors = _extraFloorsData.TryGetValueWithDefaultReturn<int, ProfileExpansionFloorData>(wing);
            if (extraFloors != null)
            {
                return extraFloors.ownedExtraFloors;
            }
        }

        var listData = _departmentsOwned.FindAll(x => x.WingId == wing && x.Type == type);
        if (listData != null)
        {
            return listData.Count;
        }

        return 0;
    }

    /// <summary>
    /// Counts only departments whose construction has finished, marked by a start time of -1 or
    /// below.
    /// </summary>
    public int GetOwnedRoomAmountNotInConstruction(DepartmentType type, int wing = 0)
    {
        var listData = _departmentsOwned.FindAll(x => x.WingId == wing && x.Type == type && x.ConstructionStartTime <= -1);
        if (listData != null)
        {
            return listData.Count;
        }

        return 0;
    }

    /// <summary>
    /// Compares the wing's department count with DepartmentGridLogic.DepartmentsSlots; extra floors
    /// are not part of this count.
    /// </summary>
    public bool HasMoreSpaceInHospital(int wing)
    {
        var listData = _departmentsOwned.FindAll(x => x.WingId == wing);
        return listData != null && listData.Count < DepartmentGridLogic.DepartmentsSlots;

    }

    /// <summary>
    /// Keeps a rolling window of the newest surgeries: with 10 stored, adding an eleventh removes
    /// the oldest at index 0. Statistics are cumulative per operation type: completed counts every
    /// surgery including failed ones, while failed and completedGrinding count the flagged subsets.
    /// </summary>
    public void addSurgeryData(ProfileSurgeryData surgeryData)
    {
        _lastSurgeries.Add(surgeryData);

        while (_lastSurgeries.Count > _surgeriesToSave)
        {
            _lastSurgeries.RemoveAt(0);
        }

        if (_surgeriesStatistics.ContainsKey(surgeryData.type))
        {
            var data = _surgeriesStatistics[surgeryData.type];
            data.completed += 1;
            data.failed += (surgeryData.failed ? 1 : 0);
            data.completedGrinding += (surgeryData.fromGrinding ? 1 : 0);
        }
        else
        {
            ProfileSurgeryStatistics data = new ProfileSurgeryStatistics();
            data.completed = 1;
            data.failed = (surgeryData.failed ? 1 : 0);
            data.completedGrinding = (surgeryData.fromGrinding ? 1 : 0);
            _surgeriesStatistics.Add(surgeryData.type, data);
        }
    }

    /// <summary>
    /// Counts completed working cycles per department type, creating the entry at 1 on the first
    /// cycle.
    /// </summary>
    public void addCycleData(DepartmentType type, bool onFastSimulation)
    {
        if (_cyclesStatistic.ContainsKey(type))
        {
            _cyclesStatistic[type] = _cyclesStatistic[type] + 1;
        }
        else
        {
            _cyclesStatistic.Add(type, 1);
        }
    }

    /// <summary>
    /// Creates the dictionary on demand, so the god box methods also work while it is null. Entries
    /// are keyed by the enum value's name.
    /// </summary>
    public void SaveGodBoxSeenData(GodBoxID godBoxID)
    {
        if (_godboxSeenStates == null)
            _godboxSeenStates = new Dictionary<string, bool>();

        if (_godboxSeenStates.ContainsKey(godBoxID.ToString()))
        {
            _godboxSeenStates[godBoxID.ToString()] = true;
        }
        else
        {
            _godboxSeenStates.Add(godBoxID.ToString(), true);
        }
    }

    public void RemoveGodBoxSeenData(GodBoxID godBoxID)
    {
        if (_godboxSeenStates == null)
            return;
        
        _godboxSeenStates.Remove(godBoxID.ToString());
    }
    
    public bool HasGodBoxBeenSeen(GodBoxID godBoxID)
    {
        if (_godboxSeenStates == null)
            return false;

        return _godboxSeenStates.ContainsKey(godBoxID.ToString()) && _godboxSeenStates[godBoxID.ToString()];
    }

    /// <summary>
    /// Unlike the god box methods, these expect _tutorialSeenStates to exist, which Load ensures.
    /// </summary>
    public void SaveTutorialSeenData(string tutorialID)
    {
        if (_tutorialSeenStates.ContainsKey(tutorialID))
        {
            _tutorialSeenStates[tutorialID] = true;
        }
        else
        {
            _tutorialSeenStates.Add(tutorialID, true);
        }
    }

    public bool HasTutorialBeenSeen(string tutorialID)
    {
        return _tutorialSeenStates.ContainsKey(tutorialID) && _tutorialSeenStates[tutorialID];
    }

    /// <summary>
    /// True if any tutorial id maps to true; an empty map gives false.
    /// </summary>
    public bool hasSeenAnyTutorial()
    {
        foreach (bool seenValue in _tutorialSeenStates.Values)
        {
            if (seenValue)
                return true;
        }

        return false;
    }

    public void SaveLatestHighlightIndex(int index)
    {
        _latestHighlightIndex = index;
    }

    public void SaveLatestHighlightMissionSelected(string missionID)
    {
        _latestHighlightMissionSelected = missionID;
    }

    //Researches

    public void changeResearchNodeState(string id, ResearchNodeStatus nodeState)
    {
        // Ids missing from the map are ignored, and only the node state field is copied from the
        // status.
        if (_listResearchNodes.ContainsKey(id))
        {
            _listResearchNodes[id].nodeState = nodeState.researchNodeState;
        }
    }

    public void changeResearchTopicState(string id, ResearchTopicStatus topicState)
    {
        if (_listResearchTopics.ContainsKey(id))
        {
            _listResearchTopics[id].state = topicState.state;

            // timesActive rises on each call that sets Processing, including repeated calls while
            // the topic is already processing.
            if (topicState.state == ResearchTopicStates.Processing)
            {
                _listResearchTopics[id].timesActive++;
            }
        }
    }

    /// <summary>
    /// Inserts or replaces the profile entry for the id, storing the object passed in.
    /// </summary>
    public void saveResearchNodeProfileData(string id, ProfileResearchNodeData nodeData)
    {
        if (!_listResearchNodes.ContainsKey(id))
        {
            _listResearchNodes.Add(id, nodeData);
        }
        else
        {
            _listResearchNodes[id] = nodeData;
        }
    }

    public void saveResearchTopicProfileData(string id, ProfileResearchTopicData topicData)
    {
        if (!_listResearchTopics.ContainsKey(id))
        {
            _listResearchTopics.Add(id, topicData);
        }
        else
        {
            _listResearchTopics[id] = topicData;
        }
    }

    //End of researches

    public void changeMissionState(string id, MissionStatus missionStatus)
    {
        // Uses the indexer, so the mission id must already be present (saveNewMissionData adds
        // it); an unknown id throws KeyNotFoundException. The next repeat time is stored as ticks.
        ProfileMissionData data = _missionStates[id];
        data.missionState = missionStatus.missionState;
        data.repeatTimes = missionStatus.repeatTimes;
        data.nextTimeToRepeatTicks = missionStatus.nextTimeToRepeat.Ticks;
    }


    /// <summary>
    /// Changes the state of a given event mission.
    /// </summary>
    /// <param name="eventId">Event Identifier.</param>
    /// <param name="missionId">Mission identifier.</param>
    /// <param name="missionStatus">Mission status data.</param>
    public void changeMissionState(string eventId, string missionId, MissionEvent.MissionStatus missionStatus)
    {
        // An unknown event is ignored, but an unknown mission id inside a known event throws from
        // the indexer.
        if (_profileMissionEventData.ContainsKey(eventId))
        {
            ProfileMissionData data = _profileMissionEventData[eventId].EventMissionStates[missionId];
            data.missionState = missionStatus.missionState;
        }
    }

    public void SaveLastManagementFamily(ObjectiveFamily family)
    {
        // Appends and then trims from the front until one entry remains, so the list ends holding
        // just the family passed in.
        _lastManagementSecondaryMission.Add(family);

        while (_lastManagementSecondaryMission.Count > 1)
        {
            _lastManagementSecondaryMission.RemoveAt(0);
        }
    }

    /// <summary>
    /// Raises the level by at most one per call. When reputation meets the next level's
    /// requirement, the level goes up and the surplus reputation is kept. Example: at level 3, with
    /// 100 required for level 4 and 130 reputation, the level becomes 4 and reputation is reset to
    /// 30. If no config row exists for the next level, only the rank check below runs.
    /// </summary>
    public void savePlayerRankAndLevel(HospitalMainViewController hospitalController)
    {
        PlayerLevelEntriesData nextPlayerLevelData;
        if (Singleton<DataManager>.Instance.PlayerLevelDataMap.TryGetValue(_playerRankAndLevel.Level + 1, out nextPlayerLevelData))
        {
            int playerReputation = Singleton<ProfileManager>.Instance.GetReputation();
            if (playerReputation >= nextPlayerLevelData.Levelreputationrequirement)
            {
                //Level up!
                _playerRankAndLevel.Level++;
                int reputation_ = Mathf.Max(0, playerReputation - nextPlayerLevelData.Levelreputationrequirement);
                Singleton<ProfileManager>.Instance.ResetReputation(reputation_);
                // When the new level refills staff, each staff member below full energy is
                // refilled. For those assigned to a department and not to a mission, the
                // department's wing container recomputes staff efficiency; without a controller
                // only the data changes.
                if (nextPlayerLevelData.Refillstaff)
                {
                    var staffEnumerator = _staffOwned.GetEnumerator();
                    while (staffEnumerator.MoveNext())
                    {
                        var staff = staffEnumerator.Current;
                        if (!staff.isAtFullEnergy())
                        {
                            Singleton<ProfileManager>.Instance.LocalProfileData.regenerateStaffEnergyAll(staff);
                            if (hospitalController != null)
                            {
                                if (!MissionManager.isStaffAssigned(staff.StaffID) && 
                                    Singleton<ProfileManager>.Instance.IsStaffAssignedToAnyDepartment(staff.StaffID))
                                {
                                    var departmentData = Singleton<ProfileManager>.Instance.GetDepartmentStaffIsAssignedTo(staff.StaffID);
                                    var myGrid = DepartmentGridLogic.GetGridFromRoomNumber(departmentData.RoomNumber);
                                    var gridLogic = hospitalController.GridLogic;
                                    var hospitalWing = gridLogic.DepartmentContainerList[myGrid];
                                    hospitalWing.UpdateStaffEfficiency();
                                }
                            }
                        }
                    }
                }

                // These calls run only after a level up, so mission activation, research node
                // status and the analytics event all see the new level.
                Singleton<MissionManager>.Instance.checkMissionActivationByPlayerLevel(_playerRankAndLevel.Level);
                Singleton<ResearchTopicManager>.Instance.UpdateStatusForAllResearchTreeNodes();
                Singleton<AnalyticsManager>.Instance.PlayerLevelUp(_playerRankAndLevel.Level);
            }
        }

        // Check for new higher ranks.
        foreach (var rank in Singleton<DataManager>.Instance.PlayerRankDataMap)
        {
            // Walks the rank table in enumeration order, keeps the last rank whose level
            // requirement is met, and stops at the first unmet one. This gives the highest rank
            // only if the table enumerates in ascending requirement order. It runs on every call,
            // with or without a level up.
            if (_playerRankAndLevel.Level >= rank.Value.Ranklevelrequirement)
            {
                _playerRankAndLevel.Rank = rank.Key;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Adds entries only for mission ids not yet in the profile, so existing entries keep their
    /// saved state; saveOverrideMissionData is the variant that overwrites.
    /// </summary>
    public void saveNewMissionData(Dictionary<string, MissionStatus> missionStatus)
    {
        foreach (KeyValuePair<string, MissionStatus> pair in missionStatus)
        {
            if (!_missionStates.ContainsKey(pair.Key))
            {
                ProfileMissionData data = new ProfileMissionData();
                data.missionState = pair.Value.missionState;
                data.repeatTimes = pair.Value.repeatTimes;
                data.nextTimeToRepeatTicks = pair.Value.nextTimeToRepeat.Ticks;
                _missionStates.Add(pair.Key, data);
            }
        }
    }

    /// <summary>
    /// Creates the event's profile entry on first use inside the loop, so an empty status list
    /// leaves no entry for the event. Existing mission entries are kept, and new ones copy only the
    /// state.
    /// </summary>
    public void saveNewEventMissionData(string eventId, IndexedList<MissionEvent.MissionStatus> missionStatus)
    {
        for (int i = 0; i < missionStatus.Count; i++)
        {
            if (!_profileMissionEventData.ContainsKey(eventId))
            {
                _profileMissionEventData.Add(eventId, new MissionEvent.MissionEventProfileData());
            }

            if (!_profileMissionEventData[eventId].EventMissionStates.ContainsKey(missionStatus[i].id))
            {
                ProfileMissionData data = new ProfileMissionData();
                data.missionState = missionStatus[i].missionState;
                _profileMissionEventData[eventId].EventMissionStates.Add(missionStatus[i].id, data);
            }
        }
    }

    /// <summary>
    /// Overwrites the state, repeat count and next repeat time for each id passed in. Each id must
    /// already exist, or the indexer throws.
    /// </summary>
    public void saveOverrideMissionData(Dictionary<string, MissionStatus> missionStatus)
    {
        foreach (KeyValuePair<string, MissionStatus> pair in missionStatus)
        {
            ProfileMissionData data = _missionStates[pair.Key];
            data.missionState = pair.Value.missionState;
            data.repeatTimes = pair.Value.repeatTimes;
            data.nextTimeToRepeatTicks = pair.Value.nextTimeToRepeat.Ticks;
        }
    }


    /// <summary>
    /// Same rules as the mission versions above, applied to passive missions, which carry only a
    /// state.
    /// </summary>
    public void changePassiveMissionState(string id, PassiveMissionStatus missionStatus)
    {
        ProfilePassiveMissionData data = _passiveMissionStates[id];
        data.passiveMissionState = missionStatus.passiveMissionState;
    }

    public void saveNewPassiveMissionData(Dictionary<string, PassiveMissionStatus> missionStatus)
    {
        foreach (KeyValuePair<string, PassiveMissionStatus> pair in missionStatus)
        {
            if (!_passiveMissionStates.ContainsKey(pair.Key))
            {
                ProfilePassiveMissionData data = new ProfilePassiveMissionData();
                data.passiveMissionState = pair.Value.passiveMissionState;
                _passiveMissionStates.Add(pair.Key, data);
            }
        }
    }

    public void saveOverridePassiveMissionData(Dictionary<string, PassiveMissionStatus> missionStatus)
    {
        foreach (KeyValuePair<string, PassiveMissionStatus> pair in missionStatus)
        {
            ProfilePassiveMissionData data = _passiveMissionStates[pair.Key];
            data.passiveMissionState = pair.Value.passiveMissionState;
        }
    }

    public void updateCurrentMissionContainerEpisode(int currentEpisode)
    {
        _currentMissionContainerEpisode = currentEpisode;
    }

    /// <summary>
    /// The first call for a box stores 1 and later calls add one, so the value is the number of
    /// entries handed out.
    /// </summary>
    public void SaveGachaBoxProgression(string gachaBoxId)
    {
        //Create entry if needed and set bx progression to latest
        if (_gachaBoxesProgression.ContainsKey(gachaBoxId))
        {
            _gachaBoxesProgression[gachaBoxId] += 1;
        }
        else
        {
            _gachaBoxesProgression.Add(gachaBoxId, 1);
        }
    }

    /// <summary>
    /// TryGetValue leaves result at 0 for an unknown box, so a box never opened reads as
    /// progression 0.
    /// </summary>
    public int GetGachaBoxCurrentProgression(string gachaBoxId)
    {
        int result = 0;
        _gachaBoxesProgression.TryGetValue(gachaBoxId, out result);
        return result;
    }

    /// <summary>
    /// True once the progression has passed the box's last entry. A repeatable box is stepped back
    /// to its last entry instead, so it stays on sale. Unknown boxes count as finished.
    /// </summary>
    public bool IsGachaBoxMaxProgressionReached(string gachaBoxId)
    {
        GachaBoxesData boxData;
        if (!Singleton<DataManager>.Instance.GachaBoxesData.TryGetValue(gachaBoxId, out boxData))
        {
            return true;
        }

        if (GetGachaBoxCurrentProgression(gachaBoxId) < boxData.Gachaentrydataarray.Length)
        {
            return false;
        }

        // This query also changes state: for a repeatable box at or past its end, it steps the
        // progression back by one. Example: with 3 entries and progression 3, the progression
        // becomes 2 and the call returns false, so the last entry can be handed out again. A
        // repeatable box with no entries still counts as finished.
        if (boxData.REPEATEABLEGACHABOX == RepeateableGachaBox.YES && boxData.Gachaentrydataarray.Length > 0)
        {
            SetGachaBoxLastProgressionAsCurrent(gachaBoxId);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Decrements by one; an unknown box is ignored.
    /// </summary>
    public void SetGachaBoxLastProgressionAsCurrent(string gachaBoxId)
    {
        if (_gachaBoxesProgression.ContainsKey(gachaBoxId))
        {
            _gachaBoxesProgression[gachaBoxId] -= 1;
        }
    }
    
    /// <summary>
    /// Sets a known box back to 0; an unknown box gets no entry.
    /// </summary>
    public void ResetGachaBoxProgression(string gachaBoxId)
    {
        if (_gachaBoxesProgression.ContainsKey(gachaBoxId))
        {
            _gachaBoxesProgression[gachaBoxId] = 0;
        }
    }

    /// <summary>
    /// Create a new Movie Episode, in the state locked, to the user profile
    /// </summary>
    /// <param name="data">Data.</param>
    public void CreateMovieEpisode(ProfileEpisodeMoviesData data)
    {
        // A duplicate id keeps the existing entry and drops the new data.
        if (!_movieEpisodesInGame.ContainsKey(data.MovieEpisodeID))
        {
            _movieEpisodesInGame.Add(data.MovieEpisodeID, data);
        }
    }

    /// <summary>
    /// Updates a movie episode with data imported from the previous user profile system.
    /// The previous movie episode versions were character unlocked instead of piece unlocked.
    /// </summary>
    /// <param name="movieEpData">Movie episode Data.</param>
    public void updateMovieEpisodeDataToNewStructure(MovieEpisodesDataEntriesData movieEpData)
    {
        string movieId = movieEpData.Movieepisodeid;

        // Converts only episodes that the timed unlock reports as unlocked but that hold no
        // pieces, so running this again leaves an already converted episode unchanged.
        if (IsMovieEpisodeUnlocked(movieId) && getMovieEpisodeTotalPiecesCollected(movieId) == 0)
        {
            GameLog.Log("[LocalProfileData] Episode " + movieId + " had been unlocked with previous episode system. Converting to new one.");
            
            // Unlock the episodes taking into account the amount of pieces it needed to be unlocked.
            updateMovieEpisodeUnlockProgress(movieId, movieEpData.Episodepiecesrequiredtounlock);

            GameLog.Log("[LocalProfileData] Episode " + movieId + " after conversion to new episode system. New total pieces " + getMovieEpisodeTotalPiecesCollected(movieId));
        }
    }

    /// <summary>
    /// Update the progress of a movie episode under lock
    /// </summary>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    /// <param name="totalPiecesNewAmount">Total pieces new amount.</param>
    public void updateMovieEpisodeUnlockProgress(string movieEpisodeID, int totalPiecesNewAmount)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            // The previous total moves to LastPiecesCollected before the new total is written, so
            // callers can show the step from the old amount to the new one. The profile is saved
            // right away.
            data.LastPiecesCollected = data.TotalPiecesCollected;
            data.TotalPiecesCollected = totalPiecesNewAmount;

            Singleton<ProfileManager>.Instance.SaveProfile(true);
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
        }
    }

    /// <summary>
    /// Check if a MovieEpisode is unlocked based on the amount of pieces collected
    /// </summary>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    public bool isMovieEpisodeUnlockedWithPieces(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            // The config indexer throws if the episode has a profile entry but no
            // MovieEpisodesDataMap row.
            if (data.TotalPiecesCollected >= Singleton<DataManager>.Instance.MovieEpisodesDataMap[movieEpisodeID].Episodepiecesrequiredtounlock)
                return true;
            else
                return false;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return false;
        }
    }

    /// <summary>
    /// Get if the movie episode has shown its unlock animation
    /// </summary>
    /// <returns><c>true</c>, if the player has already seen the animation, <c>false</c> otherwise.</returns>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    public bool getMovieEpisodeHasShownUnlockedAnimation(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            return data.HasShownUnlockedAnimation;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return false;
        }
    }

    public void setMovieEpisodeHasShownUnlockedAnimation(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            data.HasShownUnlockedAnimation = true;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
        }
    }

    /// <summary>
    /// Get the total amount of pieces collected by the player for a given episode, before granted a new piece
    /// </summary>
    /// <returns>The movie episode last pieces collected.</returns>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    public int getMovieEpisodeLastPiecesCollected(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            return data.LastPiecesCollected;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return 0;
        }
    }

    /// <summary>
    /// Get the total amount of pieces collected by the player for a given episode
    /// </summary>
    /// <returns>The movie episode total pieces collected.</returns>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    public int getMovieEpisodeTotalPiecesCollected(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            return data.TotalPiecesCollected;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return 0;
        }
    }

    /// <summary>
    /// Get the total number of pieces collected in all episodes.
    /// </summary>
    /// <returns>The movie episodes all pieces collected.</returns>
    public int getMovieEpisodesAllPiecesCollected()
    {
        // Sums TotalPiecesCollected over every episode entry; an empty map gives 0.
        int totalNumberOfPieces = 0;

        foreach (ProfileEpisodeMoviesData data in _movieEpisodesInGame.Values)
        {
            totalNumberOfPieces += data.TotalPiecesCollected;
        }

        return totalNumberOfPieces;
    }


    /// <summary>
    /// A missing id gives false here without a log, unlike the getters above.
    /// </summary>
    public bool GetMovieEpisodeUnlockInProgress(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        return _movieEpisodesInGame.TryGetValue(movieEpisodeID, out data) && data.IsUnlockInProgress;
    }

    /// <summary>
    /// UTC file time the timed unlock started, or -1 when none started.
    /// </summary>
    public long GetMovieEpisodeUnlockStartTime(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        return _movieEpisodesInGame.TryGetValue(movieEpisodeID, out data) ? data.UnlockingStartTime : -1;
    }

    /// <summary>
    /// Ends the timed unlock of every part of the episode at once (an id with no episode entry is
    /// taken as one part): each unlock is dated back past its duration, so IsMovieEpisodeUnlocked
    /// reports the part unlocked from now on.
    /// </summary>
    public void ForceMovieEpisodeUnlock(string episodeID)
    {
        MovieEpisodesConfigEntriesData episode;
        string[] parts = Singleton<DataManager>.Instance.MovieEpisodesConfigurationData.TryGetValue(episodeID, out episode) ? episode.Episodeparts : new string[] { episodeID };
        foreach (string partID in parts)
        {
            ProfileEpisodeMoviesData data = null;
            MovieEpisodesDataEntriesData partData = null;
            if (_movieEpisodesInGame.TryGetValue(partID, out data) && Singleton<DataManager>.Instance.MovieEpisodesDataMap.TryGetValue(partID, out partData))
            {
                data.IsUnlockInProgress = true;
                // Backdating by the duration plus one second puts start plus duration one second
                // before now, which satisfies the strict comparison in IsMovieEpisodeUnlocked.
                // Example: with 3600 seconds the start becomes now minus 3601 seconds. Parts
                // missing from the profile or the config are logged and skipped, and the profile
                // is saved once at the end.
                data.UnlockingStartTime = Singleton<TimeManager>.Instance.CurrentTime.AddSeconds(-partData.Timeuntilunlockedsecs - 1).ToFileTimeUtc();
            }
            else
            {
                GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + partID);
            }
        }
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    /// <summary>
    /// Check if a MovieEpisode is unlocked
    /// </summary>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    /// <remarks>This method is not the one that checks if the user may access an unlocked episode because it's required to unwatched one.</remarks>
    [Obsolete("This method was used with the previous version of the episode unlock. It remains here to convert old player progress into the new system.")]
    public bool IsMovieEpisodeUnlocked(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            // Only a started unlock can finish. The episode counts as unlocked once its start plus
            // Timeuntilunlockedsecs lies strictly before the current time.
            if (data.IsUnlockInProgress)
            {
                DateTime unlockStartDate = DateTime.FromFileTimeUtc(data.UnlockingStartTime);
                float totalSecondsNeeded = Singleton<DataManager>.Instance.MovieEpisodesDataMap[movieEpisodeID].Timeuntilunlockedsecs;
                if (unlockStartDate.AddSeconds(totalSecondsNeeded) < Singleton<TimeManager>.Instance.CurrentTime)
                    return true;
            }
            return false;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return false;
        }
    }

    /// <summary>
    /// Update a movie episode as watched
    /// </summary>
    /// <param name="movieEpisodeID">Movie episode I.</param>
    public void SetMovieEpisodeAsWatched(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            data.HasBeenWatched = true;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
        }
    }

    public bool HasWatchedMovieEpisode(string movieEpisodeID)
    {
        ProfileEpisodeMoviesData data = null;
        if (_movieEpisodesInGame.TryGetValue(movieEpisodeID, out data))
        {
            return data.HasBeenWatched;
        }
        else
        {
            GameLog.LogError("[LocalProfileData] Couldn't find movie with ID: " + movieEpisodeID);
            return false;
        }
    }

    public void addNewIapPurchaseData(string iapBundleId)
    {
        // Starts a new record at one purchase without checking for an existing record;
        // increaseIapPurchasedAmount checks first, so going through it keeps one record per
        // bundle.
        _iapsPurchasedData.Add(new ProfileIapPurchasedData(iapBundleId, 1));

    }

    private ProfileIapPurchasedData getIapPurchasedDataByBundleID(string iapBundleId)
    {
        // Returns the first record for the bundle id, or null when there is none or the list is
        // null.
        return _iapsPurchasedData == null ? null : _iapsPurchasedData.FirstOrDefault(x => x.IapBundleId == iapBundleId);
    }

    public void increaseIapPurchasedAmount(string iapBundleId)
    {
        var iapData = getIapPurchasedDataByBundleID(iapBundleId);
        if (iapData != null)
        {
            iapData.TimesPurchased += 1;

        }
        else
        {
            addNewIapPurchaseData(iapBundleId);
        }

    }

    /// <summary>
    /// A negative allowance means unlimited. Otherwise an offer stays available while purchases are
    /// below the allowance: with an allowance of 2 and 2 purchases it returns false, and a bundle
    /// never bought returns true.
    /// </summary>
    public bool canOfferIapProduct(StoreOfferCurrencyIAPEntriesData iapOfferData)
    {
        if (iapOfferData.Amountofallowedpurchases < 0)
            return true;

        var iapData = getIapPurchasedDataByBundleID(iapOfferData.Iapid);
        if (iapData != null)
        {
            if (iapData.TimesPurchased < iapOfferData.Amountofallowedpurchases)
                return true;
            else
                return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Consumables are indexed by enum value, so types at or beyond the list length are ignored.
    /// With updateSlot, the slot inventory changes by the profile amount (collected minus spent)
    /// minus the current slot amount. Example: collected 10, spent 4 and 8 in the slot give a
    /// change of -2.
    /// </summary>
    public void SetConsumableDescriptor(ConsumableType type, ConsumableDescriptor desc, bool updateSlot, string location, string reason, string reasonDetails)
    {
        if ((int)type < _consumablesList.Count)
        {
            _consumablesList[(int)type] = desc;
            if (updateSlot)
            {
                int amountInProfile = desc.collected - desc.spent;
                int amountInSlot = Singleton<SlotManager>.Instance.getItemAmount(type.ToString());
                int finalSlotAmount = amountInProfile - amountInSlot;
                if (finalSlotAmount >= 0)
                    Singleton<SlotManager>.Instance.changeInventory(type.ToString(), finalSlotAmount, reason, location, true, reasonDetails);
                else
                    Singleton<SlotManager>.Instance.changeInventory(type.ToString(), finalSlotAmount, reason, location, true, reasonDetails);
            }
        }
    }

    /// <summary>
    /// Returns null for a type outside the list, which happens after Reset until Load pads the list
    /// again.
    /// </summary>
    public ConsumableDescriptor GetConsumableDescriptor(ConsumableType type)
    {
        if ((int)type < _consumablesList.Count)
        {
            return _consumablesList[(int)type];
        }

        return null;
    }

    /// <summary>
    /// Legacy card counts keyed by card id; the first add stores 1.
    /// </summary>
    [Obsolete("Use AddTrainingCard(TrainingCardEntriesData data) instead. Method deprecated after training was changed from cards to points pool.")]
    public void AddTrainingCard(string data)
    {
        if (!_trainingItemMap.ContainsKey(data))
        {
            _trainingItemMap.Add(data, 1);
        }
        else
        {
            _trainingItemMap[data]++;
        }
    }

    [Obsolete("Use UseTrainingCard(TrainingItemTypes trainingTypeUsed, int amountUsed) instead. Method deprecated after training was changed from cards to points pool.")]
    public void UseTrainingCard(string data)
    {
        // A missing card or a count of zero logs an error and leaves the usage counter alone.
        // Otherwise one card is taken and the training used counter rises by one.
        if (!_trainingItemMap.ContainsKey(data) || _trainingItemMap[data] == 0)
        {
            GameLog.LogError("Invalid data entry for owned TrainingCards! DataId: " + data);
            return;
        }

        // If exists and it has an amount higher than zero
        _trainingItemMap[data]--;
        AddTrainingUsed();
    }

    /// <summary>
    /// Totals all card counts; IsAnyTrainingCardAvailable instead stops at the first positive
    /// count.
    /// </summary>
    public int GetTotalTrainingCardAmount()
    {
        int total = 0;
        foreach (int amount in _trainingItemMap.Values)
        {
            total += amount;
        }

        return total;
    }

    public bool IsAnyTrainingCardAvailable()
    {
        foreach (int amount in _trainingItemMap.Values)
        {
            if (amount > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Records each tool index once, skipping duplicates so the list acts as a set.
    /// </summary>
    public void SetToolUsage(int toolIdx)
    {
        if (_toolGesturesRegistered.Contains(toolIdx))
        {
            return;
        }
        
        _toolGesturesRegistered.Add(toolIdx);
    }

    /// <summary>
    /// Any recorded surgery of this operation type makes this true whatever the tool index, so the
    /// gesture list is checked only for types never completed.
    /// </summary>
    public bool IsToolAlreadyUsed(int toolIdx, OperationTypes type)
    {
        if (SurgeriesStatistics.ContainsKey(type))
            return true;

        return _toolGesturesRegistered.Contains(toolIdx);
    }

    public void SetDragToolUsage(int toolIdx)
    {
        if (_toolDragGesturesRegistered.Contains(toolIdx))
        {
            return;
        }

        _toolDragGesturesRegistered.Add(toolIdx);
    }

    public bool IsDragToolAlreadyUsed(int toolIdx, OperationTypes type)
    {
        if (SurgeriesStatistics.ContainsKey(type))
            return true;

        return _toolDragGesturesRegistered.Contains(toolIdx);
    }

    public void AddRecruitmentPurchase()
    {
        _recruitPurchased++;
    }

    public void AddRushConstruction()
    {
        _rushConstructions++;
    }

    public void AddRushUpgrade()
    {
        _rushUpgrades++;
    }

    public void AddDischargedPatient()
    {
        _patientsDischarged++;
    }

    public void AddTrainingUsed()
    {
        _trainingUsed++;
    }

    /// <summary>
    /// Narrative position: Step advances by one, Jump sets any value, and Reset returns to 0;
    /// jumpToSeasonEpisode sets the mission container episode in the same way.
    /// </summary>
    public void StepMainNarrativeThread()
    {
        _mainNarrativeThread++;
    }

    public void JumpToMainNarrativeThread(int value)
    {
        _mainNarrativeThread = value;
    }

    public void jumpToSeasonEpisode(int value)
    {
        _currentMissionContainerEpisode = value;
    }

    public void ResetMainNarrativeThread()
    {
        _mainNarrativeThread = 0;
    }

    public void selectNextGrindSurgeryDifficulty(int value)
    {
        _grindSurgeryDifficultyLevel = value;
    }

    /// <summary>
    /// Starts the wait only once, so a running timer is not pushed back;
    /// ResetWaitforWhatsComingUpPopUp restarts it unconditionally.
    /// </summary>
    public void StartWaitForWhatsComingUpPopUp()
    {
        if(!_whatsComingUpPopupTimerStarted)
            ResetWaitforWhatsComingUpPopUp();
    }

    /// <summary>
    /// Sets the end of the wait to now plus the configured delay in hours and marks the timer
    /// started. Without the config row nothing changes, and the timer stays unstarted.
    /// </summary>
    public void ResetWaitforWhatsComingUpPopUp()
    {
        GeneralDataData data;
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.DelayBetweenWhatsComingUpPopup, out data))
        {
			DateTime _lapseDateTime = Singleton<TimeManager>.Instance.CurrentTime.AddHours(data.Floatvalue);
            _whatsComingUpPopupStartLapseTicks = _lapseDateTime.Ticks;
            _whatsComingUpPopupTimerStarted = true;
        }
    }

    public void SetFirstFacebookLogin()
    {
        _firstFacebookLogin = true;
    }

    /// <summary>
    /// The first share in a window stamps the window's start time. Later shares first let
    /// CheckFacebookShareStartTimeLapse expire the count, and the count then rises by one. Example:
    /// the first share sets the count to 1 and records the time.
    /// </summary>
    public void OnFacebookShare()
    {
        if (_dailyShareAmount == 0)
        {
            DateTime ticksFromNow = Singleton<TimeManager>.Instance.CurrentTime;
            _firstDailyShareTimeTicks = ticksFromNow.Ticks;
        }
        else
        {
            CheckFacebookShareStartTimeLapse();
        }

        _dailyShareAmount++;
    }

    /// <summary>
    /// Clears the share count once 24 hours or more have passed since the window's first share;
    /// this method does not change the recorded start time.
    /// </summary>
    public void CheckFacebookShareStartTimeLapse()
    {
        DateTime firstDailyShareTimeDate = new DateTime(_firstDailyShareTimeTicks);
        if ((Singleton<TimeManager>.Instance.CurrentTime - firstDailyShareTimeDate).TotalHours >= 24)
        {
            _dailyShareAmount = 0;
        }
    }

    /// <summary>
    /// Once the popup has been accepted, this method does not start the timer again.
    /// </summary>
    public void StartWaitForFacebookLikePopUp()
    {
        if(!_facebookLikePopupAccepted && !_facebookLikePopupTimerStarted)
            ResetWaitforFacebookLikePopUp();
    }

    public void ResetWaitforFacebookLikePopUp()
    {
        GeneralDataData data;
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.DelayBetweenFacebookLikePopup, out data))
        {
			DateTime _lapseDateTime = Singleton<TimeManager>.Instance.CurrentTime.AddHours(data.Floatvalue);
            _facebookLikePopupStartLapseTicks = _lapseDateTime.Ticks;
            _facebookLikePopupTimerStarted = true;
        }
    }

    public void MarkFacebookLikePopUpAsAccepted()
    {
        _facebookLikePopupAccepted = true;
    }

    public bool hasShownRateUsPopUp()
    {
        return _rateUsLastShownTimeTicks > 0;
    }

    /// <summary>
    /// Records now as the last shown time, which makes hasShownRateUsPopUp true from then on, and
    /// records whether the player declined.
    /// </summary>
    public void setRateUsPopUpShown(bool declinedToRate)
    {
        DateTime now = Singleton<TimeManager>.Instance.CurrentTime;
        _rateUsLastShownTimeTicks = now.Ticks;
        _rateUsDeclinedToRate = declinedToRate;
    }

    /// <summary>
    /// Call this method to update the Billboard Ad Progress.
    /// </summary>
    public void SaveBillboardVideoAdsFinish()
    {
        // On the first billboard ad of a cycle, the end becomes now plus the lapse minus the time
        // since SaveBillboardVideoAdsStart, which equals the start plus the lapse. Example: with a
        // 2-hour lapse and a start 5 minutes ago, the cooldown ends 1 hour 55 minutes from now.
        // Later ads in the cycle only raise the count.
        if (_billboardVideoAdsCurrentWatchedAmount == 0)
        {
            DateTime now = Singleton<TimeManager>.Instance.CurrentTime;
            long ticksNow = now.Ticks;
            long gachaTimeLapseTimePassed = ticksNow - _billboardAdsStartLapseTicks;

            long timeLapseTicks = TimeSpan.FromHours(Singleton<InitializationManager>.Instance.SpilConfig.gachaHourLapse).Ticks;
            _billboardVideoAdsCooldownEnding = Singleton<TimeManager>.Instance.CurrentTime.AddTicks(timeLapseTicks - gachaTimeLapseTimePassed);
        }


        _billboardVideoAdsCurrentWatchedAmount++;
    }

    /// <summary>
    /// Call this method at the start of the Billboard Ad
    /// </summary>
    public void SaveBillboardVideoAdsStart()
    {
        // Must be called before SaveBillboardVideoAdsFinish so that the cycle is measured from
        // this ad's start.
        _billboardAdsStartLapseTicks = Singleton<TimeManager>.Instance.CurrentTime.Ticks;
    }

    /// <summary>
    /// Returns if Billboard ad is available for the Player to see.
    /// </summary>
    public bool IsBillboardVideoAdAvailable()
    {
        // Compares the count in the current cycle with the configured maximum. In memory, the
        // count drops back to 0 only in GetBillboardVideoAdsCooldown, once the cooldown has
        // passed.
        return _billboardVideoAdsCurrentWatchedAmount < Singleton<InitializationManager>.Instance.SpilConfig.maxGachaAds;
    }
    
    /// <summary>
    /// Returns the remaining cooldown packed into a DateTime whose Ticks equal the time left, so 90
    /// minutes left gives a DateTime with the ticks of 90 minutes. Once the end has passed, it
    /// resets the watched count and returns tick zero, so this call is also what reopens billboard
    /// ads.
    /// </summary>
    public DateTime GetBillboardVideoAdsCooldown()
    {
        if (Singleton<TimeManager>.Instance.CurrentTime >= _billboardVideoAdsCooldownEnding) 
        {
            _billboardVideoAdsCurrentWatchedAmount = 0;
            return new DateTime(0);
        }
    	else
    	{
    		return new DateTime((_billboardVideoAdsCooldownEnding - Singleton<TimeManager>.Instance.CurrentTime).Ticks);
    	}
    }

    /// <summary>
    /// Call this method to update the Video Ad Progress.
    /// </summary>
    public void SaveVideoAdsInstance()
    {
    	// The cycle starts with the first ad watched, and its end is fixed then at now plus the
    	// configured hour lapse; later ads only raise the count.
    	if(_videoAdsCurrentWatchedAmount == 0)
    	{
        	_videoAdsWatchedStartLapseTicks = Singleton<TimeManager>.Instance.CurrentTime.Ticks;
        	_videoAdsCooldownEnding = Singleton<TimeManager>.Instance.CurrentTime.AddHours(Singleton<InitializationManager>.Instance.SpilConfig.hourLapse);
    	}

        _videoAdsCurrentWatchedAmount++;
    }

    /// <summary>
    /// Returns if video ad is available for the Player to see.
    /// </summary>
    public bool IsVideoAdAvailable()
    {
        // In memory, the count returns to 0 only through GetVideoAdsCooldown, after the cycle end
        // has passed.
        return _videoAdsCurrentWatchedAmount < Singleton<InitializationManager>.Instance.SpilConfig.maxAds;
    }

    /// <summary>
    /// Uses the same packing as GetBillboardVideoAdsCooldown: the remaining time as DateTime ticks,
    /// or tick zero with the count reset once the cycle has ended.
    /// </summary>
    public DateTime GetVideoAdsCooldown()
    {
        if (Singleton<TimeManager>.Instance.CurrentTime >= _videoAdsCooldownEnding) 
        {
            _videoAdsCurrentWatchedAmount = 0;
            return new DateTime(0);
        }
        else
        {
            return new DateTime((_videoAdsCooldownEnding - Singleton<TimeManager>.Instance.CurrentTime).Ticks);
        }
    }

    /// <summary>
    /// Writes the current video ad count and the configured maximum to the game log.
    /// </summary>
    public void CurrentVideoCountLog()
	{
		string someDebugString = "_videoAdsCurrentWatchedAmount: " + _videoAdsCurrentWatchedAmount.ToString() + ", configMaxAds: " + Singleton<InitializationManager>.Instance.SpilConfig.maxAds.ToString();
		GameLog.Log(someDebugString);
	}

    /// <summary>
    /// Unlike most setters here, this one saves the whole profile immediately through
    /// ProfileManager.
    /// </summary>
    public void SaveSocialSignInShown(bool value)
    {
        _socialSignInShown = value;
        GameLog.Log("Saving Social Sign In Shown: " + _socialSignInShown);
        Singleton<ProfileManager>.Instance.SaveProfile(true);
    }

    /// <summary>
    /// These store DateTimes as ticks. The getters below rebuild them with new DateTime(ticks), so
    /// the DateTimeKind is not kept and zero ticks come back as DateTime.MinValue.
    /// </summary>
    public void SaveHospitalSimulationTime(DateTime value)
    {
        _hospitalSimulationTimeTicks = value.Ticks;
    }

    public void SaveLocalizationUpdateTime(DateTime value)
    {
        _localizationUpdateTimeTicks = value.Ticks;
    }

    public void SaveLastOperationSecondaryMissionValues(DateTime value, string operation)
    {
        _lastOperationSecondaryMissionTimeTicks = value.Ticks;
        _lastOperationTypeSecondaryMission = operation;
    }

    /// <summary>
    /// Clears the initial slot transfer flag; Load defaults it to true when no value is stored.
    /// </summary>
    public void initialMigrationFinished()
    {
        _initialSlotTransfer = false;
    }

    public void addCashFromDepartments(int value)
    {
        _cashFromDepartments += value;
    }

    public DateTime getHospitalSimulationTime()
    {
        return new DateTime(_hospitalSimulationTimeTicks);
    }

    public DateTime getWhatsComingUpPopupStartLapse()
    {
        return new DateTime(_whatsComingUpPopupStartLapseTicks);
    }

    public DateTime getFacebookLikePopupStartLapse()
    {
        return new DateTime(_facebookLikePopupStartLapseTicks);
    }

    public DateTime getLastOperationSecondaryMissionTime()
    {
        return new DateTime(_lastOperationSecondaryMissionTimeTicks);
    }

    public DateTime getLocalizationUpdateTime()
    {
        return new DateTime(_localizationUpdateTimeTicks);
    }

    /// <summary>
    /// Stamps the current TimeManager time, read back through SaveTimeStampTicks.
    /// </summary>
    public void saveTimeStamp()
    {
        _saveTimeStampTicks = Singleton<TimeManager>.Instance.CurrentTime.Ticks;
    }

    public bool hasFirstLoad()
    {
        return _hasFirstLoad;
    }

    /// <summary>
    /// Works out which popup offer is live now from a fixed schedule. Offers rotate through
    /// PopupOfferEntriesDataList, each running PopupOfferLengthInDays from a configured start date
    /// and time of day. A missing config row or an empty offer list logs an error and returns
    /// before anything is computed, leaving the previous offer data in place.
    /// </summary>
    public void updatePopupOffer()
    {
        GeneralDataData data;
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.ChangeDayTime, out data))
        {
            _changeDayTime = data.Stringvalue;
        }
        else
        {
            GameLog.LogError("ChangeDayTime entry doesn's exist in GeneralDataMap!");
            return;
        }

        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PopupOfferStartDate, out data))
        {
            _popupOfferStartDate = data.Stringvalue;
        }
        else
        {
            GameLog.LogError("PopupOfferStartDate entry doesn's exist in GeneralDataMap!");
            return;
        }

        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.PopupOfferLengthInDays, out data))
        {
            _popupOfferLengthInDays = data.Floatvalue;
        }
        else
        {
            GameLog.LogError("PopupOfferLengthInDays entry doesn's exist in GeneralDataMap!");
            return;
        }

        if (Singleton<DataManager>.Instance.PopupOfferEntriesDataList.Count == 0)
        {
            GameLog.LogError("Not offers in the list to show");
            return;
        }

        DateTime now = Singleton<TimeManager>.Instance.CurrentTime;
        // DateTime.Parse uses the current culture, so the joined date text and time-of-day text
        // must parse together in that culture.
        _popupOfferStartDateTime = DateTime.Parse(_popupOfferStartDate + " " + _changeDayTime);

        TimeSpan difference = now - _popupOfferStartDateTime;
        float totalDaysPassed = (float)difference.TotalDays;

        // The int cast truncates toward zero. Example: with 3-day offers, 4 offers and 10 days
        // elapsed, the cycle is 3 and the offer index is 3; at 14 days the cycle is 4 and the
        // index wraps to 0.
        int currentCycle = (int)(totalDaysPassed / _popupOfferLengthInDays);

        int offerId = currentCycle % Singleton<DataManager>.Instance.PopupOfferEntriesDataList.Count;
        // Before the start date, the cast and the remainder both round toward zero, so both values
        // are shifted. Example with 4 offers and 1-day cycles: at -0.5 days, cycle 0 becomes -1
        // and index 0 becomes 3; at -1.5 days, cycle -1 becomes -2 and remainder -1 becomes index
        // 2.
        if (totalDaysPassed < 0)
        {
            currentCycle--;
            offerId = (Singleton<DataManager>.Instance.PopupOfferEntriesDataList.Count - 1) + offerId;
        }

        string popupOfferId = Singleton<DataManager>.Instance.PopupOfferEntriesDataList[offerId].Offerid;
        // The stored offer is rebuilt only when the offer index, its id or the cycle changes, so
        // repeated calls within one cycle keep the same ProfilePopupOfferData object.
        if (_popupOfferData == null || 
            _popupOfferData.offerNumber != offerId || _popupOfferData.offerId != popupOfferId || _popupOfferData.currentCycle != currentCycle)
        {
            // The window comes from the schedule, not from now: cycle 3 with 3-day offers starts 9
            // days after the schedule start and ends 3 days later.
            DateTime startDateTime = _popupOfferStartDateTime + TimeSpan.FromDays(currentCycle * _popupOfferLengthInDays);
            DateTime endDateTime = startDateTime + TimeSpan.FromDays(_popupOfferLengthInDays);
            _popupOfferData = new ProfilePopupOfferData(offerId, popupOfferId, startDateTime.Ticks, endDateTime.Ticks, currentCycle);
        }
    }

    /// <summary>
    /// Without offer data this returns zero and does not compute any, so updatePopupOffer must have
    /// run first.
    /// </summary>
    public TimeSpan getRemainingOfferTime()
    {
        if (_popupOfferData == null)
        {
            return TimeSpan.FromTicks(0);
        }
        long ticksLeft = _popupOfferData.endTimeTicks - Singleton<TimeManager>.Instance.CurrentTime.Ticks;
        // An expired offer triggers a recompute, so the time left is measured against the end of
        // the newly selected cycle.
        if (ticksLeft < 0)
        {
            // Offer out of date
            updatePopupOffer();
            ticksLeft = _popupOfferData.endTimeTicks - Singleton<TimeManager>.Instance.CurrentTime.Ticks;
        }

        return TimeSpan.FromTicks(ticksLeft);
    }
}
