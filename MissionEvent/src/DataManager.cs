/*
 * Loads every configuration table from the basicconfiguration asset bundle, indexes its rows into
 * dictionaries and lists exposed as read-only properties, then downloads the follow-up assets
 * those tables name. Init starts one coroutine. It queues a loader component per table, moves the
 * AssetBundleManager through its download states and waits for that first wave. It then parses
 * each loader's object, finding it by LoadedObjectName. Parsing also queues a second wave of
 * construction, department, op block, audio, staff icon and offer image assets, which is awaited
 * before the loader components are destroyed and IsDataReady turns true. The training, rank and
 * video helpers read the finished maps afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using AssetBundles;
using Debug = UnityEngine.Debug;

/// <summary>
/// A singleton component that runs the load through Unity coroutines. Every collection below is
/// created empty by its field initializer and is filled only by the routine Init starts, so code
/// that reads a map too early sees an empty collection rather than null.
/// </summary>
public class DataManager : Singleton<DataManager> {

	#region Public properties

	/// <summary>
	/// Becomes true only as the very last step, after both download waves and the loader cleanup.
	/// The maps fill up gradually before that, so readers should wait for this flag rather than
	/// test for non-empty maps.
	/// </summary>
	public	bool									IsDataReady{ get{ return _isDataReady; } }
	/// <summary>
	/// Keyed by DEPARTMENTTYPE from the department table. The same table's rows decide which
	/// department and construction assets join the second download wave.
	/// </summary>
	public	Dictionary<DepartmentType, DepartmentDataEntriesData>	RoomsTypeDataMap			{ get{ return _roomsTypeDataMap; } }
	public	Dictionary<string,DepartmentAssetVariationsData>	DepartmentAssetVariationsMap{ get{ return _departmentAssetVariationsMap; } }
	public	Dictionary<string,PatientGeneratorEntriesData>		PatientGeneratorDataMap		{ get{ return _patientGeneratorDataMap; } }
	public	Dictionary<string,StaffDataEntriesData>				StaffConfigurationDataMap	{ get{ return _staffConfigurationDataMap; } }
	public	Dictionary<string,StaffEnergyEntriesData>			StaffEnergyManagerConfigDataMap	{ get{ return _staffEnergyManagerConfigDataMap; } }
	/// <summary>
	/// Filled by cacheTrainingData with a key for every training type except Max, and possibly an
	/// empty list. The list index is the level minus one.
	/// </summary>
	public	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>	StaffTrainingConfigNone	{ get{ return _staffTrainingConfigNone; } }
	/// <summary>
	/// Same shape as the NONE table but holding the SILVER rows. getTrainingDataForStaffRank picks
	/// one of the three tables by rank, and the training helpers read them only through that
	/// method.
	/// </summary>
	public	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>	StaffTrainingConfigSilver	{ get{ return _staffTrainingConfigSilver; } }
	public	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>	StaffTrainingConfigGold	{ get{ return _staffTrainingConfigGold; } }
	public	Dictionary<string,CashGeneratorEntriesData>			CashGeneratorDataMap		{ get{ return _cashGeneratorDataMap; } }
	public	Dictionary<string,CashLimiterEntriesData>			CashLimiterDataMap			{ get{ return _cashLimiterDataMap; } }
	public	Dictionary<string,EnergyRegeneratorEntriesData>		EnergyRegeneratorDataMap	{ get{ return _energyRegeneratorDataMap; } }
	public	Dictionary<string,ContentUnlockerEntriesData>		ContentUnlockerDataMap		{ get{ return _contentUnlockerDataMap; } }
	public	Dictionary<string,ResearchDepartmentEntriesData>	ResearchDepartmentDataMap	{ get{ return _researchDepartmentDataMap; } }
	public	Dictionary<string,DepartmentPrerequisitesEntriesData>DepartmentPrerequisitesDataMap{ get{ return _departmentPrerequisitesDataMap; } }
	public	Dictionary<string,SeasonalDecorationsEntriesData>	SeasonalDecorationsDataMap	{ get{ return _seasonalDecorationsDataMap; } }

	/// <summary>
	/// Unlike most maps here, rows with an empty or repeated id are logged and skipped instead of
	/// throwing, so this map can hold fewer missions than the table has rows.
	/// </summary>
	public	Dictionary<string,MissionDataEntriesData>			MissionDataMap				{ get{ return _missionDataMap; } }
	public	Dictionary<string,SecondaryMissionDataEntriesData>	SecondaryMissionDataMap		{ get{ return _secondaryMissionDataMap; } }
	/// <summary>
	/// A plain list in table order with no key, so repeated rows are all kept and callers must
	/// search it themselves.
	/// </summary>
	public	List<SecondaryMissionConfigEntriesData>				SecondaryMissionConfig		{ get{ return _secondaryMissionConfig; } }
	public	Dictionary<string,GrindMissionsDataEntriesData>		GrindMissionDataMap			{ get{ return _grindMissionDataMap; } }
	/// <summary>
	/// Holds every grind mission row in table order, while GrindMissionDataMap holds only the first
	/// row for each non-empty id; the two can differ in length.
	/// </summary>
	public	List<GrindMissionsDataEntriesData>					GrindMissionData			{ get{ return _grindMissionData; } }
	/// <summary>
	/// Holds the base narrative rows first; event narrative rows are then written over them by
	/// Entryid, so a lookup returns the event version whenever both tables share an id.
	/// </summary>
	public	Dictionary<string,NarrativeDataEntriesData>			NarrativeDataMap			{ get{ return _narrativeDataMap; } }
	public	Dictionary<string,ConditionDataEntriesData>			ConditionsDataMap			{ get{ return _conditionsDataMap; } }
	/// <summary>
	/// Keyed by the NARRATIVECHARACTERS enum value, so each character may have only one asset row;
	/// a repeat throws during loading.
	/// </summary>
	public	Dictionary<NarrativeCharacters,NarrativeCharactersAssetsData> 
																NarrativeCharacterAssetMap	{ get{ return _narrativeCharacterAssetMap; } }
	public	Dictionary<string,GodVoiceDataEntriesData>			GodVoiceDataMap				{ get{ return _godVoiceDataMap; } }
	public	Dictionary<string,PassiveMissionEntriesData>			PassiveMissionDataMap		{ get{ return _passiveMissionDataMap; } }
	public	Dictionary<string,MissionSeasonsEntriesData>			MissionSeasonsDataMap		{ get{ return _missionSeasonsDataMap; } }

	public	Dictionary<string,MissionsHighlightDataData>		HighlightDataMap			{ get{ return _highlightDataMap; } }
	public	Dictionary<string,SurgeryMessageCommonData>			SurgeryMessageCommonDataMap	{ get{ return _surgeryMessageCommonDataMap; } }

	public	Dictionary<string,StoreOfferDepartmentsEntriesData>	StoreOfferDepartmentsEntriesDataMap{ get{ return _storeOfferDepartmentsEntriesDataMap; } }
	public	Dictionary<string,StoreOfferConsumableEntriesData>	StoreOfferConsumableEntriesDataMap{ get{ return _storeOfferConsumableEntriesDataMap; } }
	public	Dictionary<string,StoreOfferCurrencyEntriesData>	StoreOfferCurrencyEntriesDataMap{ get{ return _storeOfferCurrencyEntriesDataMap; } }
	public	Dictionary<string,StoreOfferCurrencyIAPEntriesData>	StoreOfferCurrencyIAPEntriesDataMap{ get{ return _storeOfferCurrencyIAPEntriesDataMap; } }
	/// <summary>
	/// The reverse of the IAP offer map, from IAP id to offer id, filled in the same loop.
	/// </summary>
	public	Dictionary<string,string>							StoreOfferCurrencyByIapIdDataMap	{ get{ return _storeOfferCurrencyByIapIdDataMap; } }

	/// <summary>
	/// A list in table order rather than a map, since the popup offer rows are not indexed by any
	/// id here.
	/// </summary>
	public	List<PopupOfferEntriesData>							PopupOfferEntriesDataList	{ get{ return _popupOfferEntriesDataList; } }
	public	Dictionary<string,PopupOfferConsumableEntriesData>	PopupOfferConsumableEntriesDataMap{ get{ return _popupOfferConsumableEntriesDataMap; } }
	public	Dictionary<string,PopupOfferStaffEntriesData>		PopupOfferStaffEntriesDataMap{ get{ return _popupOfferStaffEntriesDataMap; } }

	public	Dictionary<string, OperationsMainDataEntriesData>		OperationsMainDataMap		{ get{ return _operationsMainDataMap; } }
	public	Dictionary<string, OperationsOpblocksDataEntriesData>	OperationsOpblocksDataMap	{ get{ return _operationsOpblocksDataMap; } }
	public	Dictionary<string, OperationsForMissionDataEntriesData>	OperationsForMissionsDataMap{ get{ return _operationsForMissionsDataMap; } }
	public	Dictionary<string, OperationsGrindingDataEntriesData>	OperationsGrindingDataMap	{ get{ return _operationsGrindingDataMap; } }

	public	Dictionary<string, QteDataEntriesData>					QteDataMap					{ get{ return _qteDataMap; } }
	public	Dictionary<string, QteElementsDataEntriesData>			QteElementsDataMap			{ get{ return _qteElementsDataMap; } }
	/// <summary>
	/// Only each row's Configvalue is stored, so callers get a float straight from an entry id and
	/// cannot reach any other column of the QTE config rows.
	/// </summary>
	public	Dictionary<string, float>								QteConfigMap				{ get{ return _qteConfigMap; } }

	public	Dictionary<AudioEventsType, AudioConfigurationEntriesData>	SfxForSurgery	{ get{ return _sfxForSurgery; } }
	public	Dictionary<AudioEventsType, AudioConfigurationEntriesData>	SfxForHospital	{ get{ return _sfxForHospital; } }
	public	Dictionary<AudioEventsType, AudioConfigurationEntriesData>	SfxForNarrative	{ get{ return _sfxForNarrative; } }
	public	Dictionary<AudioEventsType, AudioConfigurationEntriesData>	SfxForAllScenes	{ get{ return _sfxForAllScenes; } }

	public	List<FTUEDataEntriesData>								FTUEConfigurationData	{ get{ return _FTUEConfigurationData; } }
	/// <summary>
	/// Maps each efficiency enum value straight to its float value; the row objects themselves are
	/// not kept.
	/// </summary>
	public	Dictionary<EfficiencyTypes, float>						EfficiencyConfigurationData{ get{ return _efficiencyConfigurationData; } }

	public	Dictionary<GeneralDataEntriesId, GeneralDataData>		GeneralDataMap		{ get { return _generalDataMap; } }
	public	Dictionary<string, HospitalLogoDataData>				HospitalLogoDataMap	{ get { return _hospitalLogoDataMap; } }
	public	Dictionary<TutorialId, TutorialDataData>				TutorialDataMap		{ get { return _tutorialDataMap; } }
	public	Dictionary<GodBoxID, GodBoxDataData>					GodboxDataMap		{ get { return _godboxDataMap; } }
	/// <summary>
	/// Keyed by the integer Difficultylevel of each row, so a difficulty is looked up by number
	/// rather than by a string id.
	/// </summary>
	public	Dictionary<int,DifficultyDataData>						DifficultyDataMap	{ get { return _difficultyDataMap; } }
	/// <summary>
	/// The key is each row's Level cast to int. GetMaxPlayerRankAndLevel reports the largest key,
	/// so the highest level listed in the table, not the row count, is treated as the maximum.
	/// </summary>
	public	Dictionary<int, PlayerLevelEntriesData>					PlayerLevelDataMap	{ get { return _playerLevelDataMap; } }
	public	Dictionary<int, PlayerRankEntriesData>					PlayerRankDataMap	{ get { return _playerRankDataMap; } }
	public	Dictionary<string, AchievementEntriesData>				AchievementDataMap	{ get { return _achievementDataMap; } }
	public	Dictionary<RateUsConfigurationId, RateUsEntriesData>	RateUsConfigDataMap	{ get { return _rateUsConfigDataMap; } }

	public	Dictionary<string,MovieEpisodesDataEntriesData>			MovieEpisodesDataMap		{ get{ return _movieEpisodesDataMap; } }
	public	Dictionary<string,MovieEpisodeSnippetsDataEntriesData>	MovieEpisodesSnippetsDataMap{ get{ return _movieEpisodesSnippetsDataMap; } }
	public	Dictionary<string,MovieEpisodesConfigEntriesData>		MovieEpisodesConfigurationData{ get{ return _movieEpisodesConfigurationData; } }
	public	Dictionary<string,MovieEpisodesRewardsEntriesData>		MovieEpisodesRewardsDataMap	{ get{ return _movieEpisodesRewardsDataMap; } }

	public	Dictionary<string,ResearchTopicDataEntriesData>			ResearchTopicDataMap		{ get{ return _researchTopicDataMap; } }
	public	Dictionary<string,ResearchNodesDataEntriesData>			ResearchNodesDataMap		{ get{ return _researchNodesDataMap; } }
	public	Dictionary<string,ResourcesOffersDataEntriesData>		ResourceOffersDataMap		{ get{ return _resourceOffersDataMap; } }
	/// <summary>
	/// Keyed by each row's Treelevel value from the tree level scale table.
	/// </summary>
	public	Dictionary<int, TreeLevelScaleDataEntriesData>			TreeLevelScaleDataMap		{ get{ return _treeLevelDataMap; } }

	public	Dictionary<string, GameBoostsDataEntriesData>			BoostsDataMap				{ get{ return _boostsDataMap; } }

	public	Dictionary<string, EventScheduleDataEntriesData>									EventScheduleDataMap			{ get{ return _eventScheduleDataMap; } }
	/// <summary>
	/// Two levels: the outer key is the event id and the inner key is the tier row Id. An event
	/// with no reward rows has no outer key at all, so callers should use TryGetValue rather than
	/// the indexer.
	/// </summary>
	public	Dictionary<string, Dictionary<string, EventRewardsByTierDataEntriesData>>			EventRewardsByTierDataMap		{ get{ return _eventRewardsByTierDataMap; } }
	/// <summary>
	/// Outer key event id, middle key row Id, then every row sharing both ids in table order. As
	/// with the rewards map, events without rows are absent.
	/// </summary>
	public	Dictionary<string, Dictionary<string, List<EventDepartmentDataEntriesData>>>		EventDepartmentsDataMap			{ get{ return _eventDepartmentsDataMap; } }
	/// <summary>
	/// Event missions grouped by event id and then keyed by Entryid, so the same Entryid may be
	/// reused by different events.
	/// </summary>
	public	Dictionary<string, Dictionary<string, EventMissionDataEntriesData>>					EventMissionDataMap				{ get{ return _eventMissionDataMap; } }
	/// <summary>
	/// Unlike the other event maps this one is flat: conditions are keyed by Entryid alone, so an
	/// id must be unique across all events.
	/// </summary>
	public	Dictionary<string, EventConditionDataEntriesData>				EventMissionConditionDataMap	{ get{ return _eventConditionDataMap; } }

	/// <summary>
	/// Keyed by Gachaboxid. The gacha instance, reward instance and training card maps below each
	/// use their own id column as the key.
	/// </summary>
	public	Dictionary<string, GachaBoxesData>						GachaBoxesData				{ get{ return _gachaBoxesData; } }
	public	Dictionary<string, GachaInstancesData>					GachaInstancesData			{ get{ return _gachaInstancesData; } }
	public	Dictionary<string, RewardInstancesData>					RewardInstancesData			{ get{ return _rewardInstancesData; } }
	public	Dictionary<string, TrainingCardEntriesData>				TrainingConfigData			{ get{ return _trainingConfigData; } }

	#endregion // Public properties

	#region Serialize fields

	/// <summary>
	/// Each requested asset adds one AssetLoaderAsyncOperation component to this object, so it must
	/// be assigned before Init runs.
	/// </summary>
	[SerializeField]	private GameObject	_asyncLoaderContainer;
	
	#endregion // Serialize fields
	
	#region Private and secret variables

	/// <summary>
	/// Starts false and is set only on the last line of the loading routine; nothing here sets it
	/// back.
	/// </summary>
	private	bool													_isDataReady;

	private	Dictionary<DepartmentType, DepartmentDataEntriesData>	_roomsTypeDataMap							= new Dictionary<DepartmentType, DepartmentDataEntriesData>();
	private	Dictionary<string,DepartmentAssetVariationsData>		_departmentAssetVariationsMap				= new Dictionary<string, DepartmentAssetVariationsData>();
	private	Dictionary<string,PatientGeneratorEntriesData>			_patientGeneratorDataMap					= new Dictionary<string,PatientGeneratorEntriesData>();
	private	Dictionary<string,StaffDataEntriesData>					_staffConfigurationDataMap					= new Dictionary<string,StaffDataEntriesData>();
	private	Dictionary<string,StaffEnergyEntriesData>				_staffEnergyManagerConfigDataMap			= new Dictionary<string,StaffEnergyEntriesData>();
	/// <summary>
	/// Raw training rows keyed by config id. They are only used to build the three per-rank tables
	/// and are not exposed.
	/// </summary>
	private	Dictionary<string,StaffTrainingConfigEntriesData>		_staffTrainingConfigDataMap					= new Dictionary<string,StaffTrainingConfigEntriesData>();

	private	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>		_staffTrainingConfigNone		= new Dictionary<TrainingItemTypes, List<StaffTrainingConfigEntriesData>>();
	private	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>		_staffTrainingConfigSilver		= new Dictionary<TrainingItemTypes, List<StaffTrainingConfigEntriesData>>();
	private	Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>>		_staffTrainingConfigGold		= new Dictionary<TrainingItemTypes, List<StaffTrainingConfigEntriesData>>();

	private	Dictionary<string,CashGeneratorEntriesData>				_cashGeneratorDataMap						= new Dictionary<string,CashGeneratorEntriesData>();
	private	Dictionary<string,CashLimiterEntriesData>				_cashLimiterDataMap							= new Dictionary<string,CashLimiterEntriesData>();
	private	Dictionary<string,EnergyRegeneratorEntriesData>			_energyRegeneratorDataMap					= new Dictionary<string,EnergyRegeneratorEntriesData>();
	private	Dictionary<string,ContentUnlockerEntriesData>			_contentUnlockerDataMap						= new Dictionary<string, ContentUnlockerEntriesData>();
	private	Dictionary<string,ResearchDepartmentEntriesData>		_researchDepartmentDataMap					= new Dictionary<string, ResearchDepartmentEntriesData>();
	private	Dictionary<string,DepartmentPrerequisitesEntriesData>	_departmentPrerequisitesDataMap				= new Dictionary<string,DepartmentPrerequisitesEntriesData>();
	private	Dictionary<string,SeasonalDecorationsEntriesData>		_seasonalDecorationsDataMap					= new Dictionary<string,SeasonalDecorationsEntriesData>();

	private	Dictionary<string,MissionDataEntriesData>				_missionDataMap								= new Dictionary<string, MissionDataEntriesData>();
	private	Dictionary<string,SecondaryMissionDataEntriesData>		_secondaryMissionDataMap					= new Dictionary<string, SecondaryMissionDataEntriesData>();
	private	List<SecondaryMissionConfigEntriesData>					_secondaryMissionConfig						= new List<SecondaryMissionConfigEntriesData>();
	private	Dictionary<string,GrindMissionsDataEntriesData>			_grindMissionDataMap						= new Dictionary<string, GrindMissionsDataEntriesData>();
	private	List<GrindMissionsDataEntriesData>						_grindMissionData							= new List<GrindMissionsDataEntriesData>();
	private	Dictionary<string,NarrativeDataEntriesData>				_narrativeDataMap							= new Dictionary<string,NarrativeDataEntriesData>();
	private	Dictionary<string,ConditionDataEntriesData>				_conditionsDataMap							= new Dictionary<string,ConditionDataEntriesData>();
	private	Dictionary<NarrativeCharacters,NarrativeCharactersAssetsData>
																	_narrativeCharacterAssetMap					= new Dictionary<NarrativeCharacters, NarrativeCharactersAssetsData>();
	private	Dictionary<string,GodVoiceDataEntriesData>				_godVoiceDataMap							= new Dictionary<string, GodVoiceDataEntriesData> ();
	private	Dictionary<string,PassiveMissionEntriesData>				_passiveMissionDataMap						= new Dictionary<string, PassiveMissionEntriesData>();
	private	Dictionary<string,MissionSeasonsEntriesData>				_missionSeasonsDataMap						= new Dictionary<string, MissionSeasonsEntriesData>();

	private	Dictionary<string,MissionsHighlightDataData>			_highlightDataMap							= new Dictionary<string,MissionsHighlightDataData>();
	private	Dictionary<string,SurgeryMessageCommonData>				_surgeryMessageCommonDataMap				= new Dictionary<string,SurgeryMessageCommonData>();

	private	Dictionary<string,StoreOfferDepartmentsEntriesData>		_storeOfferDepartmentsEntriesDataMap		= new Dictionary<string,StoreOfferDepartmentsEntriesData>();
	private	Dictionary<string,StoreOfferConsumableEntriesData>		_storeOfferConsumableEntriesDataMap			= new Dictionary<string,StoreOfferConsumableEntriesData>();
	private	Dictionary<string,StoreOfferCurrencyEntriesData>		_storeOfferCurrencyEntriesDataMap			= new Dictionary<string,StoreOfferCurrencyEntriesData>();
	private	Dictionary<string,StoreOfferCurrencyIAPEntriesData>		_storeOfferCurrencyIAPEntriesDataMap		= new Dictionary<string,StoreOfferCurrencyIAPEntriesData>();
	/// <summary>
	/// Filled in the same loop as the IAP offer map, so it is only as complete as that table; an
	/// IAP id missing from it has no offer row.
	/// </summary>
	private	Dictionary<string,string>								_storeOfferCurrencyByIapIdDataMap			= new Dictionary<string,string>();

	private	List<PopupOfferEntriesData>								_popupOfferEntriesDataList					= new List<PopupOfferEntriesData>();
	private	Dictionary<string,PopupOfferConsumableEntriesData>		_popupOfferConsumableEntriesDataMap			= new Dictionary<string,PopupOfferConsumableEntriesData>();
	private	Dictionary<string,PopupOfferStaffEntriesData>			_popupOfferStaffEntriesDataMap				= new Dictionary<string,PopupOfferStaffEntriesData>();

	private	Dictionary<string, OperationsMainDataEntriesData>		_operationsMainDataMap						= new Dictionary<string, OperationsMainDataEntriesData>();
	private	Dictionary<string, OperationsOpblocksDataEntriesData>	_operationsOpblocksDataMap					= new Dictionary<string, OperationsOpblocksDataEntriesData>();
	private	Dictionary<string, OperationsForMissionDataEntriesData>	_operationsForMissionsDataMap				= new Dictionary<string, OperationsForMissionDataEntriesData>();
	private	Dictionary<string, OperationsGrindingDataEntriesData>	_operationsGrindingDataMap					= new Dictionary<string, OperationsGrindingDataEntriesData>();

	private	Dictionary<string, QteDataEntriesData>					_qteDataMap									= new Dictionary<string, QteDataEntriesData>();
	private	Dictionary<string, QteElementsDataEntriesData>			_qteElementsDataMap							= new Dictionary<string, QteElementsDataEntriesData>();
	/// <summary>
	/// Shares the entry ids of the QTE config table but stores only the value column.
	/// </summary>
	private	Dictionary<string, float>								_qteConfigMap								= new Dictionary<string, float>();

	/// <summary>
	/// Source for the four SfxFor* maps; it is not exposed directly.
	/// </summary>
	private	Dictionary<AudioEventsType, AudioConfigurationEntriesData>			_audioConfigDataMap		= new Dictionary<AudioEventsType, AudioConfigurationEntriesData> ();
	/// <summary>
	/// Replaced, not filled in place, by CacheAudioData. The same is true of the three maps that
	/// follow, so the instances created here are discarded once loading reaches that step.
	/// </summary>
	private	Dictionary<AudioEventsType, AudioConfigurationEntriesData>			_sfxForSurgery	= new Dictionary<AudioEventsType, AudioConfigurationEntriesData> ();
	private	Dictionary<AudioEventsType, AudioConfigurationEntriesData>			_sfxForHospital	= new Dictionary<AudioEventsType, AudioConfigurationEntriesData> ();
	private	Dictionary<AudioEventsType, AudioConfigurationEntriesData>			_sfxForNarrative= new Dictionary<AudioEventsType, AudioConfigurationEntriesData> ();
	private	Dictionary<AudioEventsType, AudioConfigurationEntriesData>			_sfxForAllScenes= new Dictionary<AudioEventsType, AudioConfigurationEntriesData> ();

	private	List<FTUEDataEntriesData>								_FTUEConfigurationData						= new List<FTUEDataEntriesData>();
	private	Dictionary<EfficiencyTypes, float>						_efficiencyConfigurationData				= new Dictionary<EfficiencyTypes, float>();

	private	Dictionary<GeneralDataEntriesId, GeneralDataData>		_generalDataMap								= new Dictionary<GeneralDataEntriesId, GeneralDataData>();
	private	Dictionary<string, HospitalLogoDataData>				_hospitalLogoDataMap						= new Dictionary<string, HospitalLogoDataData>();
	private	Dictionary<TutorialId, TutorialDataData>				_tutorialDataMap							= new Dictionary<TutorialId, TutorialDataData>();
	private	Dictionary<GodBoxID, GodBoxDataData>					_godboxDataMap								= new Dictionary<GodBoxID, GodBoxDataData>();
	private	Dictionary<int,DifficultyDataData>						_difficultyDataMap							= new Dictionary<int,DifficultyDataData>();
	private	Dictionary<int, PlayerLevelEntriesData>					_playerLevelDataMap							= new Dictionary<int, PlayerLevelEntriesData>();
	private	Dictionary<int, PlayerRankEntriesData>					_playerRankDataMap							= new Dictionary<int, PlayerRankEntriesData>();
	private	Dictionary<string, AchievementEntriesData>				_achievementDataMap							= new Dictionary<string, AchievementEntriesData>();
	private	Dictionary<RateUsConfigurationId, RateUsEntriesData>	_rateUsConfigDataMap						= new Dictionary<RateUsConfigurationId, RateUsEntriesData>();

	private	Dictionary<string,MovieEpisodesDataEntriesData>			_movieEpisodesDataMap						= new Dictionary<string, MovieEpisodesDataEntriesData>();
	private	Dictionary<string,MovieEpisodeSnippetsDataEntriesData>	_movieEpisodesSnippetsDataMap				= new Dictionary<string, MovieEpisodeSnippetsDataEntriesData>();
	private	Dictionary<string,MovieEpisodesConfigEntriesData>		_movieEpisodesConfigurationData				= new Dictionary<string, MovieEpisodesConfigEntriesData>();
	private	Dictionary<string,MovieEpisodesRewardsEntriesData>		_movieEpisodesRewardsDataMap				= new Dictionary<string, MovieEpisodesRewardsEntriesData>();

	private	Dictionary<string,ResearchTopicDataEntriesData>			_researchTopicDataMap						= new Dictionary<string, ResearchTopicDataEntriesData>();
	private	Dictionary<string,ResearchNodesDataEntriesData>			_researchNodesDataMap						= new Dictionary<string, ResearchNodesDataEntriesData>();
	private	Dictionary<string,ResourcesOffersDataEntriesData>		_resourceOffersDataMap						= new Dictionary<string, ResourcesOffersDataEntriesData>();
	private	Dictionary<int, TreeLevelScaleDataEntriesData>			_treeLevelDataMap							= new Dictionary<int, TreeLevelScaleDataEntriesData>();

	private	Dictionary<string, GameBoostsDataEntriesData>			_boostsDataMap								= new Dictionary<string, GameBoostsDataEntriesData>();

	private	Dictionary<string, EventScheduleDataEntriesData>									_eventScheduleDataMap				= new Dictionary<string, EventScheduleDataEntriesData>();
	private	Dictionary<string, Dictionary<string, EventRewardsByTierDataEntriesData>>			_eventRewardsByTierDataMap			= new Dictionary<string, Dictionary<string, EventRewardsByTierDataEntriesData>>();
	private	Dictionary<string, Dictionary<string, List<EventDepartmentDataEntriesData>>>		_eventDepartmentsDataMap			= new Dictionary<string, Dictionary<string, List<EventDepartmentDataEntriesData>>>();
	private	Dictionary<string, Dictionary<string, EventMissionDataEntriesData>>					_eventMissionDataMap				= new Dictionary<string, Dictionary<string, EventMissionDataEntriesData>>();
	private	Dictionary<string, EventConditionDataEntriesData>									_eventConditionDataMap				= new Dictionary<string, EventConditionDataEntriesData>();

	private	Dictionary<string,GachaBoxesData>						_gachaBoxesData				= new Dictionary<string,GachaBoxesData>();
	private	Dictionary<string,GachaInstancesData>					_gachaInstancesData			= new Dictionary<string,GachaInstancesData>();
	private	Dictionary<string,RewardInstancesData>					_rewardInstancesData		= new Dictionary<string,RewardInstancesData>();
	private	Dictionary<string,TrainingCardEntriesData>				_trainingConfigData			= new Dictionary<string, TrainingCardEntriesData>();

	#endregion // Private and secret variables

	#region Consts

	/// <summary>
	/// Every first-wave table is requested from this single bundle, while second-wave assets take
	/// their bundle names from columns of the parsed rows.
	/// </summary>
	private const string BASIC_CONFIG_BUNDLE							= "basicconfiguration";
	/// <summary>
	/// Each constant is used twice: as the asset name passed when queueing the load, and as the
	/// value a parsing step compares with LoadedObjectName to find that load again.
	/// </summary>
	private const string DEPARTMENT_DATA_CONFIG							= "DepartmentDataEntries";
	private const string DEPARTMENT_ASSET_VARIATIONS					= "DepartmentAssetVariations";
	private const string PATIENT_GENERATOR_CONFIG						= "PatientGeneratorEntries";
	private const string STAFF_DATA_CONFIG								= "StaffDataEntries";
	private const string STAFF_ENERGY_CONFIG							= "StaffEnergyEntries";
	private const string STAFF_TRAINING_CONFIG							= "StaffTrainingConfigEntries";
	private const string CASH_GENERATOR_CONFIG							= "CashGeneratorEntries";
	private const string CASH_LIMITER_CONFIG							= "CashLimiterEntries";
	private const string ENERGY_REGENERATOR_CONFIG						= "EnergyRegeneratorEntries";
	private const string CONTENT_UNLOCKER_CONFIG						= "ContentUnlockerEntries";
	private const string RESEARCH_DEPARTMENT_CONFIG						= "ResearchDepartmentEntries";
	private const string DEPARTMENT_PREREQUISITES_CONFIG				= "DepartmentPrerequisitesEntries";

	private const string MISSION_DATA_CONFIG							= "MissionDataEntries";
	private const string SECONDARY_MISSION_DATA_CONFIG					= "SecondaryMissionDataEntries";
	private const string SECONDARY_MISSION_CONFIG						= "SecondaryMissionConfigEntries";
	private const string GRIND_MISSION_DATA_CONFIG						= "GrindMissionsDataEntries";
	private const string NARRATIVE_DATA_CONFIG							= "NarrativeDataEntries";
	private const string NARRATIVE_HALLWAY_CONFIG						= "NarrativeHallwayObj";
	private const string CONDITION_DATA_CONFIG							= "ConditionDataEntries";
	private const string NARRATIVE_CHARACTERS_CONFIG					= "NarrativeCharactersAssets";
	private const string GOD_VOICE_DATA_CONFIG							= "GodVoiceDataEntries";
	private const string SURGERY_MESSAGE_CONFIG							= "SurgeryMessageCommon";

	private const string STORE_OFFER_DEPARTMENT_DATA					= "StoreOfferDepartmentsEntries";
	private const string STORE_OFFER_CONSUMABLE_DATA					= "StoreOfferConsumableEntries";
	private const string STORE_OFFER_CURRENCY_DATA						= "StoreOfferCurrencyEntries";
	private const string STORE_OFFER_CURRENCY_IAP_DATA					= "StoreOfferCurrencyIAPEntries";

	private const string HIGHLIGHT_DATA									= "MissionsHighlightData";
	private const string DIFFICULTY_DATA								= "DifficultyData";

	private const string TUTORIALS_DATA									= "TutorialData";
	private const string GODBOX_DATA									= "GodBoxData";

	private const string PLAYER_LEVEL_DATA_CONFIG						= "PlayerLevelEntries";
	private const string PLAYER_RANK_DATA_CONFIG						= "PlayerRankEntries";
	private const string ACHIEVEMENTS_DATA								= "AchievementEntries";
	private const string RATEUS_DATA									= "RateUsEntries"; 

	private const string OPERATIONS_MAIN_DATA							= "OperationsMainDataEntries";
	private const string OPERATIONS_OPBLOCK_DATA						= "OperationsOpblocksDataEntries";
	private const string OPERATIONS_FOR_MISSION_DATA					= "OperationsForMissionDataEntries";
	private const string OPERATIONS_GRINDING_DATA						= "OperationsGrindingDataEntries";

	private const string QTE_DATA										= "QteDataEntries";
	private const string QTE_ELEMENTS_DATA								= "QteElementsDataEntries";
	private const string QTE_CONFIG										= "QteConfigEntries";

	private const string AUDIO_AB_DATA									= "AudioABConfiguration";
	private const string AUDIO_CONFIGURATION_DATA						= "AudioConfigurationEntries";
	private const string FTUE_DATA										= "FTUEDataEntries";

	private const string EFFICIENCY_DATA								= "EfficiencyDataEntries";

	private const string GENERAL_DATA									= "GeneralData";

	private	const string HOSPITAL_LOGO_DATA								= "HospitalLogoData";

	private const string MOVIE_EPISODES_DATA							= "MovieEpisodesDataEntries"; 
	private const string MOVIE_EPISODES_SNIPPETS_DATA					= "MovieEpisodeSnippetsDataEntries"; 
	private const string MOVIE_EPISODES_CONFIG_DATA						= "MovieEpisodesConfigEntries";
	private const string MOVIE_EPISODES_REWARD_DATA						= "MovieEpisodesRewardsEntries";

	private	const string GACHA_BOXES_DATA								= "GachaBoxes";
	private	const string GACHA_INSTANCES_DATA							= "GachaInstances";
	private	const string REWARD_INSTANCES_DATA							= "RewardInstances";
	private	const string TRAINING_CARD_ENTRIES_DATA						= "TrainingCardEntries";

	private	const string PASSIVE_MISSION_CONFIG							= "PassiveMissionEntries";
	private	const string MISSION_SEASONS_DATA_CONFIG					= "MissionSeasonsEntries";

	private const string RESEARCH_TOPIC_DATA							= "ResearchTopicDataEntries";
	private const string RESEARCH_NODES_DATA							= "ResearchNodesDataEntries";
	private const string RESEARCH_TREELEVEL_DATA						= "TreeLevelScaleDataEntries";
	private const string RESOURCE_OFFERS_DATA							= "ResourcesOffersDataEntries";

	private const string POPUP_OFFER_ENTRIES_DATA						= "PopupOfferEntries";
	private const string POPUP_OFFER_CONSUMABLE_DATA					= "PopupOfferConsumableEntries";
	private const string POPUP_OFFER_STAFF_DATA							= "PopupOfferStaffEntries";

	private const string BOOSTS_ENTRIES_DATA							= "GameBoostsDataEntries";

	private const string MISSION_EVENT_SCHEDULE_DATA					= "EventScheduleDataEntries";
	/// <summary>
	/// This table is loaded with the others but merged into NarrativeDataMap, not stored in a map
	/// of its own.
	/// </summary>
	private const string MISSION_EVENT_NARRATIVES_DATA					= "EventNarrativeDataEntries";
	private const string MISSION_EVENT_REWARDS_BY_TIER_DATA				= "EventRewardsByTierDataEntries";
	private const string MISSION_EVENT_DEPARTMENTS_DATA					= "EventDepartmentDataEntries";
	private const string MISSION_EVENT_MISSIONS_DATA					= "EventMissionDataEntries";
	private const string MISSION_EVENT_CONDITION_DATA					= "EventConditionDataEntries";

	private	const string SEASONAL_DECORATIONS_ENTRIES_DATA				= "SeasonalDecorationsEntries";
	#endregion // Consts
	
	#region Properties

	//asset loader operation
	private	List<AssetLoaderAsyncOperation>	_inProgressOperations		= new List<AssetLoaderAsyncOperation>();
	/// <summary>
	/// Second-wave operations. Unlike the first-wave list, this one is emptied once its downloads
	/// finish and is never searched by name.
	/// </summary>
	private	List<AssetLoaderAsyncOperation>	_inProgressPostOperations	= new List<AssetLoaderAsyncOperation>();

	#endregion // Properties

	#region Private methods
	
	/// <summary>
	/// First-wave operations stay in _inProgressOperations for the whole routine, because every
	/// parsing step later looks up its result by LoadedObjectName.
	/// </summary>
	private void AddLoadingProcess( string assetName, string assetBundleName ) {
		// Each call adds a new component to the shared container, so one component per queued
		// table builds up there until RemoveAllAsyncLoaderComponents destroys them.
		AssetLoaderAsyncOperation _op	= _asyncLoaderContainer.AddComponent<AssetLoaderAsyncOperation>();
		// The third argument is true here and false in AddPostProcessLoading. Apart from which
		// list receives the operation, this is the only difference between the two helpers.
		_op.Init( assetName, assetBundleName, true );
		// Queue order here only decides the order WaitForDownloadsDone checks the operations in.
		// Parsing finds each one by name, so it does not depend on this order.
		_inProgressOperations.Add( _op );
	}

	/// <summary>
	/// Polls the queued operations in order, one frame at a time. The list is not cleared
	/// afterwards because the parsing steps still search it.
	/// </summary>
	private	IEnumerator WaitForDownloadsDone() {
		// Waiting in queue order still ends as soon as the slowest operation ends, because
		// operations that finished while an earlier one was awaited are passed without yielding.
		// The list must not grow while this loop runs, since List enumeration throws
		// InvalidOperationException after a change; every AddLoadingProcess call comes before it
		// starts.
		foreach( AssetLoaderAsyncOperation op in _inProgressOperations ) {
			while( op.IsDone == false )
				yield return null;
		}
	}

	// this is for downloading data which didnt downloaded earlier
	private void AddPostProcessLoading( string assetName, string assetBundleName ) {
		// Second-wave loads go to a separate list, so the first-wave list stays intact for the
		// name lookups that parsing still needs.
		AssetLoaderAsyncOperation _op	= _asyncLoaderContainer.AddComponent<AssetLoaderAsyncOperation>();
		// The bundle name comes from the caller, which may be a table column or the literal "None"
		// for construction assets.
		_op.Init( assetName, assetBundleName, false );
		_inProgressPostOperations.Add( _op );
	}
	
	/// <summary>
	/// The list is cleared after waiting so a later batch starts empty. The components themselves
	/// stay on the container until RemoveAllAsyncLoaderComponents runs.
	/// </summary>
	private IEnumerator WaitForPostDownloadsDone() {
		// The same rule as the first-wave wait applies: the list must not change while this loop
		// enumerates it. The offer image is queued just before this wait starts, so it is
		// included.
		foreach( AssetLoaderAsyncOperation op in _inProgressPostOperations ) {
			while( op.IsDone == false )
				yield return null;
		}
		// Clearing leaves the components in place; only the references are dropped, and
		// RemoveAllAsyncLoaderComponents later finds them on the container.
		_inProgressPostOperations.Clear();
	}

	/// <summary>
	/// Removes every loader component on the container, first-wave and second-wave alike. It must
	/// stay after all parsing, which reads LoadedObject from these components.
	/// </summary>
	private void RemoveAllAsyncLoaderComponents() {
		// GetComponents returns every AssetLoaderAsyncOperation on the container, so this also
		// removes any that were added there outside these two lists.
		AssetLoaderAsyncOperation[] loaders	= _asyncLoaderContainer.GetComponents<AssetLoaderAsyncOperation>();
		// Unity carries out Destroy after the current frame's update, so the components still
		// exist for the rest of this frame, when IsDataReady is set.
		foreach( AssetLoaderAsyncOperation loader in loaders )
			Destroy( loader );
	}

	#endregion // Private methods

	#region Public methods
	
	/// <summary>
	/// Call once. A second call would add the same keys again and throw inside the routine.
	/// </summary>
	public void Init() {
		// The routine runs on this component, so it stops if the GameObject is deactivated or
		// destroyed during loading, and IsDataReady then stays false.
		StartCoroutine( DataPostProcessingRoutine() );
	}

	//post processing, data which have data assets with variety of values etc...
	private IEnumerator DataPostProcessingRoutine() {
		// Measures the whole load, from queueing the first wave to the end of the second, and is
		// logged once near the end.
		var	watcher = new Stopwatch();
		
		// Measures each download step separately and is reset after each analytics report, so each
		// report covers only its own step.
		var 	watcherDownloadStep = new Stopwatch();
		
		watcher.Start();
		watcherDownloadStep.Start();

		// Every table below comes from the same bundle. The order of these calls only affects the
		// order of the waits, not the order in which tables are parsed later.
		AddLoadingProcess( DEPARTMENT_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( PATIENT_GENERATOR_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( CASH_GENERATOR_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( CASH_LIMITER_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( ENERGY_REGENERATOR_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( CONTENT_UNLOCKER_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RESEARCH_DEPARTMENT_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( DEPARTMENT_ASSET_VARIATIONS, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( DEPARTMENT_PREREQUISITES_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( SEASONAL_DECORATIONS_ENTRIES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STAFF_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STAFF_ENERGY_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STAFF_TRAINING_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( SECONDARY_MISSION_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( SECONDARY_MISSION_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( GRIND_MISSION_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( NARRATIVE_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( CONDITION_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( NARRATIVE_CHARACTERS_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( GOD_VOICE_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( PASSIVE_MISSION_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_SEASONS_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( SURGERY_MESSAGE_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STORE_OFFER_DEPARTMENT_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STORE_OFFER_CONSUMABLE_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STORE_OFFER_CURRENCY_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( STORE_OFFER_CURRENCY_IAP_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( POPUP_OFFER_ENTRIES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( POPUP_OFFER_CONSUMABLE_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( POPUP_OFFER_STAFF_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( OPERATIONS_MAIN_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( OPERATIONS_OPBLOCK_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( OPERATIONS_FOR_MISSION_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( OPERATIONS_GRINDING_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( QTE_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( QTE_ELEMENTS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( QTE_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( AUDIO_AB_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( AUDIO_CONFIGURATION_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( PLAYER_LEVEL_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( PLAYER_RANK_DATA_CONFIG, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( ACHIEVEMENTS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RATEUS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( HIGHLIGHT_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( GODBOX_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( DIFFICULTY_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( TUTORIALS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( FTUE_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( EFFICIENCY_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( GENERAL_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( HOSPITAL_LOGO_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MOVIE_EPISODES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MOVIE_EPISODES_SNIPPETS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MOVIE_EPISODES_CONFIG_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MOVIE_EPISODES_REWARD_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RESEARCH_TOPIC_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RESEARCH_NODES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RESOURCE_OFFERS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( RESEARCH_TREELEVEL_DATA, BASIC_CONFIG_BUNDLE );

		AddLoadingProcess( BOOSTS_ENTRIES_DATA, BASIC_CONFIG_BUNDLE );

		AddLoadingProcess( MISSION_EVENT_SCHEDULE_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_EVENT_NARRATIVES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_EVENT_REWARDS_BY_TIER_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_EVENT_DEPARTMENTS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_EVENT_MISSIONS_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( MISSION_EVENT_CONDITION_DATA, BASIC_CONFIG_BUNDLE );

		AddLoadingProcess( GACHA_BOXES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( GACHA_INSTANCES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( REWARD_INSTANCES_DATA, BASIC_CONFIG_BUNDLE );
		AddLoadingProcess( TRAINING_CARD_ENTRIES_DATA, BASIC_CONFIG_BUNDLE );

		// All first-wave operations are queued before the bundle manager is switched to the
		// configuration state.
		yield return new WaitForEndOfFrame();

		Singleton<AssetBundleManager>.Instance.DownloadingState = AbDownloadingState.StartConfiguration;

		// Yielding on a started coroutine suspends this routine until WaitForDownloadsDone has
		// seen every first-wave operation finish.
		yield return StartCoroutine( WaitForDownloadsDone() );

		// One extra frame end passes before the manager is polled for downloads still running.
		yield return new WaitForEndOfFrame();

		// Also waits for any download the bundle manager is still running, not only the operations
		// queued here.
		while( Singleton<AssetBundleManager>.Instance.IsAnyDownloadRunning() )
			yield return null;

		// The state goes back to None between the two waves; the second wave sets its own state
		// below.
		Singleton<AssetBundleManager>.Instance.DownloadingState = AbDownloadingState.None;

		// get our loaders
		AssetLoaderAsyncOperation _loader	= _inProgressOperations.Find( x => x.LoadedObjectName == DEPARTMENT_ASSET_VARIATIONS );
		// Every parsing block follows this pattern: take the first loader whose LoadedObjectName
		// matches the constant, cast its LoadedObject with as, and add each row of dataArray. A
		// missing loader only logs and leaves that map empty, and the routine carries on with the
		// next table.
		if ( _loader != null ) {
			DepartmentAssetVariations	_config	= _loader.LoadedObject as DepartmentAssetVariations;
			foreach( DepartmentAssetVariationsData _data in _config.dataArray ) {
				// Dictionary.Add throws ArgumentException on a repeated key and
				// ArgumentNullException on a null one. An exception inside this coroutine ends it,
				// so any such row stops all later parsing and IsDataReady never becomes true.
				_departmentAssetVariationsMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + DEPARTMENT_ASSET_VARIATIONS );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == PATIENT_GENERATOR_CONFIG );
		if ( _loader != null ) {
			PatientGeneratorEntries	_config	= _loader.LoadedObject as PatientGeneratorEntries;
			foreach( PatientGeneratorEntriesData _data in _config.dataArray ) {
				// Keyed by Entryid with plain Add, so the patient generator table must have
				// unique, non-null ids.
				_patientGeneratorDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + PATIENT_GENERATOR_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STAFF_DATA_CONFIG );
		if ( _loader != null ) {
			StaffDataEntries	_config	= _loader.LoadedObject as StaffDataEntries;
			foreach( StaffDataEntriesData _data in _config.dataArray ) {
				// Keyed by Stafftypeid. getTrainingStatBoostForLevel looks staff up by this same
				// id to find the staff rank.
				_staffConfigurationDataMap.Add( _data.Stafftypeid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STAFF_DATA_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STAFF_ENERGY_CONFIG );
		if ( _loader != null ) {
			StaffEnergyEntries	_config	= _loader.LoadedObject as StaffEnergyEntries;
			foreach( StaffEnergyEntriesData _data in _config.dataArray ) {
				// Keyed by Energyconfigurationid. Rows with a repeated id throw, like in the other
				// tables parsed with plain Add.
				_staffEnergyManagerConfigDataMap.Add( _data.Energyconfigurationid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STAFF_DATA_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STAFF_TRAINING_CONFIG );
		if ( _loader != null ) {
			StaffTrainingConfigEntries	_config	= _loader.LoadedObject as StaffTrainingConfigEntries;
			foreach( StaffTrainingConfigEntriesData _data in _config.dataArray ) {
				// The training rows are indexed by config id only so that cacheTrainingData can
				// walk them later. The id must be unique, but it plays no part in level order.
				_staffTrainingConfigDataMap.Add( _data.Stafftrainingconfigid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STAFF_DATA_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == CASH_GENERATOR_CONFIG );
		if ( _loader != null ) {
			CashGeneratorEntries	_config	= _loader.LoadedObject as CashGeneratorEntries;
			foreach( CashGeneratorEntriesData _data in _config.dataArray ) {
				_cashGeneratorDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + CASH_GENERATOR_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == CASH_LIMITER_CONFIG );
		if ( _loader != null ) {
			CashLimiterEntries	_config	= _loader.LoadedObject as CashLimiterEntries;
			foreach( CashLimiterEntriesData _data in _config.dataArray ) {
				_cashLimiterDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + CASH_LIMITER_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == ENERGY_REGENERATOR_CONFIG );
		if ( _loader != null ) {
			EnergyRegeneratorEntries	_config	= _loader.LoadedObject as EnergyRegeneratorEntries;
			foreach( EnergyRegeneratorEntriesData _data in _config.dataArray ) {
				_energyRegeneratorDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + ENERGY_REGENERATOR_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == CONTENT_UNLOCKER_CONFIG );
		if ( _loader != null ) {
			ContentUnlockerEntries	_config	= _loader.LoadedObject as ContentUnlockerEntries;
			foreach( ContentUnlockerEntriesData _data in _config.dataArray ) {
				_contentUnlockerDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESEARCH_DEPARTMENT_CONFIG );
		

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RESEARCH_DEPARTMENT_CONFIG );
		if ( _loader != null ) {
			ResearchDepartmentEntries	_config	= _loader.LoadedObject as ResearchDepartmentEntries;
			foreach( ResearchDepartmentEntriesData _data in _config.dataArray ) {
				_researchDepartmentDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESEARCH_DEPARTMENT_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == DEPARTMENT_PREREQUISITES_CONFIG );
		if ( _loader != null ) {
			DepartmentPrerequisitesEntries	_config	= _loader.LoadedObject as DepartmentPrerequisitesEntries;
			foreach( DepartmentPrerequisitesEntriesData _data in _config.dataArray ) {
				// Keyed by Prerequisiteid rather than by an entry id.
				_departmentPrerequisitesDataMap.Add( _data.Prerequisiteid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + DEPARTMENT_PREREQUISITES_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == SEASONAL_DECORATIONS_ENTRIES_DATA );
		if ( _loader != null ) {
			SeasonalDecorationsEntries	_config	= _loader.LoadedObject as SeasonalDecorationsEntries;
			foreach( SeasonalDecorationsEntriesData _data in _config.dataArray ) {
				// Keyed by Eventdecorationid from the seasonal decorations table.
				_seasonalDecorationsDataMap.Add( _data.Eventdecorationid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + SEASONAL_DECORATIONS_ENTRIES_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_DATA_CONFIG );
		if ( _loader != null ) {
			MissionDataEntries	_config	= _loader.LoadedObject as MissionDataEntries;
			foreach( MissionDataEntriesData _data in _config.dataArray ) {
				// Missions with an empty id or a repeated id are logged and skipped, so the first
				// row for an id wins and loading goes on.
				if ( string.IsNullOrEmpty( _data.Entryid ) ) {
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a mission with a null entryId." );
					continue;
				}
				if( _missionDataMap.ContainsKey( _data.Entryid ) )
				{
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a mission with a duplicated key = " + _data.Entryid );
					continue;
				}
				// Reached only for a non-empty id not yet in the map, so this Add cannot throw.
				_missionDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_DATA_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == SECONDARY_MISSION_DATA_CONFIG );
		if ( _loader != null ) {
			SecondaryMissionDataEntries	_config	= _loader.LoadedObject as SecondaryMissionDataEntries;
			foreach( SecondaryMissionDataEntriesData _data in _config.dataArray ) {
				// IsNullOrEmpty covers both null and "", so a null key never reaches the Add
				// below.
				if ( string.IsNullOrEmpty( _data.Entryid ) ) {
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a secondary mission with a null entryId." );
					continue;
				}
				// Only empty ids are filtered here; a repeated secondary mission id still reaches
				// Add and throws.
				_secondaryMissionDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + SECONDARY_MISSION_DATA_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == SECONDARY_MISSION_CONFIG );
		if ( _loader != null ) {
			SecondaryMissionConfigEntries	_config	= _loader.LoadedObject as SecondaryMissionConfigEntries;
			foreach( SecondaryMissionConfigEntriesData _data in _config.dataArray ) {
				// Rows are appended in table order with no checks, so repeats and empty ids are
				// kept.
				_secondaryMissionConfig.Add( _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + SECONDARY_MISSION_CONFIG );

		// This asset is parsed twice. The map skips rows with an empty or repeated Entryid and
		// logs them, keeping the first row for each id.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GRIND_MISSION_DATA_CONFIG );
		if ( _loader != null ) {
			GrindMissionsDataEntries	_config	= _loader.LoadedObject as GrindMissionsDataEntries;
			foreach( GrindMissionsDataEntriesData _data in _config.dataArray ) {
				if ( string.IsNullOrEmpty( _data.Entryid ) ) {
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a daily grind mission with a null entryId." );
					continue;
				}
				if( _grindMissionDataMap.ContainsKey( _data.Entryid ) )
				{
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a daily grind mission with a duplicated key = " + _data.Entryid );
					continue;
				}
				// Both checks above have passed, so this Add cannot throw.
				_grindMissionDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GRIND_MISSION_DATA_CONFIG );
		// The second pass keeps every row in table order, including the ones the map above
		// skipped, so the list can be longer than the map.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GRIND_MISSION_DATA_CONFIG );
		if ( _loader != null ) {
			GrindMissionsDataEntries	_config	= _loader.LoadedObject as GrindMissionsDataEntries;
			foreach( GrindMissionsDataEntriesData _data in _config.dataArray ) {
				// This loop applies neither the empty-id filter nor the duplicate filter of the
				// map pass above.
				_grindMissionData.Add( _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GRIND_MISSION_DATA_CONFIG );
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == PASSIVE_MISSION_CONFIG );
		if ( _loader != null ) {
			PassiveMissionEntries	_config	= _loader.LoadedObject as PassiveMissionEntries;
			foreach( PassiveMissionEntriesData _data in _config.dataArray ) {
				if ( string.IsNullOrEmpty( _data.Entryid ) ) {
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a passive mission with a null entryId." );
					continue;
				}
				if( _passiveMissionDataMap.ContainsKey( _data.Entryid ) )
				{
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a passive mission with a duplicated key = " + _data.Entryid );
					continue;
				}
				_passiveMissionDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + PASSIVE_MISSION_CONFIG );
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_SEASONS_DATA_CONFIG );
		if ( _loader != null ) {
			MissionSeasonsEntries	_config	= _loader.LoadedObject as MissionSeasonsEntries;
			foreach( MissionSeasonsEntriesData _data in _config.dataArray ) {
				if ( string.IsNullOrEmpty( _data.Entryid ) ) {
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a mission season with a null entryId." );
					continue;
				}
				if( _missionSeasonsDataMap.ContainsKey( _data.Entryid ) )
				{
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add a mission season with a duplicated key = " + _data.Entryid );
					continue;
				}
				_missionSeasonsDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_SEASONS_DATA_CONFIG );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == NARRATIVE_DATA_CONFIG );
		if ( _loader != null ) {
			NarrativeDataEntries	_config	= _loader.LoadedObject as NarrativeDataEntries;
			foreach( NarrativeDataEntriesData _data in _config.dataArray ) {
				// Base narratives use plain Add, so a repeated base Entryid throws. A clash
				// between a base row and an event row is settled later by overwriting.
				_narrativeDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + NARRATIVE_DATA_CONFIG );
		
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == CONDITION_DATA_CONFIG );
		if ( _loader != null ) {
			ConditionDataEntries	_config	= _loader.LoadedObject as ConditionDataEntries;
			foreach( ConditionDataEntriesData _data in _config.dataArray ) {
				// Keyed by Entryid. Event conditions go to a separate map, so a base condition and
				// an event condition may share an id.
				_conditionsDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + CONDITION_DATA_CONFIG );
		
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GOD_VOICE_DATA_CONFIG );
		if ( _loader != null ) {
			GodVoiceDataEntries	_config	= _loader.LoadedObject as GodVoiceDataEntries;
			foreach( GodVoiceDataEntriesData _data in _config.dataArray ) {
				_godVoiceDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GOD_VOICE_DATA_CONFIG );
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == SURGERY_MESSAGE_CONFIG );
		if ( _loader != null ) {
			SurgeryMessageCommon	_config	= _loader.LoadedObject as SurgeryMessageCommon;
			foreach( SurgeryMessageCommonData _data in _config.dataArray ) {
				// Keyed by Messageid from the surgery message table.
				_surgeryMessageCommonDataMap.Add( _data.Messageid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + SURGERY_MESSAGE_CONFIG );
		
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STORE_OFFER_DEPARTMENT_DATA );
		if ( _loader != null ) {
			StoreOfferDepartmentsEntries	_config	= _loader.LoadedObject as StoreOfferDepartmentsEntries;
			foreach( StoreOfferDepartmentsEntriesData _data in _config.dataArray ) {
				// Keyed by Offerid; the consumable, currency, IAP and popup offer maps that follow
				// use the same column.
				_storeOfferDepartmentsEntriesDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STORE_OFFER_DEPARTMENT_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STORE_OFFER_CONSUMABLE_DATA );
		if ( _loader != null ) {
			StoreOfferConsumableEntries	_config	= _loader.LoadedObject as StoreOfferConsumableEntries;
			foreach( StoreOfferConsumableEntriesData _data in _config.dataArray ) {
				_storeOfferConsumableEntriesDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STORE_OFFER_CONSUMABLE_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STORE_OFFER_CURRENCY_DATA );
		if ( _loader != null ) {
			StoreOfferCurrencyEntries	_config	= _loader.LoadedObject as StoreOfferCurrencyEntries;
			foreach( StoreOfferCurrencyEntriesData _data in _config.dataArray ) {
				_storeOfferCurrencyEntriesDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STORE_OFFER_CURRENCY_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STORE_OFFER_CURRENCY_IAP_DATA );
		if ( _loader != null ) {
			StoreOfferCurrencyIAPEntries	_config	= _loader.LoadedObject as StoreOfferCurrencyIAPEntries;
			foreach( StoreOfferCurrencyIAPEntriesData _data in _config.dataArray ) {
				// This map and the reverse map below are filled row by row. A throw on the second
				// Add therefore leaves the first map holding one more row than the reverse map.
				_storeOfferCurrencyIAPEntriesDataMap.Add( _data.Offerid, _data );
				// The reverse map from IAP id to offer id is filled alongside, so Iapid must be
				// unique across rows as well as Offerid, or this Add throws.
				_storeOfferCurrencyByIapIdDataMap.Add( _data.Iapid, _data.Offerid );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + STORE_OFFER_CURRENCY_IAP_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == POPUP_OFFER_ENTRIES_DATA );
		if ( _loader != null ) {
			PopupOfferEntries	_config	= _loader.LoadedObject as PopupOfferEntries;
			foreach( PopupOfferEntriesData _data in _config.dataArray ) {
				// Popup offers are kept as a list in table order and are not indexed.
				_popupOfferEntriesDataList.Add( _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + POPUP_OFFER_ENTRIES_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == POPUP_OFFER_CONSUMABLE_DATA );
		if ( _loader != null ) {
			PopupOfferConsumableEntries	_config	= _loader.LoadedObject as PopupOfferConsumableEntries;
			foreach( PopupOfferConsumableEntriesData _data in _config.dataArray ) {
				_popupOfferConsumableEntriesDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + POPUP_OFFER_CONSUMABLE_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == POPUP_OFFER_STAFF_DATA );
		if ( _loader != null ) {
			PopupOfferStaffEntries	_config	= _loader.LoadedObject as PopupOfferStaffEntries;
			foreach( PopupOfferStaffEntriesData _data in _config.dataArray ) {
				_popupOfferStaffEntriesDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + POPUP_OFFER_STAFF_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == OPERATIONS_MAIN_DATA );
		if ( _loader != null ) {
			OperationsMainDataEntries	_config	= _loader.LoadedObject as OperationsMainDataEntries;
			foreach( OperationsMainDataEntriesData _data in _config.dataArray ) {
				// Plain Add on Entryid, unlike the op block map below, which skips repeats.
				_operationsMainDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + OPERATIONS_MAIN_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == OPERATIONS_OPBLOCK_DATA );
		if ( _loader != null ) {
			OperationsOpblocksDataEntries	_config	= _loader.LoadedObject as OperationsOpblocksDataEntries;
			foreach( OperationsOpblocksDataEntriesData _data in _config.dataArray ) {
				// Repeated op block ids are logged and skipped, so the first row wins.
				if( _operationsOpblocksDataMap.ContainsKey( _data.Entryid ) )
				{
					GameLog.LogError( "[DataManager] DataPostProcessingRoutine: trying to add an operation block with a duplicated key = " + _data.Entryid );
					continue;
				}
				_operationsOpblocksDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + OPERATIONS_OPBLOCK_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == OPERATIONS_FOR_MISSION_DATA );
		if ( _loader != null ) {
			OperationsForMissionDataEntries	_config	= _loader.LoadedObject as OperationsForMissionDataEntries;
			foreach( OperationsForMissionDataEntriesData _data in _config.dataArray ) {
				// Keyed by Missionentryid, so each mission can have at most one row in this table.
				_operationsForMissionsDataMap.Add( _data.Missionentryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + OPERATIONS_FOR_MISSION_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == OPERATIONS_GRINDING_DATA );
		if ( _loader != null ) {
			OperationsGrindingDataEntries	_config	= _loader.LoadedObject as OperationsGrindingDataEntries;
			foreach( OperationsGrindingDataEntriesData _data in _config.dataArray ) {
				_operationsGrindingDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + OPERATIONS_GRINDING_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == QTE_DATA );
		if ( _loader != null ) {
			QteDataEntries	_config	= _loader.LoadedObject as QteDataEntries;
			foreach( QteDataEntriesData _data in _config.dataArray ) {
				// Keyed by Entryid; QTE element rows go to their own map below.
				_qteDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + QTE_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == QTE_ELEMENTS_DATA );
		if ( _loader != null ) {
			QteElementsDataEntries	_config	= _loader.LoadedObject as QteElementsDataEntries;
			foreach( QteElementsDataEntriesData _data in _config.dataArray ) {
				_qteElementsDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + QTE_ELEMENTS_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == QTE_CONFIG );
		if ( _loader != null ) {
			QteConfigEntries	_config	= _loader.LoadedObject as QteConfigEntries;
			foreach( QteConfigEntriesData _data in _config.dataArray ) {
				// Only Configvalue is kept, so QteConfigMap maps each entry id straight to its
				// float.
				_qteConfigMap.Add( _data.Entryid, _data.Configvalue );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + QTE_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == FTUE_DATA );
		if ( _loader != null ) {
			FTUEDataEntries	_config	= _loader.LoadedObject as FTUEDataEntries;
			foreach( FTUEDataEntriesData _data in _config.dataArray ) {
				// FTUE rows are kept as a list in table order, so their sequence in the table is
				// preserved for readers.
				_FTUEConfigurationData.Add( _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + FTUE_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == EFFICIENCY_DATA );
		if( _loader != null ) {
			EfficiencyDataEntries	_config	= _loader.LoadedObject as EfficiencyDataEntries;
			foreach( EfficiencyDataEntriesData _data in _config.dataArray ) {
				// Keyed by the efficiency enum, so each EfficiencyTypes value may appear in only
				// one row.
				_efficiencyConfigurationData.Add( _data.EFFICIENCYTYPES, _data.Efficiencyvalue );
			}
		}else
			GameLog.LogError( "Data Postprocess error for bundle: " + EFFICIENCY_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == AUDIO_CONFIGURATION_DATA );
		if ( _loader != null ) {
			AudioConfigurationEntries	_config	= _loader.LoadedObject as AudioConfigurationEntries;
			foreach( AudioConfigurationEntriesData _data in _config.dataArray ) {
				// The full audio table keyed by event type; CacheAudioData later splits it by
				// area.
				_audioConfigDataMap.Add( _data.AUDIOEVENTSTYPE, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + AUDIO_CONFIGURATION_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GENERAL_DATA );
		if ( _loader != null ) {
			GeneralData	_config	= _loader.LoadedObject as GeneralData;
			foreach( GeneralDataData _data in _config.dataArray ) {
				// Keyed by the GENERALDATAENTRIESID enum, so each general setting may appear in
				// only one row.
				_generalDataMap.Add( _data.GENERALDATAENTRIESID, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GENERAL_DATA );
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == HOSPITAL_LOGO_DATA );
		if ( _loader != null ) {
			HospitalLogoData	_config	= _loader.LoadedObject as HospitalLogoData;
			foreach( HospitalLogoDataData _data in _config.dataArray ) {
				_hospitalLogoDataMap.Add( _data.Logoid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + HOSPITAL_LOGO_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == HIGHLIGHT_DATA );
		if ( _loader != null ) {
			MissionsHighlightData	_config	= _loader.LoadedObject as MissionsHighlightData;
			foreach( MissionsHighlightDataData _data in _config.dataArray ) {
				// Keyed by Missionid, so there is at most one highlight row per mission.
				_highlightDataMap.Add( _data.Missionid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + HIGHLIGHT_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == PLAYER_LEVEL_DATA_CONFIG );
		if ( _loader != null ) {
			PlayerLevelEntries playerLevelData	= _loader.LoadedObject as PlayerLevelEntries;
			// The loop body is the single Add statement below; the value is cast to int so it can
			// serve as the key.
			foreach( PlayerLevelEntriesData _data in playerLevelData.dataArray )
				_playerLevelDataMap.Add( (int)_data.Level, _data );
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + PLAYER_LEVEL_DATA_CONFIG);

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == PLAYER_RANK_DATA_CONFIG );
		if ( _loader != null ) {
			PlayerRankEntries playerRankData	= _loader.LoadedObject as PlayerRankEntries;
			foreach( PlayerRankEntriesData _data in playerRankData.dataArray )
				_playerRankDataMap.Add( (int)_data.Rankid, _data );
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + PLAYER_RANK_DATA_CONFIG);


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == TUTORIALS_DATA );
		if ( _loader != null ) {
			TutorialData	_config	= _loader.LoadedObject as TutorialData;
			foreach( TutorialDataData _data in _config.dataArray ) {
				_tutorialDataMap.Add( _data.TUTORIALID, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + TUTORIALS_DATA );

		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GODBOX_DATA );
		if ( _loader != null ) {
			GodBoxData	_config	= _loader.LoadedObject as GodBoxData;
			foreach( GodBoxDataData _data in _config.dataArray ) {
				_godboxDataMap.Add( _data.GODBOXID, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GODBOX_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == DIFFICULTY_DATA );
		if ( _loader != null ) {
			DifficultyData	_config	= _loader.LoadedObject as DifficultyData;
			foreach( DifficultyDataData _data in _config.dataArray ) {
				// The difficulty level number is the key, so each level may have only one row.
				_difficultyDataMap.Add( _data.Difficultylevel, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + DIFFICULTY_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == ACHIEVEMENTS_DATA );
		if ( _loader != null ) {
			AchievementEntries	_config	= _loader.LoadedObject as AchievementEntries;
			foreach( AchievementEntriesData _data in _config.dataArray ) {
				_achievementDataMap.Add( _data.Achievementid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + ACHIEVEMENTS_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RATEUS_DATA );
		if ( _loader != null ) {
			RateUsEntries	_config	= _loader.LoadedObject as RateUsEntries;
			foreach( RateUsEntriesData _data in _config.dataArray ) {
				_rateUsConfigDataMap.Add( _data.RATEUSCONFIGURATIONID, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RATEUS_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GACHA_BOXES_DATA );
		if ( _loader != null ) {
			GachaBoxes	_config	= _loader.LoadedObject as GachaBoxes;
			foreach( GachaBoxesData _data in _config.dataArray ) {
				// Gacha boxes are keyed by Gachaboxid and gacha instances by Gachaentryid, two
				// different columns.
				_gachaBoxesData.Add( _data.Gachaboxid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GACHA_BOXES_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == GACHA_INSTANCES_DATA );
		if ( _loader != null ) {
			GachaInstances	_config	= _loader.LoadedObject as GachaInstances;
			foreach( GachaInstancesData _data in _config.dataArray ) {
				// Keyed by Gachaentryid with plain Add.
				_gachaInstancesData.Add( _data.Gachaentryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + GACHA_INSTANCES_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == REWARD_INSTANCES_DATA );
		if ( _loader != null ) {
			RewardInstances	_config	= _loader.LoadedObject as RewardInstances;
			foreach( RewardInstancesData _data in _config.dataArray ) {
				// Keyed by Rewardid. The movie rewards map below uses a different column,
				// Rewardinstanceid.
				_rewardInstancesData.Add( _data.Rewardid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + REWARD_INSTANCES_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == TRAINING_CARD_ENTRIES_DATA );
		if ( _loader != null ) {
			TrainingCardEntries _config	= _loader.LoadedObject as TrainingCardEntries;
			foreach( TrainingCardEntriesData _data in _config.dataArray ) {
				// Keyed by Trainingcardid from the training card table.
				_trainingConfigData.Add( _data.Trainingcardid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + TRAINING_CARD_ENTRIES_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MOVIE_EPISODES_DATA );
		if ( _loader != null ) {
			MovieEpisodesDataEntries	_config	= _loader.LoadedObject as MovieEpisodesDataEntries;
			foreach( MovieEpisodesDataEntriesData _data in _config.dataArray ) {
				// Keyed by Movieepisodeid. GetVideofilenameFromMovieEpisodeId reads this map to
				// build a file name.
				_movieEpisodesDataMap.Add( _data.Movieepisodeid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MOVIE_EPISODES_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MOVIE_EPISODES_SNIPPETS_DATA );
		if ( _loader != null ) {
			MovieEpisodeSnippetsDataEntries	_config	= _loader.LoadedObject as MovieEpisodeSnippetsDataEntries;
			foreach( MovieEpisodeSnippetsDataEntriesData _data in _config.dataArray ) {
				_movieEpisodesSnippetsDataMap.Add( _data.Movieepisodesnippetid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MOVIE_EPISODES_SNIPPETS_DATA );

		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MOVIE_EPISODES_CONFIG_DATA );
		if ( _loader != null ) {
			MovieEpisodesConfigEntries	_config	= _loader.LoadedObject as MovieEpisodesConfigEntries;
			foreach( MovieEpisodesConfigEntriesData _data in _config.dataArray ) {
				// Keyed by Episodeid, a different column from the Movieepisodeid used for the
				// episode map.
				_movieEpisodesConfigurationData.Add( _data.Episodeid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MOVIE_EPISODES_CONFIG_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MOVIE_EPISODES_REWARD_DATA );
		if ( _loader != null ) {
			MovieEpisodesRewardsEntries	_config	= _loader.LoadedObject as MovieEpisodesRewardsEntries;
			foreach( MovieEpisodesRewardsEntriesData _data in _config.dataArray ) {
				// Keyed by Rewardinstanceid, so each reward instance may be tied to only one row
				// here.
				_movieEpisodesRewardsDataMap.Add( _data.Rewardinstanceid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MOVIE_EPISODES_REWARD_DATA );
		
		// Yields a frame between the first block of parsing and the department step, so the work
		// is split across frames.
		yield return new WaitForEndOfFrame();

		// Collects departments with a bundle of their own; "None" marks a department with no
		// bundle to download.
		List<DepartmentDataEntriesData> dptmtData = new List<DepartmentDataEntriesData>();
		// The department table is parsed after the frame yield because, besides filling its map,
		// it decides which department and construction assets are queued for the second wave.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == DEPARTMENT_DATA_CONFIG );
		if ( _loader != null ) {
			// Gathers distinct construction asset names, leaving out the "missingAsset" marker.
			// They are queued with bundle name "None".
			List<string> checkList									= new List<string>();
			DepartmentDataEntries	_config	= _loader.LoadedObject as DepartmentDataEntries;
			foreach( DepartmentDataEntriesData _data in _config.dataArray ) {

				// DEPARTMENTTYPE is the key, so each department type may appear in only one row.
				_roomsTypeDataMap.Add( _data.DEPARTMENTTYPE, _data );
				// Equals here is an ordinal, case-sensitive match, so only the exact text "None"
				// marks a department without a bundle.
				if( !_data.Assetbundlename.Equals("None") )
				{
					dptmtData.Add( _data );
				}
				// Contains is a linear scan that removes repeats while keeping first appearance.
				// Rows naming a, missingAsset, a and b queue a, then b.
				if( checkList.Contains( _data.Onconstructionassetname ) == false && _data.Onconstructionassetname.Equals("missingAsset") == false ) {
					checkList.Add( _data.Onconstructionassetname );
				}

			}
			// Construction assets are queued before the staff icon and the department assets,
			// which fixes their place in the second-wave wait order.
			foreach( string _name in checkList ) {
				// Construction assets are queued with bundle name "None", unlike the other
				// second-wave entries, which carry a real bundle name.
				AddPostProcessLoading( _name, "None" );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + DEPARTMENT_DATA_CONFIG );


		// The loader is only checked for presence. The icon data comes from the already parsed
		// staff map, not from the loader's object.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == STAFF_DATA_CONFIG );
		// Only one staff collection icon is queued, taken from whichever entry the dictionary
		// enumerates first. The Count check keeps the [0] index from throwing on an empty table.
		if ( _loader != null && _staffConfigurationDataMap.Count > 0 ) {
			StaffDataEntriesData data = _staffConfigurationDataMap.Values.ToList()[0];
			AddPostProcessLoading( data.Staffcollectioniconname, data.Staffcollectioniconabpackage );
		}
		
		// Department assets are queued after the staff icon; the second wave waits on them in the
		// order they were added.
		for ( int i = 0; i < dptmtData.Count; i++ ) {
			// Every department with a bundle of its own is queued, one load per department row,
			// with no removal of repeats, unlike the construction and op block lists.
			AddPostProcessLoading( dptmtData[i].Assetname, dptmtData[i].Assetbundlename );
		}
		
		
		_loader = _inProgressOperations.Find( x => x.LoadedObjectName == OPERATIONS_OPBLOCK_DATA );
		// Declared outside the if so that a missing op block table still reaches the count log
		// below, which then reports 0.
		List<OperationsOpblocksDataEntriesData> operationList = new List<OperationsOpblocksDataEntriesData>();
		if ( _loader != null ) {
			List<string>	operationsAbNames = new List<string>();
			OperationsOpblocksDataEntries	_config = _loader.LoadedObject as OperationsOpblocksDataEntries;
			// This pass reads the raw dataArray again, so rows skipped as duplicates when the op
			// block map was filled are still seen here.
			foreach( OperationsOpblocksDataEntriesData _data in _config.dataArray ) {
				// Queues one asset per distinct bundle name: only the first op block that names a
				// bundle is taken, and "None" means no bundle. Blocks A and B in bundle x and C in
				// bundle y queue A and C, so the count logged below is 2.
				if( !_data.Assetbundlename.Equals("None") && !operationsAbNames.Contains( _data.Assetbundlename ) )
				{
					operationsAbNames.Add( _data.Assetbundlename );
					// Only the first op block seen for each bundle goes into the list, so the
					// asset queued for a bundle is that row's Assetname.
					operationList.Add( _data );
				}
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + OPERATIONS_OPBLOCK_DATA );
		
		// The count is logged at warning level, so it appears even when normal logs are filtered
		// out.
		GameLog.LogWarning("Amount of OpBlocks' AB to download: " + operationList.Count);
		
		for ( int i = 0; i < operationList.Count; i++ ) {
			// Op block assets are queued after the department assets and before the audio assets.
			AddPostProcessLoading( operationList[i].Assetname, operationList[i].Assetbundlename );
		}

		// Audio asset rows are not kept in any map; this table only adds to the second-wave queue.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == AUDIO_AB_DATA );
		if ( _loader != null ) {
			AudioABConfiguration	_config	= _loader.LoadedObject as AudioABConfiguration;
			foreach( AudioABConfigurationData _data in _config.dataArray ) {
				// Audio rows whose bundle is "None" have nothing to download and are skipped.
				if( !_data.Assetbundlename.Equals("None") )
					AddPostProcessLoading( _data.Audioassetentry, _data.Assetbundlename );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + AUDIO_AB_DATA );
		
		// Narrative character assets are parsed here, after the first yield, alongside the
		// research and event tables.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == NARRATIVE_CHARACTERS_CONFIG );
		if ( _loader != null ) {
			NarrativeCharactersAssets	_config	= _loader.LoadedObject as NarrativeCharactersAssets;
			foreach( NarrativeCharactersAssetsData _data in _config.dataArray ) {
				// Keyed by the NARRATIVECHARACTERS enum, so each character has one asset row.
				_narrativeCharacterAssetMap.Add( _data.NARRATIVECHARACTERS, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + NARRATIVE_CHARACTERS_CONFIG );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RESEARCH_TOPIC_DATA );
		if ( _loader != null ) {
			ResearchTopicDataEntries	_config	= _loader.LoadedObject as ResearchTopicDataEntries;
			foreach( ResearchTopicDataEntriesData _data in _config.dataArray ) {
				_researchTopicDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESEARCH_TOPIC_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RESEARCH_NODES_DATA );
		if ( _loader != null ) {
			ResearchNodesDataEntries	_config	= _loader.LoadedObject as ResearchNodesDataEntries;
			foreach( ResearchNodesDataEntriesData _data in _config.dataArray ) {
				_researchNodesDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESEARCH_NODES_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RESEARCH_TREELEVEL_DATA );
		if ( _loader != null ) {
			TreeLevelScaleDataEntries	_config	= _loader.LoadedObject as TreeLevelScaleDataEntries;
			foreach( TreeLevelScaleDataEntriesData _data in _config.dataArray ) {
				// Keyed by the integer Treelevel, so each level may appear only once.
				_treeLevelDataMap.Add( _data.Treelevel, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESEARCH_TREELEVEL_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == BOOSTS_ENTRIES_DATA );
		if ( _loader != null ) {
			GameBoostsDataEntries	_config	= _loader.LoadedObject as GameBoostsDataEntries;
			foreach( GameBoostsDataEntriesData _data in _config.dataArray ) {
				_boostsDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + BOOSTS_ENTRIES_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == RESOURCE_OFFERS_DATA );
		if ( _loader != null ) {
			ResourcesOffersDataEntries	_config	= _loader.LoadedObject as ResourcesOffersDataEntries;
			foreach( ResourcesOffersDataEntriesData _data in _config.dataArray ) {
				_resourceOffersDataMap.Add( _data.Offerid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + RESOURCE_OFFERS_DATA );



		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_SCHEDULE_DATA );
		if ( _loader != null ) {
			EventScheduleDataEntries	_config	= _loader.LoadedObject as EventScheduleDataEntries;
			foreach( EventScheduleDataEntriesData _data in _config.dataArray ) {
				// Keyed by the schedule row's Id. The other event tables group by Eventid, which
				// is a separate column.
				_eventScheduleDataMap.Add( _data.Id, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_EVENT_SCHEDULE_DATA );

		
		// No error is logged here when this asset is absent; the narrative map simply keeps only
		// the base entries.
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_NARRATIVES_DATA );
		if ( _loader != null ) {
			// The event rows have their own type and are turned into NarrativeDataEntriesData, so
			// readers of NarrativeDataMap see one row type whichever table a narrative came from.
			EventNarrativeDataEntries	_config	= _loader.LoadedObject as EventNarrativeDataEntries;
			foreach( EventNarrativeDataEntriesData _data in _config.dataArray ) {
				// Event narratives are written with the indexer, not Add. An event entry whose
				// Entryid matches a base narrative replaces it instead of throwing. This must stay
				// after the NARRATIVE_DATA_CONFIG parsing above or the base rows would overwrite
				// it. Only the fields listed here are copied; every other field of the new entry
				// keeps its default.
				_narrativeDataMap[_data.Entryid]	= new NarrativeDataEntriesData() {
					Entryid					= _data.Entryid
					, Screentext			= _data.Screentext
					, NARRATIVECHARACTERS	= _data.NARRATIVECHARACTERS
					, NARRATIVECHARACTERMOOD= _data.NARRATIVECHARACTERMOOD
					, NARRATIVEBACKGOUNDTYPE= _data.NARRATIVEBACKGOUNDTYPE
					, NARRATIVESCENEDIRECTION= _data.NARRATIVESCENEDIRECTION
					, AUDIOEVENTSTYPE		= _data.AUDIOEVENTSTYPE
				};
			}
		}
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_REWARDS_BY_TIER_DATA );
		if ( _loader != null ) {
			EventRewardsByTierDataEntries	_config	= _loader.LoadedObject as EventRewardsByTierDataEntries;
			foreach( EventRewardsByTierDataEntriesData _data in _config.dataArray ) {
				// Rewards are grouped per event: event id, then tier row id. The same Id may
				// appear under different events, but a repeat within one event throws on the inner
				// Add.
				if( !_eventRewardsByTierDataMap.ContainsKey( _data.Eventid ) ) {
					// The inner dictionary is created when the first row of each event appears, so
					// the outer map holds only events that have at least one reward row.
					_eventRewardsByTierDataMap.Add( _data.Eventid, new Dictionary<string, EventRewardsByTierDataEntriesData>() );
				}
				// Inner keys are the row Id. Two events may share an Id without conflict.
				_eventRewardsByTierDataMap[_data.Eventid].Add( _data.Id, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_EVENT_REWARDS_BY_TIER_DATA );


		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_DEPARTMENTS_DATA );
		if ( _loader != null ) {
			EventDepartmentDataEntries	_config	= _loader.LoadedObject as EventDepartmentDataEntries;
			foreach( EventDepartmentDataEntriesData _data in _config.dataArray ) {
				// Three levels: event id, then Id, then a list. Rows sharing both ids are appended
				// in table order, so repeats are allowed here. No error is logged when this asset
				// is absent.
				if( !_eventDepartmentsDataMap.ContainsKey( _data.Eventid ) ) {
					_eventDepartmentsDataMap.Add( _data.Eventid, new Dictionary<string, List<EventDepartmentDataEntriesData>>() );
				}
				// The middle list is created on the first row for a given event and Id pair.
				if( !_eventDepartmentsDataMap[_data.Eventid].ContainsKey( _data.Id ) ) {
					_eventDepartmentsDataMap[_data.Eventid].Add( _data.Id, new List<EventDepartmentDataEntriesData>() );
				}
				// Append never throws on repeats, which is why this table accepts several rows per
				// pair.
				_eventDepartmentsDataMap[_data.Eventid][_data.Id].Add( _data );
			}
		}
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_MISSIONS_DATA );
		if ( _loader != null ) {
			EventMissionDataEntries	_config	= _loader.LoadedObject as EventMissionDataEntries;
			foreach( EventMissionDataEntriesData _data in _config.dataArray ) {
				// Event missions are grouped per event and keyed by Entryid inside it; a repeated
				// Entryid within one event throws.
				if( !_eventMissionDataMap.ContainsKey( _data.Eventid ) ) {
					_eventMissionDataMap.Add( _data.Eventid, new Dictionary<string, EventMissionDataEntriesData>() );
				}
				// The inner Add uses Entryid. Rows from different events are kept apart by the
				// outer key.
				_eventMissionDataMap[_data.Eventid].Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_EVENT_MISSIONS_DATA );
		
		
		_loader	= _inProgressOperations.Find( x => x.LoadedObjectName == MISSION_EVENT_CONDITION_DATA );
		if ( _loader != null ) {
			EventConditionDataEntries	_config	= _loader.LoadedObject as EventConditionDataEntries;
			foreach( EventConditionDataEntriesData _data in _config.dataArray ) {
				// Flat map keyed by Entryid, so unlike event missions a condition id repeated
				// under two events throws.
				_eventConditionDataMap.Add( _data.Entryid, _data );
			}
		} else
			GameLog.LogError( "Data Postprocess error for bundle: " + MISSION_EVENT_CONDITION_DATA );

		// Both caches read maps filled above, so they must run after the audio configuration and
		// staff training tables are parsed.
		CacheAudioData();
		// The per-rank training tables are built before the second wave starts, so they exist
		// while assets are still downloading, even though IsDataReady is still false.
		cacheTrainingData();
		yield return new WaitForEndOfFrame();

		// The second wave is switched on only after all tables are parsed and the follow-up assets
		// are queued; the offer image below is added after the switch.
		Singleton<AssetBundleManager>.Instance.DownloadingState	= AbDownloadingState.StartAllAssets;

		// Step 1 time covers the first wave plus all parsing. Reset followed by Start is used
		// because Stopwatch.Restart is not available in the .NET 3.5 profile.
		Singleton<AnalyticsManager>.Instance.GeneralLoadDownloadSteps( "Finished Download Step 1", watcherDownloadStep.Elapsed );
		watcherDownloadStep.Reset();
		watcherDownloadStep.Start();
		
		// Only one offer image is prefetched: the first IAP offer, in dictionary enumeration
		// order, whose Offerimagebundle is not "None". Nothing is queued when every offer uses
		// "None" or the table is empty.
		StoreOfferCurrencyIAPEntriesData offerData = _storeOfferCurrencyIAPEntriesDataMap.Values.Where( x => ( x.Offerimagebundle != "None" ) ).FirstOrDefault();
		// FirstOrDefault returns null when no offer qualifies, and this check then skips queueing
		// the image.
		if ( offerData != null ) {
			AddPostProcessLoading( offerData.Offerimagename, offerData.Offerimagebundle );
		}

		// The wait enumerates the second-wave list, including the offer image queued just above,
		// and empties it at the end.
		yield return StartCoroutine( WaitForPostDownloadsDone() );

		yield return new WaitForEndOfFrame();

		// As after the first wave, this also waits for downloads the bundle manager started on its
		// own, not only those queued here.
		while( Singleton<AssetBundleManager>.Instance.IsAnyDownloadRunning() )
			yield return null;

		// Finish is set only after both the queued operations and the manager's own downloads have
		// stopped.
		Singleton<AssetBundleManager>.Instance.DownloadingState = AbDownloadingState.Finish;
		// Step 2 time covers only the second wave, from the state switch to the end of the
		// downloads.
		Singleton<AnalyticsManager>.Instance.GeneralLoadDownloadSteps( "Finished Download Step 2", watcherDownloadStep.Elapsed );
		watcherDownloadStep.Reset();
		watcherDownloadStep.Start();
		
		// The total time includes both waves and all parsing.
		watcher.Stop();
		// The total elapsed time is logged at warning level, after both waves and all parsing are
		// done.
		GameLog.LogWarning("DataManager downloading and postProcess time elapsed: " + watcher.Elapsed);

		// Runs after the last read of any loader's LoadedObject in this routine.
		RemoveAllAsyncLoaderComponents();

		// Set last so that every map, cache and download is complete when it reads true.
		_isDataReady = true;
	}

	// Here we cache typed audio data
	private void CacheAudioData(){
		// ToDictionary builds new dictionaries that replace the ones from the field initializers.
		// A reference fetched through SfxFor* before this runs keeps the old empty instance. An
		// audio entry whose area is none of these four ends up in none of the area maps.
		_sfxForAllScenes 	= _audioConfigDataMap.Where ( pair => pair.Value.AUDIOEVENTAREATYPE == AudioEventAreaType.COMMON ).ToDictionary ( p => p.Key, p => p.Value );
		// Each filter keeps the keys of the source map, so ToDictionary cannot meet a repeated
		// key. An audio entry has a single area, so it lands in at most one of the four maps.
		_sfxForHospital	 	= _audioConfigDataMap.Where ( pair => pair.Value.AUDIOEVENTAREATYPE == AudioEventAreaType.HOSPITAL ).ToDictionary ( p => p.Key, p => p.Value );
		_sfxForSurgery	 	= _audioConfigDataMap.Where ( pair => pair.Value.AUDIOEVENTAREATYPE == AudioEventAreaType.SURGERY ).ToDictionary ( p => p.Key, p => p.Value );
		_sfxForNarrative	= _audioConfigDataMap.Where ( pair => pair.Value.AUDIOEVENTAREATYPE == AudioEventAreaType.NARRATIVE ).ToDictionary ( p => p.Key, p => p.Value );
	}

	// Here we cache training data by staff rank
	private void cacheTrainingData(){

		// Builds the three per-rank tables. Every TrainingItemTypes value except the Max sentinel
		// gets a key in all three, even with an empty list, so TryGetValue on them succeeds and
		// can return Count 0. Rows whose STAFFRANK is not NONE, SILVER or GOLD land in none of the
		// lists. Because Add is used, running this a second time throws on the first key.
		foreach (TrainingItemTypes trainingType in Enum.GetValues(typeof(TrainingItemTypes))) {
			// Max is skipped, so it never becomes a key in the per-rank tables and a lookup with
			// it finds no list.
			if (trainingType == TrainingItemTypes.Max) {
				continue;
			}

			// Fresh lists are made for each training type, so the three tables never share a list
			// instance.
			var noneStaffRankTrainingData = new List<StaffTrainingConfigEntriesData> ();
			var silverStaffRankTrainingData = new List<StaffTrainingConfigEntriesData> ();
			var goldStaffRankTrainingData = new List<StaffTrainingConfigEntriesData> ();

			// A row's position in its list is treated as its level: index 0 is level 1, as read by
			// getTrainingStatBoostForLevel and the level walk above. That order is the enumeration
			// order of _staffTrainingConfigDataMap.Values.
			foreach (StaffTrainingConfigEntriesData data in _staffTrainingConfigDataMap.Values.Where ( x => (x.TRAININGITEMTYPES == trainingType)  )) {
				// Each row goes into at most one list, chosen by its rank; the if chain stops at
				// the first match.
				if (data.STAFFRANK == StaffRank.NONE) {
					noneStaffRankTrainingData.Add (data);
				} else if (data.STAFFRANK == StaffRank.SILVER) {
					silverStaffRankTrainingData.Add (data);
				} else if (data.STAFFRANK == StaffRank.GOLD) {
					goldStaffRankTrainingData.Add (data);
				}
			}

			// Even a type with no matching rows gets its empty list, which is how
			// getMaxLevelForRankAndTrainingStat returns 0 for it.
			_staffTrainingConfigNone.Add (trainingType, noneStaffRankTrainingData);
			_staffTrainingConfigSilver.Add (trainingType, silverStaffRankTrainingData);
			_staffTrainingConfigGold.Add (trainingType, goldStaffRankTrainingData);
		}
	}

	/// <summary>
	/// Returns the live per-rank table, not a copy. Any rank value other than NONE, SILVER or GOLD
	/// gives null.
	/// </summary>
	public Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>> getTrainingDataForStaffRank(StaffRank staffRank){
		// Maps each of the three ranks to the table built by cacheTrainingData for it.
		switch (staffRank) {
		case StaffRank.NONE:
			return _staffTrainingConfigNone;
		case StaffRank.SILVER:
			return _staffTrainingConfigSilver;
		case StaffRank.GOLD:
			return _staffTrainingConfigGold;
		}

		// Reached for any rank the switch does not name, so callers that index the result must
		// pass one of those three ranks.
		return null;
	}

	/// <summary>
	/// The max level is the number of rows for that rank and stat, and 0 when the stat has no
	/// entry.
	/// </summary>
	public int getMaxLevelForRankAndTrainingStat(StaffRank staffRank, TrainingItemTypes trainingStat){
		// Relies on staffRank being NONE, SILVER or GOLD, the only ranks for which
		// getTrainingDataForStaffRank returns a table.
		Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>> dict = 
			getTrainingDataForStaffRank (staffRank);

		List<StaffTrainingConfigEntriesData> stats = new List<StaffTrainingConfigEntriesData> ();
		if (dict.TryGetValue (trainingStat, out stats)) {
			// The list's length is the level count, because each row stands for one level. Three
			// rows give max level 3.
			return stats.Count;
		}
		return 0;
	}

	/// <summary>
	/// Works out the trained level of one stat from the points spent on it. Each row of the rank's
	/// list is one level, and a row counts when its Pointsrequired fits in the points still left.
	/// The loop keeps going after a row it cannot pay for. Example with rows [100, 200, 300] and
	/// 350 points: level 1 leaves 250, level 2 leaves 50, and 300 does not fit. The result is 2,
	/// pointsRemainingForNextLevel is 50 and pointsUntilNextLevel is 300.
	/// </summary>
	public int getCurrentTrainingStatLevelByStaffType(StaffDataEntriesData staffDataEntry, 
		TrainingItemTypes trainingStat, 
		float currentStatPoints, out float pointsRemainingForNextLevel, out float pointsUntilNextLevel){
		int toReturn = 0;
		// Starts with every point unspent. Each level paid for below takes its cost away from this
		// value.
		pointsRemainingForNextLevel = currentStatPoints;
		// Stays 0 when the stat has no rows. Otherwise the loop overwrites it on each pass.
		pointsUntilNextLevel = 0;

		Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>> dict = 
			Singleton<DataManager>.Instance.getTrainingDataForStaffRank (staffDataEntry.STAFFRANK);

		// When the stat has no list, the out values stay at their start values: all points
		// remaining, 0 until next, and level 0.
		List<StaffTrainingConfigEntriesData> stats = null;
		if (dict.TryGetValue (trainingStat, out stats)) {
			for (int i = 0; i < stats.Count; i++) {
				// The comparison is less than or equal, so an exact payment counts: 100 points
				// against a first row of 100 reach level 1 with 0 left. Rows [300, 100] with 150
				// points skip the first and pay the second, giving level 1 with 50 left.
				if (stats [i].Pointsrequired <= pointsRemainingForNextLevel) {
					toReturn++;
					// The remaining points shrink only for rows actually paid, so later rows are
					// tested against what is left.
					pointsRemainingForNextLevel -= stats [i].Pointsrequired;
				}
				// not max
				if (toReturn < stats.Count) {
					// This is only written while a next row exists. With rows [100, 200, 300] and
					// 600 points every row is paid, the result is 3, 0 points remain, and
					// pointsUntilNextLevel keeps 300, the value from the last pass that had a next
					// level.
					pointsUntilNextLevel = stats [toReturn].Pointsrequired;
				}
			}
		}
		// The returned level is the count of rows paid, not the index of the last one paid.
		return toReturn;
	}


	/// <summary>
	/// Sums Pointsrequired over every level of the stat. Rows [100, 200, 300] give 600, and a stat
	/// with no list gives 0.
	/// </summary>
	public int getTotalPointsForMaxStaffTrainingStat(StaffRank staffRank, TrainingItemTypes trainingStat){
		int toReturn = 0;
		Dictionary<TrainingItemTypes,List<StaffTrainingConfigEntriesData>> dict = 
			Singleton<DataManager>.Instance.getTrainingDataForStaffRank (staffRank);
		
		List<StaffTrainingConfigEntriesData> stats = null;
		if (dict.TryGetValue (trainingStat, out stats)) {

			// The count is read once into total before the loop starts.
			for (int i = 0, total = stats.Count; i < total; i++) {
				toReturn += stats[i].Pointsrequired;
			}
		}

		return toReturn;
	}

	public PlayerRankView.PlayerRankAndLevel GetMaxPlayerRankAndLevel() {
		// Adding a 0 to the key set keeps Max from throwing InvalidOperationException on an empty
		// map. With no rows, or only negative keys, the result is 0.
		int maxRequiredPlayerLevel = PlayerLevelDataMap.Keys.Concat(new int[] { 0 }).Max();
		// Same guard as for levels: an empty rank table gives rank 0.
		int maxRequiredPlayerRank = PlayerRankDataMap.Keys.Concat(new int[] { 0 }).Max();

		// Level and Rank are filled with the two maximums worked out above.
		PlayerRankView.PlayerRankAndLevel res = new PlayerRankView.PlayerRankAndLevel () {
			Level = maxRequiredPlayerLevel,
			Rank = maxRequiredPlayerRank
		};
		// A new value is built on each call, so callers do not share one instance.
		return res;
	}

	/// <summary>
	/// Builds the name as base, then language code, then suffix, then ".mp4". Base "ep01_", code X
	/// and suffix "_b" give "ep01_X_b.mp4". An unknown id returns an empty string, not null.
	/// </summary>
	public string GetVideofilenameFromMovieEpisodeId( string movieEpisodeID ) {
		// Starts as an empty string so that a failed lookup returns "" rather than null.
		string res = string.Empty;
		MovieEpisodesDataEntriesData movieData = null;

		// An unknown or null-free missing id leaves res as the empty string. No exception is
		// thrown for a missing episode.
		if( MovieEpisodesDataMap.TryGetValue( movieEpisodeID, out movieData ) == true ) {
			// The parts are joined in this fixed order. Neither the base nor the suffix is
			// checked, so an empty column simply adds nothing.
			res = movieData.Filenamebase + VideoDownloadManager.GetLanguageFilenameCode( false ) + movieData.Filenameendsuffix + ".mp4"; 
		}

		return res;
	}

	/// <summary>
	/// Same as the episode version but with no suffix: base, then language code, then ".mp4". An
	/// unknown id gives an empty string.
	/// </summary>
	public string GetVideofilenameFromMovieEpisodeSnippetId( string movieEpisodeSnippetID ) {
		string res = string.Empty;
		MovieEpisodeSnippetsDataEntriesData snippetData = null;
		
		if( MovieEpisodesSnippetsDataMap.TryGetValue( movieEpisodeSnippetID, out snippetData ) == true ) {
			// Snippet rows have no suffix column in use here, so only the base and the language
			// code come before the extension.
			res = snippetData.Filenamebase + VideoDownloadManager.GetLanguageFilenameCode( false ) + ".mp4"; 
		}
		
		return res;
	}

	/// <summary>
	/// Level is 1-based and reads stats[level - 1]. Level 0 or below, an unknown StaffTypeID or a
	/// stat with no list all give 0. A level above getMaxLevelForRankAndTrainingStat makes the list
	/// indexer throw ArgumentOutOfRangeException.
	/// </summary>
	public float getTrainingStatBoostForLevel(string StaffTypeID, TrainingItemTypes trainingStat, int level){
		// Starts at 0 and stays 0 unless both lookups succeed and the level is positive.
		float toReturn = 0;
		StaffDataEntriesData staffDef;
		List<StaffTrainingConfigEntriesData> stats = null;

		// && short-circuits, so the rank table is consulted only after the staff type is found.
		// The staff rank must be NONE, SILVER or GOLD for that table to exist.
		if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue (StaffTypeID, out staffDef) &&
			Singleton<DataManager>.Instance.getTrainingDataForStaffRank (staffDef.STAFFRANK).TryGetValue (trainingStat, out stats)) {

			// Level 0 means no training, and it returns 0 without touching the list.
			if (level > 0){
				// Level 3 reads stats[2], the third row of the rank's list. The boost is that
				// row's own value, not a sum over the lower levels.
				toReturn = stats [level - 1].Boostgiven;
			}
		}
		return toReturn;
	}
	#endregion // Public methods
}
