/*
 * Drives one room slot on the hospital grid. Init reads the room's saved level and staff from the
 * profile, builds the room UI from a prefab and hands the static config to the attached room
 * behaviour. After that the room moves between OnConstruction, Upgrading, EfficiencyIdle, Blocked
 * and Working as timers run out or the player acts, and each move toggles the matching UI groups.
 * Adding or removing staff keeps a running efficiency total (100 per staff with enough energy) and
 * the skill and empathy bonus factors in step with the profile, then recomputes efficiency and
 * saves it. Static helpers read per-level config by logic type, and Init must run before most
 * other members because they use the UI config and data it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Fabric.Crashlytics;

///<summary>
/// Department class. contain room logic, information, construction, and UI management
/// 
/// NOTE: For now a department basically has UI management, Department Specific Logic must be moved somewhere else
///       Although the documentation compare departments and their logic, all the logic is here for now...
/// </summary>
public class DepartmentObjectLogic : MonoBehaviour
{
	/// <summary>
	/// Attached script for department room logic.
	/// Component is initialized with information of current room at the time of room creation
	/// </summary>
	[SerializeField]
	private RoomBehaviourBase _roomBehaviour;
	/// <summary>
	/// The DepartmentType enum for this class. 
	/// Used for identification of departments, using a enum instead of string comparisson since is more optimal
	/// </summary>
	[SerializeField]
	private DepartmentType _departmentType;
	/// <summary>
	/// The department room object at 3D space. each room object has different meshes
	/// </summary>
	[SerializeField]
	private GameObject _departmentRoomObj;
	/// <summary>
	/// The department image button. Is the button anchor for this department
	/// </summary>
	[SerializeField]
	private Image _departmentImageButton;
	/// <summary>
	/// Optional background image; every use is null-checked. Init and deselection hide it, and
	/// while construction selection is on its colour ping-pongs between the start and end
	/// background colours.
	/// </summary>
	[SerializeField]
	private Image _departmentImageButtonBackground;
	/// <summary>
	/// Set as the first step of Init, even for EMPTY slots that return right after, so every slot
	/// can reach its grid index, wing index and the scene controller.
	/// </summary>
	private DepartmentContainerLogic _container;	
	/// <summary>
	/// Lifecycle state. Init sets it to EfficiencyIdle, or to WaitingApproval for an expansion
	/// floor that is not under construction. Later the Set...State methods, the timer-finish
	/// callbacks, StartWorkingCycle and CancelRoomUpgrading change it.
	/// </summary>
	private DepartmentState _state;

	/// <summary>
	/// Static config row for this department type, looked up in RoomsTypeDataMap during Init. If
	/// the row is missing it stays null and Init stops before loading the profile, setting the
	/// state or initializing the behaviour.
	/// </summary>
	private DepartmentDataEntriesData _departmentData;

	/// <summary>
	/// Init overwrites the alpha of this colour with _selectionInitialAlpha, so only its RGB values
	/// set in the inspector take effect.
	/// </summary>
	[SerializeField]
	private Color _selectionColor = Color.green;
	/// <summary>
	/// The button starts pulsing from this alpha and the LeanTween alpha tween ping-pongs it toward
	/// _selectionEndingAlpha.
	/// </summary>
	[SerializeField]
	private float _selectionInitialAlpha = 0.3f;	
	[SerializeField]
	private float _selectionEndingAlpha = 0.75f;
	/// <summary>
	/// Length in seconds of one leg of the alpha ping-pong. With 0.5 the button fades up in 0.5 s
	/// and back down in 0.5 s, a full pulse of 1 s.
	/// </summary>
	[SerializeField]
	private float _selectionPulseCycle = 0.5f;
	/// <summary>
	/// The border room object
	/// </summary>
	[SerializeField]
	private GameObject _selectionBorder;

	/// <summary>
	/// Construction selection: while an empty or covered slot is offered for building, these
	/// objects are shown, the meshes are retextured and the button pulses.
	/// </summary>
	[Header("Construction Selection routine properties")]
	[SerializeField]
	private GameObject[] _selectionObjectsToEnable;
	[SerializeField]
	private Color _selectionBackgroundStartColor = Color.green;
	[SerializeField]
	private Color _selectionBackgroundEndColor = Color.green;
	/// <summary>
	/// Put on every mesh in _meshesToUpdateOnSelection while selection mode is on. The default
	/// texture read in Init is put back when it turns off.
	/// </summary>
	[SerializeField]
	private Texture _selectionTexture;
	/// <summary>
	/// Turning selection on sets the texture through material and turning it off sets it through
	/// sharedMaterial. Only element 0 is read for the default texture, so every mesh gets that one
	/// texture back.
	/// </summary>
	[SerializeField]
	private MeshRenderer[] _meshesToUpdateOnSelection;

	/// <summary>
	/// LeanTween handles for the two ping-pong tweens, kept so that turning selection off can
	/// cancel them by id. They are null whenever no tween runs.
	/// </summary>
	private LTDescr _selectionLeanTweenDesc;
	private LTDescr _selectioBackgroundColorLeanTweenDesc;
	/// <summary>
	/// Main texture of the first selection mesh, captured in Init and restored on every mesh when
	/// selection turns off. It stays null if the mesh array is empty.
	/// </summary>
	private Texture _departmentDefaultTexture;
	/// <summary>
	/// Lets ToggleSelectionForConstructionLogic return early when asked for the mode it is already
	/// in, so tweens are never started twice.
	/// </summary>
	private bool _selectionModeEnabled;
	/// <summary>
	/// Mission id read from general data in Init. canDoAttentionOrStatusClickLogic returns true
	/// only once MissionManager reports this mission as Killed.
	/// </summary>
	private string _missionToEnableDeptDiagnosticButton = string.Empty;
	/// <summary>
	/// Mission id read from general data in Init. Once this mission is Killed, canShowAllAlerts is
	/// true, which turns on status icons and warnings other than staff efficiency and research.
	/// </summary>
	private string _missionToShowAllAlerts;

	[Header("Room UI references")]
	[SerializeField]
	private CanvasGroup _roomUiCanvasGroup;
	[SerializeField]
	private GameObject _roomUiPrefab;
	/// <summary>
	/// Component on the room UI instance that Init creates from _roomUiPrefab. Most UI work in this
	/// class goes through it, so it has to exist before state or staff methods run.
	/// </summary>
	private DepartmentUiConfig _uiConfig;
	/// <summary>
	/// The same object as _uiConfig cast to the floor subtype. It is set only for EXPANSION_FLOOR
	/// rooms.
	/// </summary>
	private HospitalFloorUiConfig _floorUiConfig;
	/// <summary>
	/// Warning passed to the last SetBlockedState call, with Max meaning none.
	/// GetLastDiagnosticWarning returns it only while the state is still Blocked.
	/// </summary>
	RoomDiagnosticWarning _lastBlockedStateType = RoomDiagnosticWarning.Max;
	/// <summary>
	/// Status last recorded by SetIconForStatus, with Max meaning the status icon is hidden. While
	/// it is StaffEfficiency or StaffEnergy, capacity icons are held back, and while it is
	/// Function, CanShowIconForStatus refuses any new status.
	/// </summary>
	RoomDiagnosticWarning _lastStatusStateType =  RoomDiagnosticWarning.Max;
	[Tooltip("Icon to show as efficiency warning icon depends on the type of staff required by department.")]
	[SerializeField]
	private Sprite _warningStaffEfficiencyTexture;

	[Header("Construction References")]
	[SerializeField]
	private Transform _constructionContainer;
	/// <summary>
	/// Scaffolding object passed into Init and reparented under _constructionContainer.
	/// SetRoomConstructionAsFinished destroys it, clears this field and clears the on-construction
	/// mark on the scene controller.
	/// </summary>
	private GameObject _constructionObject;
	/// <summary>
	/// Gets the room behaviour.
	/// </summary>
	/// <value>The room behaviour.</value>
	public RoomBehaviourBase					RoomBehaviour						{ get { return _roomBehaviour; } }
	
	/// <summary>
	/// Gets the type of the department.
	/// </summary>
	/// <value>The type of the department.</value>
	public DepartmentType						DepartmentType						{ get { return _departmentType; } }
	/// <summary>
	/// Gets the department room object. For department room, 3D space
	/// </summary>
	/// <value>The department room object.</value>
	public GameObject							DepartmentRoomObj					{ get { return _departmentRoomObj; } }

	/// <summary>
	/// Gets the department image.
	/// </summary>
	/// <value>The department image.</value>
	public Image								DepartmentImageButton				{ get { return _departmentImageButton; } }

	/// <summary>
	/// Gets the container.
	/// </summary>
	/// <value>The container.</value>
	public DepartmentContainerLogic				Container							{ get { return _container; } }
	/// <summary>
	/// Gets the state.
	/// </summary>
	/// <value>The state.</value>
	public DepartmentState						State								{ get { return _state; } }													
	/// <summary>
	/// Gets the UI config.
	/// </summary>
	/// <value>The UI config.</value>
	public DepartmentUiConfig					UiConfig							{ get { return _uiConfig; } }
	/// <summary>
	/// Needs _uiConfig from Init. Particles for this room are emitted from the transform of its
	/// active UI group.
	/// </summary>
	public Transform							UIParticlesSource					{ get { return _uiConfig.roomUiActiveGroup.transform; } }

	[Header("Population Logic")]
	[SerializeField]
	private DepartmentPopulationLogic			_populationLogicHandler;
	/// <summary>
	/// Gets the population logic handler.
	/// </summary>
	/// <value>The population logic handler.</value>
	public DepartmentPopulationLogic			PopulationLogicHandler				{ get { return _populationLogicHandler; } }


	/// <summary>
	/// Average staff efficiency as a whole percentage: _charTotalEfficiency divided by the staff
	/// slots for the current level, then floored. Research departments always get 0.
	/// </summary>
	private float								_currentStaffEfficiency;
	public float								CurrentStaffEfficiency				{ get { return _currentStaffEfficiency; } }

	/// <summary>
	/// Saved profile entry for this room, fetched by wing index and room number. It is null when
	/// the profile has no entry.
	/// </summary>
	private ProfileDepartmentData				_profileDepartmentData;
	public ProfileDepartmentData				ProfileDepartmentData				{ get { return _profileDepartmentData; } }


	/// <summary>
	/// Gets the current character number.
	/// </summary>
	/// <value>The current character number.</value>
	public int									CurrentCharacterNumber				{ get { return _currentCharactersNumber; } }
	/// <summary>
	/// Gets the current level.
	/// </summary>
	/// <value>The current level.</value>
	public int									CurrentLevel						{ get { return _currentLevel; } }

	/// <summary>
	/// Adds 100 for each assigned staff member whose energy covers this room's consumption. With
	/// three slots and two rested staff the total is 200, which CalculateCurrentEfficiency turns
	/// into 200 / 3 = 66.67, floored to 66.
	/// </summary>
	private float								_charTotalEfficiency;

	/// <summary>
	/// Set from _profileDepartmentData.StaffData.Count when the profile is loaded and after every
	/// add or remove, so it tracks the saved list.
	/// </summary>
	private int									_currentCharactersNumber;

	/// <summary>
	/// Room level, starting at 1. The static config lookups read their per-level arrays at level-1,
	/// so level 1 reads element 0.
	/// </summary>
	private int									_currentLevel;

	/// <summary>
	/// Sum of the skill boosts of the assigned staff, rounded to three decimals and never below
	/// zero. updateCurrentStaffStatsBonusFactor keeps it current.
	/// </summary>
	private float								_currentStaffSkillBonusFactor;
	public float								CurrentStaffSkillBonusFactor		{ get { return _currentStaffSkillBonusFactor; } }
	/// <summary>
	/// Sum of the empathy boosts of the assigned staff. GetIdealWorkingCycleTime can shorten the
	/// cycle time by this fraction.
	/// </summary>
	private float								_currentStaffEmpathyBonusFactor;
	public float								CurrentStaffEmpathyBonusFactor		{ get { return _currentStaffEmpathyBonusFactor; } }

	/// <summary>
	/// Fetched only for COVERED rooms in Init. ToggleConstructionSelectConfirmation forwards its
	/// calls to it.
	/// </summary>
	private DepartmentConstructionSelection		_deptConstructionConfirmSelection;
	/// <summary>
	/// Init the specified container, attached script for this component
	/// </summary>
	/// <param name="container">Department Container.</param>
	/// <param name="isNewRoom">If set to <c>true</c> is new room.</param>
	/// <param name="isOnContruction">If set to <c>true</c> is on contruction.</param>
	public void Init( DepartmentContainerLogic container, bool isNewRoom, bool isOnContruction, GameObject constructionObject = null )
	{
		_container = container;		
		// EMPTY slots keep only the container reference. They get no UI, data, state, behaviour or
		// staff setup.
		if( _departmentType == DepartmentType.EMPTY )
		{
			return;
		}

		if( _departmentType == DepartmentType.COVERED )
		{
			_deptConstructionConfirmSelection = GetComponent<DepartmentConstructionSelection>();

			if( _deptConstructionConfirmSelection != null )
			{
				_deptConstructionConfirmSelection.Init( _container );
			}
			else
			{
				GameLog.LogError( "A department of type covered has no DepartmentConstructionSelection component attached! " );
			}

			// The floor is derived from the grid index. Only covers on floor 3 and above are
			// checked for seasonal decoration.
			int floor = DepartmentGridLogic.GetFloorFromGrid( _container.GridIndex );

			if( floor >= 3 )
			{
				// check if is a decorated department
				Singleton<SeasonalDecorationsManager>.Instance.checkForDepartmentCoverDecoration( _departmentRoomObj.transform );
			}
		}

		// If a general data key is missing, the first mission id keeps its empty default and the
		// second stays null.
		GeneralDataData missionToEnableBtn;
		if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(GeneralDataEntriesId.MissionToEnableDepartmentDiagnosticButton, out missionToEnableBtn))
			_missionToEnableDeptDiagnosticButton = missionToEnableBtn.Stringvalue;

		GeneralDataData missionToShowAll;
		if( Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue( GeneralDataEntriesId.MissionToActiveAllAlerts, out missionToShowAll ) )
		{
			_missionToShowAllAlerts = missionToShowAll.Stringvalue;
		}

		// The button starts fully transparent and the selection colour gets its starting alpha, so
		// turning selection on pulses from that alpha.
		Color buttonColor = _departmentImageButton.color;
		buttonColor.a = 0f;
		_departmentImageButton.color = buttonColor;
		_selectionColor.a = _selectionInitialAlpha;
		if( _departmentImageButtonBackground != null )
		{			
			_departmentImageButtonBackground.gameObject.SetActive( false );			
			Color backgroundStartColor = _selectionBackgroundStartColor;
			backgroundStartColor.a = 0f;
			_departmentImageButtonBackground.color = backgroundStartColor;
		}

		if(_meshesToUpdateOnSelection.Length > 0 )
		{
			_departmentDefaultTexture = _meshesToUpdateOnSelection[ 0 ].sharedMaterial.mainTexture;
		}
		// Selection-only objects and the border start hidden. ToggleSelectionForConstructionLogic
		// and SetRoomAsSelected show them later.
		for( int i = 0; i < _selectionObjectsToEnable.Length; i++ )
		{
			_selectionObjectsToEnable[ i ].SetActive( false );
		}
		if( _selectionBorder != null )
		{
			_selectionBorder.SetActive( false );
		}
			

		// The room UI is parented to the canvas group with worldPositionStays false, then its
		// position and scale are reset so it sits at the canvas origin. Later steps of Init use
		// _uiConfig without a check, so a non-EMPTY room needs this prefab.
		if( _roomUiPrefab != null )
		{
			GameObject roomUiObject = GameObject.Instantiate( _roomUiPrefab );
			roomUiObject.transform.SetParent( _roomUiCanvasGroup.transform, false );
			roomUiObject.transform.localPosition = Vector3.zero;
			roomUiObject.transform.localScale 	 = Vector3.one;

			_uiConfig = roomUiObject.GetComponent<DepartmentUiConfig>();
            _uiConfig.DepartmentObjectLogic = this;
			// New rooms show the building group and existing rooms show the active group. Warning,
			// status, cycle, passive mission, edit and collected groups all start hidden until a
			// state change shows them.
			if( _departmentType != DepartmentType.EXPANSION_FLOOR )
			{
				_uiConfig.roomUiBuildingGroup.SetActive( isNewRoom );
				_uiConfig.roomUiActiveGroup.SetActive( !isNewRoom );
				_uiConfig.roomUiWarningGroup.SetActive( false );		
				_uiConfig.roomUiStatusGroup.SetActive ( false );
				_uiConfig.roomUiCycleGroup.SetActive( false );		
				_uiConfig.roomPassiveMissionGroup.gameObject.SetActive( false );
				_uiConfig.roomEditGroup.SetActive( false );
				_uiConfig.roomUiActiveCollectedGroup.SetActive(false);	
				SetIconForCycle();
			}
			else
			{
				// Expansion floors use the floor UI subtype. Their active button calls
				// ShowFloorPrerequisitesScene on the behaviour cast to ExpansionFloorRoom.
				_floorUiConfig =  _uiConfig as HospitalFloorUiConfig;
				_floorUiConfig.roomUiActiveGroup.SetActive( !isNewRoom );
				_floorUiConfig.roomUiBuildingGroup.SetActive( isNewRoom );
				_floorUiConfig.roomUiWarningGroup.SetActive( false );		
				_floorUiConfig.roomUiStatusGroup.SetActive ( false );
				_floorUiConfig.roomUiCycleGroup.SetActive( false );	
				_floorUiConfig.UpdateStaticValues();
				var btn = _uiConfig.roomUiActiveGroup.GetComponentInChildren<SingleTouchButton>(true);
				btn.onClick.AddListener(()=>{
					(_roomBehaviour as ExpansionFloorRoom).ShowFloorPrerequisitesScene();
				});
			}
			
		}
			
		// Without a config row, Init skips the profile load, the state, the behaviour init, the
		// staff icons and the boost hookup.
		if( !Singleton<DataManager>.Instance.RoomsTypeDataMap.TryGetValue( _departmentType, out _departmentData ) )
		{
			GameLog.LogError("Data content for room type " + _departmentType.ToString() +" doesn't exist!");
			return;
		}

		// Rooms with a logic type load level and staff from the profile, compute efficiency and
		// save it straight back, so the profile holds the same efficiency as the live room.
		if( _departmentData.DEPARTMENTLOGICTYPE != DepartmentLogicType.None )
		{
			GetCurrentLevelAndStaffFromProfile();

			CalculateCurrentEfficiency();

			if( _profileDepartmentData != null )
			{
				Singleton<ProfileManager>.Instance.UpdateDepartmentEfficiency( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, (int)_currentStaffEfficiency );
			}
		}

		if( _populationLogicHandler != null )
		{
			_populationLogicHandler.Init( _container.GridLogic.SceneController );
		}
		// An expansion floor that is not under construction waits for approval instead of idling.
		_state = DepartmentState.EfficiencyIdle;
		if( _departmentType == DepartmentType.EXPANSION_FLOOR && !isOnContruction )
		{
			_state = DepartmentState.WaitingApproval;
		}
		if( _roomBehaviour != null )
		{
			// The behaviour receives the efficiency computed above. For logic type None that step
			// is skipped and the field still holds its default.
			_roomBehaviour.Init( this, _departmentData, _currentStaffEfficiency, _currentLevel, _uiConfig);
		}

		// Resumes saved timers for rooms that are not under construction. An upgrade still running
		// restarts its countdown and an expired one completes now. With no upgrade, a saved
		// construction start time means construction has ended and is completed now.
		if( _profileDepartmentData != null && !isOnContruction )
		{
			if( _profileDepartmentData.UpgradeStartTime > 0 )
			{
				float upgradeDelay    = getUpgradeDelay( _departmentData, _currentLevel );
				System.DateTime upgradeStartDate  	=  System.DateTime.FromFileTimeUtc( _profileDepartmentData.UpgradeStartTime );

				// Example: an upgrade started at 10:00 with a 3600 s delay. Loading at 10:30
				// resumes the upgrading state with the label counting to 11:00, while loading at
				// 11:05 finishes the upgrade at once.
				if( upgradeStartDate.AddSeconds( upgradeDelay ) >= Singleton<TimeManager>.Instance.CurrentTime )
				{
					GameLog.Log("Room " + _container.GridIndex + " -> Upgrade Finish time: " + upgradeStartDate.AddSeconds( upgradeDelay ) + ", now time: " + Singleton<TimeManager>.Instance.CurrentTime );
					_container.GridLogic.SceneController.SetTargetRoomIndexUpgrading( _container.GridIndex );
					SetUpgradingState( false );
				}
				else
				{
					SetRoomUpgradingAsFinished();
				}
			}
			else
			{
				// No upgrade is pending, so the collect UI is hidden until a working cycle shows
				// it again. Expansion floors keep theirs.
				if( _uiConfig.roomUiActiveGroup != null && _departmentType != DepartmentType.EXPANSION_FLOOR )
				{
					_uiConfig.roomUiActiveGroup.SetActive( false );
				}
				if( _profileDepartmentData.ConstructionStartTime > 0 )
				{
					SetRoomConstructionAsFinished();
				}
				else
				{
					UpdateCurrentEfficiency();
				}
			}
		}

		// New rooms and rooms under construction enter the construction state only when the UI has
		// a building label timer. Supplied scaffolding is reparented and the room mesh hidden,
		// except for expansion floors, which stay visible.
		if( isNewRoom || isOnContruction )
		{
			if( _uiConfig.buildingLabelTimeLogic != null )
			{
				if( constructionObject != null )
				{
					_constructionObject = constructionObject;
					_constructionObject.transform.SetParent( _constructionContainer );
					_constructionObject.transform.localScale = Vector3.one;

					_departmentRoomObj.SetActive( _departmentType == DepartmentType.EXPANSION_FLOOR );
					_container.GridLogic.SceneController.SetTargetRoomIndexOnConstruction( _container.GridIndex );
				}
				SetOnConstructionState();
			}

		}

		if( _roomBehaviour != null )
		{
			_roomBehaviour.CheckRetuningCondition();
		}

		// Set a game mode component to enforce any necesary logic for implementing the game mode
		if( _departmentType == DepartmentType.COVERED )
		{
			FacadeReflectionLogic facadeLogic = gameObject.GetComponent<FacadeReflectionLogic>();

			if( facadeLogic != null )
			{
				facadeLogic.Init( _container.GridIndex, _container.GridLogic.InputCamera );
				return;
			}
			else
			{
				GameLog.LogError( "Facade room doesn't have a FacadeReflectionLogic component!! Index: " + _container.GridIndex );
			}
		}

		if( null != _uiConfig.efficiencyLogic )
		{
			_uiConfig.efficiencyLogic.Init( _departmentData.DEPARTMENTLOGICTYPE );
		}

		//adjust to load the right ammount of staff, might have trained some staff with 0 efficiency and sent to retainging
		ProfileStaffData profileStaffData = null;
		// Trims the saved staff to the slot count for the current level, removing from the end so
		// lower indices stay valid. With 4 saved staff and 3 slots, only index 3 is removed.
		int staffSlots = getStaffSlots( _departmentData, _currentLevel );
		if( _profileDepartmentData.StaffData != null )
		{
			int charsInDepartment = _profileDepartmentData.StaffData.Count;
			for(int i = charsInDepartment-1; i >= staffSlots; i--)
			{				
				RemoveStaffToDepartment( _profileDepartmentData.StaffData[ i ] );
			}
		}


		// Draws one icon per slot. Filled slots show the staff member's efficiency icon with their
		// rank, and the remaining slots show an empty icon.
		for( int i = 0; i < staffSlots; i++ )
		{
			if( i < _currentCharactersNumber )
			{
				profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( _profileDepartmentData.StaffData[i] );
				//store staffRank for stats
				StaffRank staffRank = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffDataById(profileStaffData.StaffID).STAFFRANK;
				_uiConfig.efficiencyLogic.ShowStaffIcon( i, profileStaffData.GetEfficiencyIconPath(), _container.GetNewAssetLoader(), staffRank );
			}
			else
			{
				_uiConfig.efficiencyLogic.ShowEmptyStaffIcon( i );
			}
		}

		if( _roomBehaviour != null )
		{
			_roomBehaviour.checkForEnergyNotifications();
		}

		if( _uiConfig.editStaffLogic != null )
		{
			_uiConfig.editStaffLogic.init( _departmentData.STAFFCATEGORY, this, _profileDepartmentData, container.GridLogic.SceneController );
		}
		// Runs last and subscribes to boost events; OnDestroy unsubscribes.
		InitializeGameBoostUIForDepartment();
	}

	/// <summary>
	/// Finds the active boost that matters for this department type and highlights the UI at once
	/// if it is still valid, then subscribes to boost start and end events. MRI and every unlisted
	/// type keep a null status, so nothing is highlighted for them.
	/// </summary>
	void InitializeGameBoostUIForDepartment()
	{
		GameBoostStatus boostStatus = null;
		switch( DepartmentType )
		{
		case DepartmentType.AMBULANCE_DEPT:
		case DepartmentType.RECEPTION:
			boostStatus = Singleton<GameBoostsManager>.Instance.GetActiveGameBoostStatusByType( GameBoostType.PatientsGenerator );
			break;
		case DepartmentType.BREAK_ROOM:
			boostStatus = Singleton<GameBoostsManager>.Instance.GetActiveGameBoostStatusByType( GameBoostType.BreakRoomEnergyRegen );
			break;
		case DepartmentType.WARD:
			boostStatus = Singleton<GameBoostsManager>.Instance.GetActiveGameBoostStatusByType( GameBoostType.Beds );
			break;
		case DepartmentType.MRI:
			break;
		}

		if( IsGameBoostValidForDepartment( boostStatus ) )
		{
			if( boostStatus.IsValid )
			{
				UiConfig.HighlightActiveBoost( true, false );
			}
		}

		// Called once from Init. A second call would subscribe the handlers again.
		Singleton<GameBoostsManager>.Instance.OnGameBoostStart += HandleGameBoostStart;
		Singleton<GameBoostsManager>.Instance.OnGameBoostEnd += HandleGameBoostEnd;
	}

	void HandleGameBoostStart( GameBoostStatus boostStatus )
	{
		if( IsGameBoostValidForDepartment( boostStatus ) )
		{
			UiConfig.HighlightActiveBoost( true, true );
		}
	}

	void HandleGameBoostEnd( GameBoostStatus boostStatus )
	{
		if( IsGameBoostValidForDepartment( boostStatus ) )
		{
			UiConfig.HighlightActiveBoost( false, true );
		}
	}

	/// <summary>
	/// Maps department type to the one boost type it reacts to: ambulance and reception to
	/// PatientsGenerator, break room to BreakRoomEnergyRegen, ward to Beds. A null status or any
	/// other department type gives false.
	/// </summary>
	bool IsGameBoostValidForDepartment( GameBoostStatus boostStatus )
	{
		if( boostStatus == null )
		{
			return false;
		}

		switch( _departmentType )
		{
		case DepartmentType.AMBULANCE_DEPT:
		case DepartmentType.RECEPTION:
			return boostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.PatientsGenerator;
		case DepartmentType.BREAK_ROOM:
			return boostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.BreakRoomEnergyRegen;
		case DepartmentType.WARD:
			return boostStatus.boostData.GAMEBOOSTTYPE == GameBoostType.Beds;
		}

		return false;
	}

	/// <summary>
	/// Spawns the visible staff for real rooms only. Placeholder, covered and expansion floor slots
	/// have no population.
	/// </summary>
	public void InitializePopulation()
	{
		if( _departmentType == DepartmentType.EMPTY || _departmentType == DepartmentType.NONE || _departmentType == DepartmentType.COVERED || _departmentType == DepartmentType.EXPANSION_FLOOR )
		{
			return;
		}

		if( _populationLogicHandler != null )
		{
			_populationLogicHandler.ShowAllCurrentStaff( _currentCharactersNumber, _departmentData );
		}
	}
		
	/// <summary>
	/// Gets the required staff category.
	/// </summary>
	/// <returns>The required staff.</returns>
	public StaffCategory GetRequiredStaff()
	{
		return _departmentData.STAFFCATEGORY;
	}

	/// <summary>
	/// Toggles the construction select confirmation buttons.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void ToggleConstructionSelectConfirmation(bool enable)
	{
		_deptConstructionConfirmSelection.ToggleConfirmationButtons( enable );
	}

	/// <summary>
	/// Toggles the selection logic.
	/// </summary>
	/// <param name="activate">If set to <c>true</c> activate.</param>
	public void ToggleSelectionForConstructionLogic(bool activate)
	{
		if( _selectionModeEnabled == activate )
			return;

		_selectionModeEnabled = activate;

		int meshesToUpdateSize = _meshesToUpdateOnSelection.Length;

		if( false == activate )
		{
			Color colorRightAway = Color.white;
			colorRightAway.a = 0f;
			_departmentImageButton.color = colorRightAway;
			if( _departmentImageButtonBackground != null )
			{						
				_departmentImageButtonBackground.gameObject.SetActive( false );	
				_departmentImageButtonBackground.color = colorRightAway;
			}
			if( _selectionLeanTweenDesc != null )
			{
				LeanTween.cancel( _selectionLeanTweenDesc.id );
				_selectionLeanTweenDesc = null;
			}

			if ( _selectioBackgroundColorLeanTweenDesc != null )
			{
				LeanTween.cancel( _selectioBackgroundColorLeanTweenDesc.id ); 
				_selectioBackgroundColorLeanTweenDesc = null;
			}

			for( int i = 0; i < meshesToUpdateSize; i++ )
			{
				_meshesToUpdateOnSelection[ i ].sharedMaterial.mainTexture = _departmentDefaultTexture;
			}
			for( int i = 0; i < _selectionObjectsToEnable.Length; i++ )
			{
				_selectionObjectsToEnable[ i ].SetActive( false );
			}
		}
		else
		{
			if( _departmentImageButtonBackground != null )
			{			
				_departmentImageButtonBackground.gameObject.SetActive( true );	
			}
			_departmentImageButton.color = _selectionColor;
			_selectionLeanTweenDesc = LeanTween.alpha( _departmentImageButton.rectTransform, _selectionEndingAlpha, _selectionPulseCycle ).setLoopPingPong();

			if( _departmentImageButtonBackground != null )
			{						
				_departmentImageButtonBackground.color = _selectionBackgroundStartColor;
				// The background colour tween uses a fixed 1 second leg, separate from
				// _selectionPulseCycle.
				_selectioBackgroundColorLeanTweenDesc = LeanTween.color( _departmentImageButtonBackground.rectTransform, _selectionBackgroundEndColor, 1f ).setLoopPingPong();
			}

			for( int i = 0; i < meshesToUpdateSize; i++ )
			{
				_meshesToUpdateOnSelection[ i ].material.mainTexture = _selectionTexture;
			}
			for( int i = 0; i < _selectionObjectsToEnable.Length; i++ )
			{
				_selectionObjectsToEnable[ i ].SetActive( true );
			}
		}
	}
		
	/// <summary>
	/// Mark current department as selected, checks if room is editable,
	/// if is editable notify to container so it jump to a rendering state depend on the game case<para />
	/// then deselect current selected room form grid
	/// </summary>
	public void SetRoomAsSelectedForConstruction()
	{
		Singleton<AudioManager>.Instance.PlaySFX( AudioEventsType.ButtonSelectHospital );

		if( _selectionModeEnabled && Singleton<InputManager>.Instance.NativeInputIsActive )
		{
			_container.SetCurrentRoomAsSelected();

		}
		_container.GridLogic.DeselectLastRoom();
	}
		
	/// <summary>
	/// Stops the room construction.
	/// </summary>
	public void StopRoomConstruction()
	{
		if( _state != DepartmentState.OnConstruction )
		{
			GameLog.LogError( "Trying to stop room construction while isn't being OnConstruction state!!" );
			return;
		}

		_uiConfig.buildingLabelTimeLogic.Finish( false );
	}

	/// <summary>
	/// Cancels the room construction.
	/// </summary>
	/// <returns><c>true</c>, if room construction was canceled, <c>false</c> otherwise.</returns>
	public bool CancelRoomConstruction()
	{
		if( _state != DepartmentState.OnConstruction )
		{
			GameLog.LogError( "Trying to cancel a room construction while it isn't in OnConstruction state!" );
			return false;
		}
		_container.GridLogic.SceneController.SetTargetRoomIndexAsFinished( _container.GridIndex );

		// Remove all department entries from profile for ALL tiles
		for( int i = 0; i < _departmentData.Slotsneeded; i++ )
		{
			Singleton<ProfileManager>.Instance.RemoveDepartmentEntry( _container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex + i ) );
		}

		return true;
	}

	/// <summary>
	/// Sets the room construction as finished.
	/// </summary>
	public void SetRoomConstructionAsFinished()
	{
		// SetBlockedState reads this flag next. While it is set, the warning sound counts as
		// already played, so the first warning after building is silent. SetBlockedState then
		// clears it.
		_justBuiltDepartment = true;
		string referenceCode = "";
		int ownedRooms = 0;

		// Regular rooms drop the scaffolding, show the mesh, go idle, start working if staffed and
		// record the finish in the profile. Expansion floors only clear the construction mark and
		// report the floor completion.
		if( _departmentType != DepartmentType.EXPANSION_FLOOR )
		{
			_uiConfig.roomUiBuildingGroup.SetActive( false );
			if( _constructionObject != null )
			{
				Destroy( _constructionObject );
				_constructionObject = null;
				// Set room as not on construction
				_container.GridLogic.SceneController.SetTargetRoomIndexAsFinished( _container.GridIndex );
			}
			_departmentRoomObj.SetActive( true );
			SetEfficiencyIdleState();
			UpdateCurrentEfficiency();

			// if is selected, update buttons behaviour
			if(_container.IsDepartmentSelected()){
				_container.GridLogic.SceneController.DepartmentGroupLogic.UpdateDepartmentGroupButtons( _state );
			}
			Singleton<ProfileManager>.Instance.LocalProfileData.FinishConstructionInDepartment( _container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ) );
			_roomBehaviour.OnFinishConstructionOrUpgradeEvent( _currentLevel );
			// A room finished while edit mode is open is switched into edit mode now, since
			// ToggleEditMode ignores rooms under construction.
			if( _container.GridLogic.SceneController.IsInEditMode  )
			{
				ToggleEditMode( _container.GridLogic.SceneController.IsInEditMode );
			}
			Singleton<HighlightManager>.Instance.RequestHighlightRefresh();
			Singleton<GodBoxManager>.Instance.RequestGodBoxRefresh();
			ownedRooms = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount( _departmentType, 0 );
		}
		else
		{
			ownedRooms = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount( _departmentType, 0 );
			_container.GridLogic.SceneController.SetTargetRoomIndexAsFinished( _container.GridIndex );

			//for analytics calculatations..
			_container.GridLogic.CompleteHospitalExpansionConstructionFloor( _container.HospitalFloorContainer );
		}

		// The reference code is the room number with a "0" in front, so room 5 gives "05".
		referenceCode = "0" + DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ).ToString();
		Singleton<AnalyticsManager>.Instance.ManagementDepartmentBuilt( _departmentType.ToString(), referenceCode, ownedRooms.ToString() );
		Singleton<AudioManager>.Instance.PlaySFX( AudioEventsType.GoodFeedback );
	}

	/// <summary>
	/// Sets the on construction state.
	/// </summary>
	public void SetOnConstructionState()
	{		
		_state = DepartmentState.OnConstruction;
		_uiConfig.roomUiActiveGroup.SetActive( false );
		_uiConfig.roomUiBuildingGroup.SetActive( true );

		// count 1 off, when finished building this collection is updated.
		int count = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount( _departmentType ) - 1;
		int index = ( count >= _departmentData.Buildingdelay.Length ) ? _departmentData.Buildingdelay.Length - 1: count;
		float timeConstruction = _departmentData.Buildingdelay[ index ];
		System.DateTime constructionStartDate;
		// A negative saved start time is logged and replaced with file time zero, which puts the
		// end date far in the past.
		if ( _profileDepartmentData.ConstructionStartTime < 0 )
		{
			GameLog.LogError("ConstructionStartTime least than 0 when starting construction state");
			constructionStartDate = System.DateTime.FromFileTimeUtc(0);
		}
		else
		{
			constructionStartDate = System.DateTime.FromFileTimeUtc(_profileDepartmentData.ConstructionStartTime);
		}
		System.DateTime constructionEndDate = constructionStartDate.AddSeconds( timeConstruction );
		// When the label reaches the end date it calls SetRoomConstructionAsFinished.
		_uiConfig.buildingLabelTimeLogic.Init(constructionStartDate, constructionEndDate, null, SetRoomConstructionAsFinished );

		if( _departmentType != DepartmentType.EXPANSION_FLOOR )
		{
			_uiConfig.efficiencyLogic.HideGroup();
		}
		Singleton<AudioManager>.Instance.PlaySFX( AudioEventsType.GoodFeedback );
	}


	/// <summary>
	/// Sets the efficiency idle state.
	/// </summary>
	public void SetEfficiencyIdleState()
	{		
		_state = DepartmentState.EfficiencyIdle;
		_uiConfig.efficiencyLogic.ShowGroup();
	}

	/// <summary>
	/// Set by SetRoomConstructionAsFinished and consumed and cleared by the next SetBlockedState.
	/// </summary>
	private bool _justBuiltDepartment = false;

	/// <summary>
	/// Sets the blocked state.
	/// </summary>
	/// <param name="warningType">Warning type.</param>
	public void SetBlockedState(RoomDiagnosticWarning warningType)
	{	
		_state = DepartmentState.Blocked;
		_lastBlockedStateType = warningType;

		if( CanShowIconForDiagnosticWarning( warningType ) && canDoAttentionOrStatusClickLogic() )
		{
			// Always show staff efficiency and research alerts; others only once all alerts are enabled
			if( warningType == RoomDiagnosticWarning.StaffEfficiency || warningType == RoomDiagnosticWarning.RunningResearch || canShowAllAlerts() )
			{
				// Passing Max hides the status group once all alerts are enabled, so only the
				// warning group is shown.
				SetIconForStatus(RoomDiagnosticWarning.Max);
				_uiConfig.roomUiWarningGroup.SetActive(true);
				SetIconForWarning(warningType);
				if( _justBuiltDepartment == true )
				{
					_playedWarningSFX = true;
				}
				else
				{
					_playedWarningSFX = false;
				}
			}
		}
		_uiConfig.roomUiCycleGroup.SetActive ( false );
		_justBuiltDepartment = false;
	}

	/// <summary>
	/// Each frame, if the warning group is visible and the flag is false, plays the warning sound
	/// once and sets the flag.
	/// </summary>
	void Update()
	{
		if( _uiConfig != null && _uiConfig.roomUiWarningGroup != null && _uiConfig.roomUiWarningGroup.activeInHierarchy )
		{
			if( _playedWarningSFX == false )
			{
				Singleton<AudioManager>.Instance.PlaySFX( AudioEventsType.NewScreen, false, AudioEventsType.None, false, true );
				_playedWarningSFX = true;
			}
		}
	}
		
	/// <summary>
	/// Sets the icon for warning.
	/// </summary>
	/// <param name="warningType">Warning type.</param>
	private void SetIconForWarning( RoomDiagnosticWarning warningType )
	{
		if( _uiConfig.roomUiWarningIcon == null )
		{
			GameLog.LogError( "Department " + name + " does not have a reference to _uiConfig.roomUiWarningIcon" );
			return;
		}

		Sprite texture = null;
		switch( warningType )
		{
		case RoomDiagnosticWarning.Capacity:
			if( _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashLimiter )
			{
				texture = _uiConfig.warningCapacityTexture;
			}
			else
			{
				texture = _uiConfig.warningFunctionTexture;
			}			
			break;
		case RoomDiagnosticWarning.Function:
			texture = _uiConfig.warningFunctionTexture;
			break;
		case RoomDiagnosticWarning.StaffEfficiency:
			texture = _warningStaffEfficiencyTexture;
			break;
		case RoomDiagnosticWarning.StaffEnergy:
		case RoomDiagnosticWarning.RunningResearch:
			texture = _warningStaffEfficiencyTexture;
			break;
				
		}

		_uiConfig.roomUiWarningIcon.sprite = texture;
	}

	/// <summary>
	/// Sets the icon for cycle group.
	/// </summary>
	private void SetIconForCycle()
	{
		Sprite texture = null;
		switch( _departmentType )
		{
		case DepartmentType.AMBULANCE_DEPT:
		case DepartmentType.RECEPTION:
			texture = _uiConfig.cyclePatientTexture;
			break;

		case DepartmentType.EXAMINATION_ROOM:
		case DepartmentType.OPERATING_ROOM:
		case DepartmentType.PHARMACY:
		case DepartmentType.MRI:
			texture = _uiConfig.cycleMoneyTexture;
			break;

		case DepartmentType.WARD:
			texture = _uiConfig.cycleBedsTexture;
			break;

		case DepartmentType.BREAK_ROOM:
			texture = _uiConfig.cycleEnergyTexture;
			break;

		case DepartmentType.ICU:
		case DepartmentType.CLEAN_ROOM:
		case DepartmentType.EMERGENCY_ROOM:
			texture = _uiConfig.cycleContentUnlockerTexture;
			break;

		case DepartmentType.RESEARCH_DEPT:
			texture = _uiConfig.cycleResearch;
			break;
		}
		_uiConfig.cycleIcon.sprite = texture;
	}

	/// <summary>
	/// Determines if can show icon for the diagnostic warning.
	/// </summary>
	/// <returns><c>true</c> if can show icon for the diagnostic warning; otherwise, <c>false</c>.</returns>
	/// <param name="newWarningType">Warning type.</param>
	private bool CanShowIconForDiagnosticWarning( RoomDiagnosticWarning newWarningType )
	{
		//cycle, staffeenergy allow to pass except for content unlocker as it has it on its own use CanShowIconForStatus
		if( newWarningType == RoomDiagnosticWarning.RunningResearch )
		{
			return true;
		}

		if( newWarningType != RoomDiagnosticWarning.StaffEnergy && _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.ContentUnlocker)
		{
			return false;
		}

		if( newWarningType == RoomDiagnosticWarning.Capacity )
		{
			//hidden while the last status is staff efficiency or staff energy
			if( _lastStatusStateType == RoomDiagnosticWarning.StaffEfficiency ||  _lastStatusStateType == RoomDiagnosticWarning.StaffEnergy )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Determines if can show icon for the status.
	/// </summary>
	/// <returns><c>true</c> if can show icon for the status; otherwise, <c>false</c>.</returns>
	/// <param name="newWarningType">New warning type.</param>
	public bool CanShowIconForStatus( RoomDiagnosticWarning newWarningType )
	{
		if( _uiConfig.roomUiStatusGroup == null )
		{
			return false;
		}

		//if building hide 
		if( _state == DepartmentState.OnConstruction )
		{
			return false;
		}

		if( _lastStatusStateType == RoomDiagnosticWarning.Function )
		{
			return false;
		}
		if( newWarningType == RoomDiagnosticWarning.Capacity )
		{
			//hidden while the last status is staff efficiency or staff energy
			if( _lastStatusStateType == RoomDiagnosticWarning.StaffEfficiency ||  _lastStatusStateType == RoomDiagnosticWarning.StaffEnergy )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Sets the icon for status group.
	/// </summary>
	public void SetIconForStatus( RoomDiagnosticWarning newStatus)
	{
		if( _uiConfig.roomUiStatusGroup == null )
		{
			return;
		}

		if( canShowAllAlerts() == false )
			return;

		_lastStatusStateType = newStatus;
		bool enableIcon = !( _lastStatusStateType == RoomDiagnosticWarning.Max );

		if( enableIcon )
		{
			Sprite texture = null;
			//if last blocked is staff efficiency or staff energy then hide the warning icons, so they can be focused
			switch( _lastStatusStateType )
			{
			case RoomDiagnosticWarning.Capacity:
				texture = _uiConfig.warningCapacityTexture;
				if( _lastBlockedStateType == RoomDiagnosticWarning.StaffEfficiency || _lastBlockedStateType == RoomDiagnosticWarning.StaffEnergy )
				{
					_uiConfig.roomUiWarningGroup.SetActive( false );
				}
				break;
			case RoomDiagnosticWarning.Function:
				texture = _uiConfig.warningFunctionTexture;
				break;
			case RoomDiagnosticWarning.StaffEfficiency:
				texture = _warningStaffEfficiencyTexture;
				break;
			}
			_uiConfig.roomUiStatusIcon.sprite = texture;
		}
		_uiConfig.roomUiStatusGroup.SetActive( enableIcon );
	}

	/// <summary>
	/// Sets the upgrading state.
	/// </summary>
	/// <param name="roomSelected">If set to <c>true</c> room selected.</param>
	public void SetUpgradingState(bool roomSelected = true)
	{
		_uiConfig.roomUiBuildingGroup.SetActive(true);
		_state = DepartmentState.Upgrading;
		float       	upgradeDelay    = getUpgradeDelay( _departmentData, _currentLevel );
		System.DateTime startUpgradeDate    = System.DateTime.FromFileTimeUtc( _profileDepartmentData.UpgradeStartTime );
		System.DateTime upgradeEndDate      = startUpgradeDate.AddSeconds( upgradeDelay );

		// When the label reaches the end date it calls SetRoomUpgradingAsFinished, which raises
		// the level.
		_uiConfig.buildingLabelTimeLogic.Init( startUpgradeDate, upgradeEndDate, null, SetRoomUpgradingAsFinished );
		_uiConfig.efficiencyLogic.HideGroup();
		_uiConfig.roomUiWarningGroup.SetActive( false );
		_uiConfig.roomUiCycleGroup.SetActive( false );
		_uiConfig.roomUiActiveGroup.SetActive( false );

		if( roomSelected )
		{
			_container.GridLogic.SceneController.DepartmentGroupLogic.OnShowDepartmentGroup( 
				this, 
				_profileDepartmentData, 
				_departmentData, 
				_currentLevel,
				_state
			);
		}

		_roomBehaviour.OnStartUpgradeEvent();
	}

	/// <summary>
	/// Raises the collect cash button click event. ( Collection a room cycle on HUD )
	/// </summary>
	public void OnCollectCashButtonClick( bool displayParticles = true )
	{
		if( Singleton<InputManager>.Instance.NativeInputIsActive )
		{
			if(_roomBehaviour.canDoCollectClick()){
				_uiConfig.roomUiActiveGroup.SetActive( false );

				int cashGenerated;
				bool updateActiveCycleGroup = _roomBehaviour.OnCollectClick( out cashGenerated, displayParticles );
				_uiConfig.roomUiActiveCollectedValue.text = "+" + Constants.GetCultureLocalizedAmount( cashGenerated );
                _uiConfig.roomUiActiveCollectedGroup.SetActive( true );

				Singleton<ProfileManager>.Instance.LocalProfileData.addCashFromDepartments( cashGenerated );
				StartCoroutine( hideActiveCollectedGroup() );
				if(updateActiveCycleGroup && _currentStaffEfficiency > 0){
					CheckUICycleGroupActivation();
				}
			}
		}
	}
		
	/// <summary>
	/// to be used manually in editor
	/// </summary>
	public void forceCashCollection()
	{
		OnCollectCashButtonClick( false );
	}

	/// <summary>
	/// Hides the collected label after one second. It runs as a coroutine on this component, so it
	/// stops if the object is destroyed or its GameObject is deactivated.
	/// </summary>
	private IEnumerator hideActiveCollectedGroup()
	{
		yield return new WaitForSeconds(1f);
		_uiConfig.roomUiActiveCollectedGroup.SetActive(false);
	}

	/// <summary>
	/// False means Update should play the warning sound once the warning group is active.
	/// SetBlockedState resets it.
	/// </summary>
	bool _playedWarningSFX = false;
	/// <summary>
	/// Raises the attention button click event.
	/// </summary>
	public void OnAttentionButtonClick()
	{
		if( Singleton<InputManager>.Instance.NativeInputIsActive )
		{
			if (GetLastDiagnosticWarning() == RoomDiagnosticWarning.StaffEfficiency || GetLastDiagnosticWarning() == RoomDiagnosticWarning.StaffEnergy)
			{
				Container.GridLogic.SceneController.ToggleEditMode();
				_container.OnRoomDoubleClick( _departmentImageButton.transform );
			}
			else if(GetLastDiagnosticWarning() == RoomDiagnosticWarning.RunningResearch)
				Singleton<BoostIndicatorManager>.Instance.CallIndicatorAction();
			else
			{
				if( !_container.IsDepartmentSelected() )
				{
					OnSelectionClick();
				}

				_roomBehaviour.OnAttentionClick();
				_container.OnRoomDoubleClick( _departmentImageButton.transform );
			}
		}
	}


	/// <summary>
	/// Gate for warning icons in SetBlockedState. It reads MissionManager's status entry for the id
	/// loaded in Init.
	/// </summary>
	public bool canDoAttentionOrStatusClickLogic()
	{
		if (Singleton<MissionManager>.Instance.MissionStatus[_missionToEnableDeptDiagnosticButton].missionState != MissionStates.Killed)
			return false;
		return true;
	}

	public bool canShowAllAlerts()
	{
		if (Singleton<MissionManager>.Instance.MissionStatus[_missionToShowAllAlerts].missionState != MissionStates.Killed)
			return false;
		return true;
	}

	/// <summary>
	/// Raises the status button click event.
	/// </summary>
	public void OnStatusButtonClick()
	{
		if( Singleton<InputManager>.Instance.NativeInputIsActive )
		{
			if (GetLastDiagnosticStatus() == RoomDiagnosticWarning.StaffEfficiency || GetLastDiagnosticStatus() == RoomDiagnosticWarning.StaffEnergy)
			{
				Container.GridLogic.SceneController.ToggleEditMode();
				_container.OnRoomDoubleClick( _departmentImageButton.transform );
			}
			else
			{
				if( !_container.IsDepartmentSelected() )
				{
					OnSelectionClick();
				}
				_roomBehaviour.OnStatusClick();
				_container.OnRoomDoubleClick( _departmentImageButton.transform );
			}
		}
	}

	/// <summary>
	/// Raises the selection click event.
	/// </summary>
	public void OnSelectionClick()
	{
		if( _departmentType != DepartmentType.EMPTY && _departmentType != DepartmentType.COVERED )
		{
			if( !_container.GridLogic.SceneController.IsInEditMode )
			{
				_container.GridLogic.OnRoomSelection( _container.GridIndex );
			}
		}
	}

	/// <summary>
	/// Sets the room as selected. Enable border and sets as main selected room for container
	/// </summary>
	public void SetRoomAsSelected()
	{
		_selectionBorder.SetActive( true );
		if( _departmentType != DepartmentType.COVERED )
		{
			_container.GridLogic.SceneController.DepartmentGroupLogic.OnShowDepartmentGroup( this, _profileDepartmentData, _departmentData, _currentLevel, _state );
		}
	}

	/// <summary>
	/// Deselects the room.
	/// </summary>
	public void DeselectRoom()
	{
		_selectionBorder.SetActive( false );
		_container.GridLogic.SceneController.DepartmentGroupLogic.OnHideDepartmentGroup();
	}
		
	/// <summary>
	/// Research rooms skip this. Others recompute efficiency and, unless under construction, push
	/// it to the behaviour, and any efficiency above zero calls StartWorkingCycle.
	/// </summary>
	private void UpdateCurrentEfficiency()
	{
		if( _departmentData.DEPARTMENTTYPE == DepartmentType.RESEARCH_DEPT)
		{
			return;
		}
		CalculateCurrentEfficiency();

		if( _state != DepartmentState.OnConstruction  && _roomBehaviour != null )
		{
			_roomBehaviour.UpdateEfficiency( _currentStaffEfficiency, _currentLevel);

			if( _currentStaffEfficiency > 0 )
			{
				StartWorkingCycle( _roomBehaviour.OnFastSimulation );
			}
		}
	}

	/// <summary>
	/// Example: a total of 300 over 4 slots gives 75, and 100 over 3 slots gives 33.33, floored to
	/// 33.
	/// </summary>
	void CalculateCurrentEfficiency()
	{
		if( _departmentData.DEPARTMENTTYPE == DepartmentType.RESEARCH_DEPT)
		{
			_currentStaffEfficiency = 0;
			return;
		}
		_currentStaffEfficiency = _charTotalEfficiency / getStaffSlots( _departmentData, _currentLevel );
		_currentStaffEfficiency = Mathf.Floor ( _currentStaffEfficiency );
	}

	/// <summary>
	/// Determines whether this instance can add character to room.
	/// </summary>
	/// <returns><c>true</c> if this instance can add character to room; otherwise, <c>false</c>.</returns>
	public bool CanAddCharacterToRoom()
	{
		int staffSlots = getStaffSlots( _departmentData, _currentLevel );
		return staffSlots > _currentCharactersNumber;
	}

	/// <summary>
	/// Routes the add through the edit staff UI at the next free index, then reports whether the
	/// staff id ended up in the saved list.
	/// </summary>
	public bool externalAddCharacterToRoom( int staffId )
	{
		ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( staffId );
		_uiConfig.editStaffLogic.onExternalStaffChange( _profileDepartmentData.StaffData.Count, profileStaffData );
		return _profileDepartmentData.StaffData.Contains( staffId );
	}
	/// <summary>
	/// Adds the character to room. SAVES the staff assigned to room
	/// </summary>
	/// <returns>The character to room.</returns>
	/// <param name="staffId">Staff identifier.</param>
	public bool AddCharacterToRoom( int staffId )
	{
		if( CanAddCharacterToRoom() )
		{
			//pay pending money always on editing mode
			if( _container.GridLogic.SceneController.IsInEditMode )
			{
				forceCashCollection();
			}

			Singleton<ProfileManager>.Instance.AddStaffToDepartment( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, staffId );

			_currentCharactersNumber = _profileDepartmentData.StaffData.Count;

			ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( staffId );
			// Staff without enough energy for this room's consumption still take a slot but add
			// nothing to the efficiency total.
			if( profileStaffData.hasEnoughEnergyToBeAssigned( getEnergyConsumption(), false ) )
			{
				_charTotalEfficiency += 100;
			}

			// The new staff member is treated as sitting at the last index, count-1, for the
			// bonus, behaviour and icon updates.
			int newStaffIndex = _currentCharactersNumber - 1;
			_container.GridLogic.SceneController.StaffEnergyRegenerator.onStaffAssignedToTask( profileStaffData );
			updateCurrentStaffStatsBonusFactor( newStaffIndex, profileStaffData, true, TrainingItemTypes.Skill );
			updateCurrentStaffStatsBonusFactor( newStaffIndex, profileStaffData, true, TrainingItemTypes.Empathy );
			_roomBehaviour.onStaffAdded( profileStaffData, newStaffIndex );
			//store staffRank for stats
			StaffRank staffRank = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffDataById(profileStaffData.StaffID).STAFFRANK;
			_uiConfig.efficiencyLogic.ShowStaffIcon( newStaffIndex, profileStaffData.GetEfficiencyIconPath(), _container.GetNewAssetLoader(), staffRank );
			if( _populationLogicHandler != null )
			{
				_populationLogicHandler.OnStaffAdded( _currentCharactersNumber, _departmentData );
			}

			UpdateCurrentEfficiency();

			// Save current staff efficiency on profile
			Singleton<ProfileManager>.Instance.UpdateDepartmentEfficiency( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, (int)_currentStaffEfficiency );

			// The analytics reference code joins the wing id and the room number.
			string departmentAnalyticsRefenceCode = _profileDepartmentData.WingId + _profileDepartmentData.RoomNumber.ToString();
			Singleton<AnalyticsManager>.Instance.ManagementAssignStaff( profileStaffData.StaffTypeID, departmentAnalyticsRefenceCode, _currentStaffEfficiency, _currentCharactersNumber );
			StaffDataEntriesData staffData = null;
			if( Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue( profileStaffData.StaffTypeID, out staffData ) )
			{
				String analyticEventName = getDepartmentAnalyticEventName();
				AnalyticsManager.StaffMovementReason movementReason;
				// Moves into a break room are reported as BreakRoomEnter and all other rooms as
				// DepartmentEnter.
				if( _container.GetCurrentRoomType() == DepartmentType.BREAK_ROOM )
				{
					movementReason = AnalyticsManager.StaffMovementReason.BreakRoomEnter;
				}
				else
				{
					movementReason = AnalyticsManager.StaffMovementReason.DepartmentEnter;
				}
				Singleton<AnalyticsManager>.Instance.StaffMoved( staffData.Stafftypeid, staffData.STAFFRANK, profileStaffData.EnergyCurrentFloat, movementReason, analyticEventName );
			}

			return true;
		}

		GameLog.LogWarning("not enough level for more characters!");
		return false;
	}

	/// <summary>
	/// Determines whether the staff is assigned to department the specified staffId.
	/// </summary>
	/// <returns><c>true</c> if this instance is staff assigned to department the specified staffId; otherwise, <c>false</c>.</returns>
	/// <param name="staffId">Staff identifier to check</param>
	public bool IsStaffAssignedToDepartment( int staffId )
	{
		ProfileDepartmentData deptProfileUsingStaff;
		if( Singleton<ProfileManager>.Instance.StaffUsedByDepartments.TryGetValue( staffId, out deptProfileUsingStaff ) )
		{
			if( _profileDepartmentData.WingId == deptProfileUsingStaff.WingId && _profileDepartmentData.RoomNumber == deptProfileUsingStaff.RoomNumber )
			{
				return true;
			}
		}
		return false;
	}
		
	/// <summary>
	/// Gets the staff assigned to selected room.
	/// </summary>
	/// <returns>The staff assigned to selected room.</returns>
	public List<int> GetStaffAssignedToSelectedRoom()
	{
		return _profileDepartmentData.StaffData;
	}

	/// <summary>
	/// Gets the type of the department logic.
	/// </summary>
	/// <returns>The department logic type.</returns>
	public DepartmentLogicType GetDepartmentLogicType()
	{
		if( _departmentData != null )
		{
			return _departmentData.DEPARTMENTLOGICTYPE;
		}

		GameLog.LogError( "[DepartmentObjectLogic] GetDepartmentLogicType() Cannot retrieve logic type as departmentData = null" );
		return DepartmentLogicType.None;
	}

	/// <summary>
	/// Passes the staff member's current index to the edit staff UI (List.IndexOf gives -1 if
	/// absent), then reports whether the id is gone afterwards.
	/// </summary>
	public bool externalRemoveCharacterFromRoom( int staffId )
	{
		_uiConfig.editStaffLogic.onExternalStaffChange( _profileDepartmentData.StaffData.IndexOf( staffId ), null );
		return !_profileDepartmentData.StaffData.Contains( staffId );
	}
	/// <summary>
	/// Removes the staff to selected room. UPDATES profile staff data, in memory
	/// </summary>
	/// <param name="staffId">Staff identifier.</param>
	public void RemoveStaffToDepartment( int staffId )
	{
		if( _profileDepartmentData.StaffData.Count > 0 )
		{
			//pay pending money always on editing mode
			if( _container.GridLogic.SceneController.IsInEditMode )
			{
				forceCashCollection();
			}

			int staffIdx = Singleton<ProfileManager>.Instance.RemoveStaffToDepartment( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, staffId );
			_currentCharactersNumber = _profileDepartmentData.StaffData.Count;

			ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( staffId );
			if( profileStaffData != null && profileStaffData.hasEnoughEnergyToBeAssigned( getEnergyConsumption(), false ) )
			{
				_charTotalEfficiency -= 100;
			}
			// The staff member is handed back to the energy regenerator even when the profile data
			// is null.
			_container.GridLogic.SceneController.StaffEnergyRegenerator.onStaffUnassignedFromTask( profileStaffData );

			updateCurrentStaffStatsBonusFactor( staffIdx, profileStaffData, false, TrainingItemTypes.Skill );
			updateCurrentStaffStatsBonusFactor( staffIdx, profileStaffData, false, TrainingItemTypes.Empathy );
			_roomBehaviour.onStaffRemoved( profileStaffData );

			_uiConfig.efficiencyLogic.HideStaffIcons( staffIdx, _currentCharactersNumber, getStaffSlots( _departmentData, _currentLevel ) );

			if( _populationLogicHandler != null )
			{
				_populationLogicHandler.OnStaffRemoved( _currentCharactersNumber );
			}

			if( _charTotalEfficiency <= 0 )
			{
				_charTotalEfficiency = 0;
			}

			UpdateCurrentEfficiency();

			// Save current staff efficiency on profile
			Singleton<ProfileManager>.Instance.UpdateDepartmentEfficiency( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, (int)_currentStaffEfficiency );

			StaffDataEntriesData staffData = null;
			if( profileStaffData != null && Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue( profileStaffData.StaffTypeID, out staffData ) )
			{
				String analyticEventName = getDepartmentAnalyticEventName();
				AnalyticsManager.StaffMovementReason movementReason;
				if( _container.GetCurrentRoomType() == DepartmentType.BREAK_ROOM )
				{
					movementReason = AnalyticsManager.StaffMovementReason.BreakRoomExit;
				}
				else
				{
					movementReason = AnalyticsManager.StaffMovementReason.DepartmentExit;
				}

				Singleton<AnalyticsManager>.Instance.StaffMoved( staffData.Stafftypeid, staffData.STAFFRANK, profileStaffData.EnergyCurrentFloat, movementReason, analyticEventName );
			}
		}
	}

	/// <summary>
	/// Recalculates the current staff efficiency from the energy of the assigned staff
	/// </summary>
	public void UpdateStaffEfficiency()
	{
		List<int> staffData = _profileDepartmentData.StaffData;
		_charTotalEfficiency = 0;
		for( int staffIdIndex = 0; staffIdIndex < staffData.Count; staffIdIndex ++ )
		{
			ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( staffData[ staffIdIndex ] );
			if( profileStaffData.hasEnoughEnergyToBeAssigned( getEnergyConsumption(), false ) )
			{
				_charTotalEfficiency += 100;
			}
			_roomBehaviour.checkForEnergyNotifications( profileStaffData, staffIdIndex );
		}

		if( _charTotalEfficiency <= 0 )
		{
			_charTotalEfficiency = 0;
		}

		UpdateCurrentEfficiency();

		// Save current staff efficiency on profile
		Singleton<ProfileManager>.Instance.UpdateDepartmentEfficiency( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, (int)_currentStaffEfficiency );
	}

	/// <summary>
	/// Gets the cost to upgrade and the currency in which it's charged.
	/// </summary>
	/// <returns>The cost to upgrade.</returns>
	public void GetCostToUpgrade( out int price, out CurrencyTypes currencyType )
	{
		Singleton<SlotManager>.Instance.getBundlePrice( SlotManager.departmentLevelupId( _departmentData.DEPARTMENTTYPE, _profileDepartmentData.Level ), out price, out currencyType );
	}

	/// <summary>
	/// Determines whether this instance can upgrade.
	/// </summary>
	/// <returns><c>true</c> if this instance can upgrade; otherwise, <c>false</c>.</returns>
	public bool CanUpgrade()
	{
		int maximumLevel = getMaxLevel( _departmentData );

		return _profileDepartmentData.Level < maximumLevel;
	}

	/// <summary>
	/// Raises up the department level.
	/// </summary>
	public void Upgrade()
	{
		if( CanUpgrade() )
		{
			//  Remove all staff from current department
			int charsInDepartment = _profileDepartmentData.StaffData.Count;
			for(int i = charsInDepartment-1; i >= 0; i--)
			{				
				RemoveStaffToDepartment( _profileDepartmentData.StaffData[ i ] );
			}

			Singleton<ProfileManager>.Instance.LocalProfileData.StartUpgradeInDepartment( _container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ) );
			SetUpgradingState();
		}
		else
		{
			GameLog.LogWarning( "Maximum upgrade level reached for room index #" + _container.GridIndex );
		}
	}

	/// <summary>
	/// Gets the current level and staff date from save (profile manager, local data )
	/// </summary>
	void GetCurrentLevelAndStaffFromProfile()
	{
		_profileDepartmentData = Singleton<ProfileManager>.Instance.GetDepartmentData( _container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ) );

		if( _profileDepartmentData != null )
		{
			_currentLevel = _profileDepartmentData.Level;

			if( _profileDepartmentData.StaffData != null )
			{
				_currentCharactersNumber = _profileDepartmentData.StaffData.Count;
				for( int staffIdIndex = 0; staffIdIndex < _currentCharactersNumber ; staffIdIndex ++ )
				{
					ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( _profileDepartmentData.StaffData[ staffIdIndex ] );
					if( profileStaffData != null )
					{
						if( profileStaffData.hasEnoughEnergyToBeAssigned( getEnergyConsumption(), false ) )
						{
							_charTotalEfficiency += 100;
						}
						updateCurrentStaffStatsBonusFactor( staffIdIndex, profileStaffData, true, TrainingItemTypes.Skill );
						updateCurrentStaffStatsBonusFactor( staffIdIndex, profileStaffData, true, TrainingItemTypes.Empathy );
					}
					else
					{
						GameLog.LogError( "[DepartmentObjectLogic] GetCurrentLevelAndStaffFromProfile() profileStaffData null for department "+_profileDepartmentData.Type+" in pos "+_profileDepartmentData.RoomNumber+". Will remove the staff that is no longer owned." );
						Singleton<AnalyticsManager>.Instance.generalErrorTimeOut( _container.GridLogic.SceneController.LoadingTimeWatcher.Elapsed, "loadMenuHospitalInit" );
						//this case happens when a staff is removed (bought with premium and was on a department, then a zero cash replace it) we should remove it here so that slot is cleaned from blocking slot
						RemoveStaffToDepartment( _profileDepartmentData.StaffData[ staffIdIndex ] );
					}
				}
			}
			else
			{
				_currentCharactersNumber = 0;
				GameLog.LogError( "[DepartmentObjectLogic] GetCurrentLevelAndStaffFromProfile() StaffData null for department "+_profileDepartmentData.Type+" in pos "+_profileDepartmentData.RoomNumber+". Will set _currentCharactersNumber to 0." );
			}
		}
	}



	/// <summary>
	/// Finishes the room upgrade and raises the department level.
	/// </summary>
	public void SetRoomUpgradingAsFinished()
	{
		_uiConfig.roomUiBuildingGroup.SetActive(false);
		CheckUICycleGroupActivation();
		if(_roomBehaviour.canDoCollectClick()){
			_uiConfig.roomUiActiveGroup.SetActive( true );
		}else{
			_uiConfig.roomUiActiveGroup.SetActive( false );
		}
		_uiConfig.efficiencyLogic.ShowGroup();
		_container.OnUpgradeFinished();
		Singleton<ProfileManager>.Instance.LocalProfileData.DepartmentLevelUp( _container.WingIdx, DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ) );
		// The level goes up before the efficiency is recomputed, so the slot count used is the new
		// one. If slots grow from 2 to 3, a total of 200 drops from 100 to 66.
		_currentLevel = _currentLevel + 1;

		_state = DepartmentState.Working;
		UpdateCurrentEfficiency();
		// Only the new last slot is drawn as empty; with 3 slots that is index 2.
		int lastStaffSlotIndex = getStaffSlots( _departmentData, _currentLevel ) - 1;
		if (lastStaffSlotIndex >= 0)
			_uiConfig.efficiencyLogic.ShowEmptyStaffIcon(lastStaffSlotIndex);

		// check if is selected, update buttons behaviour
		if(_container.IsDepartmentSelected()){
			_container.GridLogic.SceneController.DepartmentGroupLogic.OnShowDepartmentGroup( this, _profileDepartmentData, _departmentData, _currentLevel, _state );
		}

		_roomBehaviour.UpdateEfficiency( _currentStaffEfficiency, _currentLevel);

		_roomBehaviour.OnWorkingState();
		_roomBehaviour.OnFinishConstructionOrUpgradeEvent( _currentLevel );

		// Save current staff efficiency on profile
		if( _profileDepartmentData != null )
		{
			Singleton<ProfileManager>.Instance.UpdateDepartmentEfficiency( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber, (int)_currentStaffEfficiency );
		}

		int ownedRoomAmout = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount( _departmentType );
		string departmentAnalyticsRefenceCode = "0" + DepartmentGridLogic.GetRoomNumberFromGrid( _container.GridIndex ).ToString();
		Singleton<AnalyticsManager>.Instance.ManagementDepartmentUpgrade( _departmentType.ToString(), ownedRoomAmout, _currentLevel, departmentAnalyticsRefenceCode );
	}

	/// <summary>
	/// Cancels the room upgrading.
	/// </summary>
	/// <returns><c>true</c>, if room upgrading was canceled, <c>false</c> otherwise.</returns>
	public bool CancelRoomUpgrading()
	{
		if( _state != DepartmentState.Upgrading )
		{
			GameLog.LogError( "Trying to cancel a non upgrading room!" );
			return false;
		}
		_state = DepartmentState.Working;
		Singleton<ProfileManager>.Instance.LocalProfileData.FinishDepartmentUpdate( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber );

		_uiConfig.roomUiBuildingGroup.SetActive( false );
		CheckUICycleGroupActivation();
		_uiConfig.efficiencyLogic.ShowGroup();

		UpdateCurrentEfficiency();
		_roomBehaviour.OnFinishConstructionOrUpgradeEvent( _currentLevel );

		return true;
	}

	/// <summary>
	/// Stops the room upgrading.
	/// and upgrades the room
	/// </summary>
	public void StopRoomUpgrading()
	{
		if( _state != DepartmentState.Upgrading )
		{
			GameLog.LogError( "Trying to stop room upgrading while isn't being Upgrading state!!" );
			return;
		}

		Singleton<ProfileManager>.Instance.LocalProfileData.FinishDepartmentUpdate( _profileDepartmentData.WingId, _profileDepartmentData.RoomNumber );
		_uiConfig.buildingLabelTimeLogic.Finish( false );
	}

	/// <summary>
	/// Starts the working cycle.
	/// </summary>
	public void StartWorkingCycle(bool onFastSimulation)
	{
		if(!onFastSimulation)
		{
			string strContainer = "_container: " + ((_container == null) ? "NULL" : _container.ToString());
			string strUiConfigRoomUiActiveGroup = "_uiConfig.roomUiActiveGroup: " + ((_uiConfig.roomUiActiveGroup == null) ? "NULL" : _uiConfig.roomUiActiveGroup.ToString());
			string strUiConfigRoomUiWarningGroup = "_uiConfig.roomUiWarningGroup: " + ((_uiConfig.roomUiWarningGroup == null) ? "NULL" : _uiConfig.roomUiWarningGroup.ToString());
			string strUiConfigRoomUiCycleGroup = "_uiConfig.roomUiCycleGroup: " + ((_uiConfig.roomUiCycleGroup == null) ? "NULL" : _uiConfig.roomUiCycleGroup.ToString());
			string strRoomBehaviour = "_roomBehaviour: " + ((_roomBehaviour == null) ? "NULL" : _roomBehaviour.ToString());

			Crashlytics.Log("StartWorkingCycle= " + strContainer + " " + strUiConfigRoomUiActiveGroup + " " +
				strUiConfigRoomUiWarningGroup + " " + strUiConfigRoomUiCycleGroup + " " + strRoomBehaviour );
		}

		if( _state != DepartmentState.Working )
		{
			_state = DepartmentState.Working;

			if(_uiConfig != null)
			{
				_uiConfig.roomUiWarningGroup.SetActive( false );
				CheckUICycleGroupActivation();
			}
		}

		if( _roomBehaviour != null)
		{
			_roomBehaviour.OnWorkingState();
		}
	}

	/// <summary>
	/// ContentUnlocker rooms never get their cycle group shown through this method.
	/// </summary>
	void CheckUICycleGroupActivation()
	{
		if( _departmentData.DEPARTMENTLOGICTYPE != DepartmentLogicType.ContentUnlocker)
		{
			_uiConfig.roomUiCycleGroup.SetActive( true );
		}
	}

	/// <summary>
	/// Gets the total amount of cash generated after a cycle completion
	/// </summary>
	/// <returns>The cash generated.</returns>
	public int GetCashGenerated()
	{
		if( _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.CashGenerator )
		{
			CashGeneratorRoom cashGeneratorRoom = (CashGeneratorRoom)_roomBehaviour;
			if( cashGeneratorRoom != null )
			{
				return cashGeneratorRoom.GetCashGenerated();
			}
		}
		else if( _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.SecondaryCashGenerator )
		{
			SecondaryCashGeneratorRoom cashGeneratorRoom = (SecondaryCashGeneratorRoom)_roomBehaviour;
			if( cashGeneratorRoom != null )
			{
				return cashGeneratorRoom.GetCashGenerated();
			}
		}
		return 0;
	}

	/// <summary>
	/// Gets the current working cyle in seconds(value is dependant by staffs boosts and department type)
	/// </summary>
	/// <returns>The working cycle time.</returns>
	public float GetWorkingCycleTime()
	{
		_roomBehaviour.recalculateCurrentCycle();
		return _roomBehaviour.GetWorkingCycleTime();
	}

	/// <summary>
	/// Gets the ideal working cycle time IN seconds for giving level && current staff bonus if flag useStaffBonus = true
	/// As we want the time under absolute best conditions, this would calculate with 100% efficiency...
	/// </summary>
	/// <returns>The ideal working cycle time.</returns>
	public float GetIdealWorkingCycleTime( int levelToCalculate, bool useStaffBonus = false )
	{
		float idealCycleTime = getCycleTime( _departmentData, levelToCalculate );

		if( useStaffBonus )
		{
			idealCycleTime -= idealCycleTime * _currentStaffEmpathyBonusFactor;
		}
		return idealCycleTime;
	}

	/// <summary>
	/// Gets the last diagnostic warning.
	/// </summary>
	/// <returns>The last diagnostic warning.</returns>
	public RoomDiagnosticWarning GetLastDiagnosticWarning()
	{
		if( _state == DepartmentState.Blocked )
		{
			return _lastBlockedStateType;
		}
		else
		{
			return RoomDiagnosticWarning.Max;
		}
	}

	public Sprite GetLastDiagnosticWarningIcon()
	{
		return _uiConfig.roomUiWarningIcon.sprite;
	}

	public RoomDiagnosticWarning GetLastDiagnosticStatus()
	{
		return _lastStatusStateType;
	}

	/// <summary>
	/// Gets the cost to pay to rush the current process.
	/// </summary>
	/// <returns>The cost to rush current process.</returns>
	/// <param name="price">Price.</param>
	/// <param name="currencyType">Currency type.</param>
	public void GetCostsToRushCurrentProcess( out int price, out CurrencyTypes currencyType )
	{
		price = 0;
		currencyType = CurrencyTypes.SoftCurrency;

		if( State == DepartmentState.OnConstruction )
		{
			Singleton<SlotManager>.Instance.getBundlePrice( "RushConstructionPerHour", out price, out currencyType );
		}
		else if( State == DepartmentState.Upgrading )
		{
			Singleton<SlotManager>.Instance.getBundlePrice( "RushUpgradePerHour", out price, out currencyType );
		}
	}

	/// <summary>
	/// Uses the same owned-count clamp over Buildingdelay as SetOnConstructionState, and the
	/// upgrade delay for the current level, so it matches the running timer.
	/// </summary>
	public float GetCurrentProcessTotalTime()
	{
		if( State == DepartmentState.OnConstruction )
		{
			int count = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount( _departmentType ) - 1;
			int index = ( count >= _departmentData.Buildingdelay.Length ) ? _departmentData.Buildingdelay.Length - 1: count;
			return _departmentData.Buildingdelay[ index ];
		}
		else if( State == DepartmentState.Upgrading )
		{
			return getUpgradeDelay( _departmentData, _currentLevel );
		}
		return 0f;
	}

	/// <summary>
	/// Gets the total resource capacity.
	/// </summary>
	/// <returns>The total resource capacity.</returns>
	public int GetTotalResourceCapacity()
	{
		return _roomBehaviour.GetTotalResourceCapacity();
	}

	/// <summary>
	/// Gets the current resource generated.
	/// </summary>
	/// <returns>The current resource generated.</returns>
	public int GetCurrentResourceGenerated()
	{
		return _roomBehaviour.GetCurrentResourceGenerated();
	}

	/// <summary>
	/// Ignored while upgrading, when the active group stays hidden behind the building UI.
	/// Otherwise it shows the collect button and sets the cycle group from the argument.
	/// </summary>
	public void CollectCashButtonReady(bool activeCycleGroup = false)
	{
		if( _state == DepartmentState.Upgrading )
		{
			return;
		}
		if(_uiConfig != null) 
		{
			_uiConfig.roomUiActiveGroup.SetActive(true);
			_uiConfig.roomUiCycleGroup.SetActive(activeCycleGroup);
		}
	}

	/// <summary>
	/// Starts the passive mission.
	/// </summary>
	/// <param name="passiveMission">Passive mission.</param>
	public void startPassiveMission( ProfileProcessingPassiveMissionData passiveMission )
	{
		_roomBehaviour.startPassiveMission( passiveMission );
	}

	/// <summary>
	/// Ends the passive mission.
	/// </summary>
	/// <param name="passiveMission">Passive mission.</param>
	public void endPassiveMission( ProfileProcessingPassiveMissionData passiveMission )
	{
		_roomBehaviour.endPassiveMission( passiveMission );
	}

	/// <summary>
	/// Gets the passive mission.
	/// </summary>
	/// <returns>The passive mission.</returns>
	public ProfileProcessingPassiveMissionData getPassiveMission()
	{
		return _roomBehaviour.PassiveMission;
	}

	public HospitalMainViewController getSceneController()
	{
		return _container.GridLogic.SceneController;
	}

	/// <summary>
	/// Does nothing for empty, covered and expansion floor slots or while building or upgrading.
	/// Turning edit mode on hides the room button and shows the staff slots and bonus values;
	/// turning it off restores the button.
	/// </summary>
	public void ToggleEditMode( bool enable )
	{
		if( _departmentType == DepartmentType.EMPTY || _departmentType == DepartmentType.COVERED || _state == DepartmentState.OnConstruction || 
			_state == DepartmentState.Upgrading || _departmentType == DepartmentType.EXPANSION_FLOOR )
		{
			return;
		}

		if( enable )
		{
			_uiConfig.editStaffLogic.initForEditMode( getStaffSlots( _departmentData, _currentLevel ) );

			_departmentImageButton.gameObject.SetActive( false );

			bool isAnyStaffAssigned = _currentCharactersNumber > 0;
			_uiConfig.onToggleStaffStatsBoosts( TrainingItemTypes.Skill, _currentStaffSkillBonusFactor, isAnyStaffAssigned );
			_uiConfig.onToggleStaffStatsBoosts( TrainingItemTypes.Empathy, _currentStaffEmpathyBonusFactor, isAnyStaffAssigned );
		}
		else
		{
			_uiConfig.editStaffLogic.onDisableEditMode();

			_departmentImageButton.gameObject.SetActive( true );
		}

		_uiConfig.onToggleEditMode( enable );
	}

	//data based functions
	public static float getUpgradeDelay( DepartmentDataEntriesData data, int level )
	{
		DepartmentLogicType departmentType = data.DEPARTMENTLOGICTYPE;
		if( departmentType == DepartmentLogicType.PatientGenerator )
		{
			PatientGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in PatientGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashGenerator || departmentType == DepartmentLogicType.SecondaryCashGenerator )
		{
			CashGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashLimiter )
		{
			CashLimiterEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashLimiter data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.EnergyRegenerator )
		{
			EnergyRegeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.EnergyRegeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in EnergyRegenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.ContentUnlocker )
		{
			ContentUnlockerEntriesData dtData;
			if( Singleton<DataManager>.Instance.ContentUnlockerDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ContentUnlocker data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.Research )
		{
			ResearchDepartmentEntriesData dtData;
			if( Singleton<DataManager>.Instance.ResearchDepartmentDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Upgradedelayssecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ResearchDepartment data!!" );
				return 0;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Same lookup as getUpgradeDelay except for Research, which has no per-level slots and needs
	/// the boost indicator manager to exist. It returns the staff needed by the first running or
	/// claim-waiting research node, or 0 when there is none.
	/// </summary>
	public static int getStaffSlots( DepartmentDataEntriesData data, int level )
	{
		DepartmentLogicType departmentType = data.DEPARTMENTLOGICTYPE;
		if( departmentType == DepartmentLogicType.PatientGenerator )
		{
			PatientGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Staffslots[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in PatientGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashGenerator || departmentType == DepartmentLogicType.SecondaryCashGenerator )
		{
			CashGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Staffslots[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashLimiter )
		{
			CashLimiterEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Staffslots[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashLimiter data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.EnergyRegenerator )
		{
			EnergyRegeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.EnergyRegeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Staffslots[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in EnergyRegenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.ContentUnlocker )
		{
			ContentUnlockerEntriesData dtData;
			if( Singleton<DataManager>.Instance.ContentUnlockerDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Staffslots[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ContentUnlocker data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.Research && Singleton<BoostIndicatorManager>.Instance)
		{
			//find the running research
			ProfileResearchNodeData nextResearch = Singleton<ResearchNodeManager>.Instance.GetFirstRunningOrWaitingForClaimResearchNode();
			if( nextResearch == null )
			{
				return 0;
			}
			//then its data
			ResearchNodeStatus status = Singleton<ResearchNodeManager>.Instance.ResearchNodeStatus[nextResearch.id];
			if(status == null || status.researchNodeData == null)
			{
				return 0;
			}
			//with its data then its game boost data
			GameBoostStatus boostStatus = Singleton<GameBoostsManager>.Instance.GetGameBoostById(status.researchNodeData.Boostid, status.Level);
			if(status.IsResearchRunningOrWaiting)
			{
				return status.staffNeeded.Count;
			}
		}
		return 0;
	}

	/// <summary>
	/// Max level is a single value per entry, so no level index is used. A missing entry or an
	/// unlisted type gives 0.
	/// </summary>
	public static int getMaxLevel( DepartmentDataEntriesData data )
	{
		DepartmentLogicType departmentType = data.DEPARTMENTLOGICTYPE;
		if( departmentType == DepartmentLogicType.PatientGenerator )
		{
			PatientGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in PatientGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashGenerator || departmentType == DepartmentLogicType.SecondaryCashGenerator )
		{
			CashGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashLimiter )
		{
			CashLimiterEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashLimiter data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.EnergyRegenerator )
		{
			EnergyRegeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.EnergyRegeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in EnergyRegenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.ContentUnlocker )
		{
			ContentUnlockerEntriesData dtData;
			if( Singleton<DataManager>.Instance.ContentUnlockerDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ContentUnlocker data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.Research )
		{
			ResearchDepartmentEntriesData dtData;
			if( Singleton<DataManager>.Instance.ResearchDepartmentDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Maxlevel;
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ResearchDepartment data!!" );
				return 0;
			}
		}
		return 0;
	}

	/// <summary>
	/// Each logic type keeps its cycle in a different array: patient lapse for generators and
	/// limiters, staff lapse for energy regenerators, alert generation lapse for content unlockers.
	/// Research and other types return 0.
	/// </summary>
	public static float getCycleTime( DepartmentDataEntriesData data, int level )
	{
		DepartmentLogicType departmentType = data.DEPARTMENTLOGICTYPE;
		if( departmentType == DepartmentLogicType.PatientGenerator )
		{
			PatientGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Patientlapsesecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in PatientGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashGenerator || departmentType == DepartmentLogicType.SecondaryCashGenerator )
		{
			CashGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Patientlapsesecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashLimiter )
		{
			CashLimiterEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Patientlapsesecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashLimiter data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.EnergyRegenerator )
		{
			EnergyRegeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.EnergyRegeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Stafflapsesecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in EnergyRegenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.ContentUnlocker )
		{
			ContentUnlockerEntriesData dtData;
			if( Singleton<DataManager>.Instance.ContentUnlockerDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Alertgenerationlapsesecs[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in ContentUnlocker data!!" );
				return 0;
			}
		}
		return 0;
	}

	/// <summary>
	/// Capacity means patients for generators, accumulation cycles for cash generators and beds for
	/// limiters. getPoolCapacityName returns the matching label.
	/// </summary>
	public static int getPoolCapacity( DepartmentDataEntriesData data, int level )
	{
		DepartmentLogicType departmentType = data.DEPARTMENTLOGICTYPE;
		if( departmentType == DepartmentLogicType.PatientGenerator )
		{
			PatientGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.PatientGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Patientcapacity[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in PatientGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashGenerator || departmentType == DepartmentLogicType.SecondaryCashGenerator )
		{
			CashGeneratorEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashGeneratorDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Accumulationcycles[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashGenerator data!!" );
				return 0;
			}
		}
		else if( departmentType == DepartmentLogicType.CashLimiter )
		{
			CashLimiterEntriesData dtData;
			if( Singleton<DataManager>.Instance.CashLimiterDataMap.TryGetValue( data.Logicentryid, out dtData ) )
			{
				return dtData.Bedsamount[ level-1 ];
			}
			else
			{
				GameLog.LogError( "LogicId " + data.Logicentryid + " doesn't exist in CashLimiter data!!" );
				return 0;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the localized label through I2 ScriptLocalization. Types without a pool get an empty
	/// string.
	/// </summary>
	public static String getPoolCapacityName( DepartmentDataEntriesData data )
	{
		switch( data.DEPARTMENTLOGICTYPE )
		{
		case DepartmentLogicType.PatientGenerator:
			return ScriptLocalization.Get("DepartmentMenus/PopUp_DoUpgrade_Patients");
		case DepartmentLogicType.CashGenerator:
		case DepartmentLogicType.SecondaryCashGenerator:
			return ScriptLocalization.Get("DepartmentMenus/PopUp_DoUpgrade_CashPool");
		case DepartmentLogicType.CashLimiter:
			return ScriptLocalization.Get("DepartmentMenus/PopUp_DoUpgrade_Beds");
		}

		return string.Empty;
	}

	/// <summary>
	/// Adds one staff member's boost for the stat when assigned, or subtracts it when removed,
	/// rounds to three decimals away from zero and sets anything below float.Epsilon to 0. Example:
	/// 0.15 + 0.1 = 0.25, and removing 0.3 from 0.25 gives -0.05, set to 0. In edit mode the UI
	/// shows the new total.
	/// </summary>
	private void updateCurrentStaffStatsBonusFactor( int staffSlot, ProfileStaffData profileStaffData, bool isStaffAssigned, TrainingItemTypes trainingStat )
	{
		//logic for energyRegenerator and Research departments has nothing to do with staff boosts, so leave...
		if( _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.EnergyRegenerator || _departmentData.DEPARTMENTLOGICTYPE == DepartmentLogicType.Research )
		{
			return;
		}

		if( profileStaffData == null )
		{
			return;
		}

		float localStat = profileStaffData.getTrainingStatBoostForCurrentLevel( trainingStat );

		float multFactor = ( isStaffAssigned ) ? 1 : -1;

		float unitFactorPerLevel = 0;
		switch( trainingStat )
		{
		case TrainingItemTypes.Skill:
			_currentStaffSkillBonusFactor = (float)System.Math.Round( _currentStaffSkillBonusFactor + localStat * multFactor, 3, MidpointRounding.AwayFromZero );
			if( _currentStaffSkillBonusFactor < float.Epsilon)
			{
				_currentStaffSkillBonusFactor = 0;
			}
			unitFactorPerLevel = _currentStaffSkillBonusFactor;
			break;
		case TrainingItemTypes.Empathy:
			_currentStaffEmpathyBonusFactor = (float)System.Math.Round( _currentStaffEmpathyBonusFactor + localStat * multFactor, 3, MidpointRounding.AwayFromZero ); 
			if( _currentStaffEmpathyBonusFactor < float.Epsilon)
			{
				_currentStaffEmpathyBonusFactor = 0;
			}
			unitFactorPerLevel = _currentStaffEmpathyBonusFactor;
			break;
		}

		if( _container.GridLogic.SceneController.IsInEditMode )
		{
			_uiConfig.onToggleStaffStatsBoosts( trainingStat, unitFactorPerLevel, isStaffAssigned );
		}
	}

	/// <summary>
	/// Rebuilds both factors from zero over the current staff list, using each staff member's boost
	/// at its present level.
	/// </summary>
	public void refreshCurrentStaffStatsBonusFactor()
	{
		_currentStaffEmpathyBonusFactor = 0;
		_currentStaffSkillBonusFactor = 0;
		for( int staffIndex = 0; staffIndex < _currentCharactersNumber; staffIndex++ )
		{
			ProfileStaffData profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByID( _profileDepartmentData.StaffData[ staffIndex ] );
			updateCurrentStaffStatsBonusFactor( staffIndex, profileStaffData, true, TrainingItemTypes.Skill );
			updateCurrentStaffStatsBonusFactor( staffIndex, profileStaffData, true, TrainingItemTypes.Empathy );
		}
	}

	public void onStaffTrain()
	{
		_roomBehaviour.onStaffTrain();
	}

	/// <summary>
	/// Energy each staff member needs, read from Staffenergyconsumption at the saved level minus
	/// one. A saved level of 0 or lower logs an error and returns 0.
	/// </summary>
	public float getEnergyConsumption()
	{
		int index = _profileDepartmentData.Level-1;
		if( index >= 0 )
		{
			return _departmentData.Staffenergyconsumption[ index ];
		}
		else
		{
			GameLog.LogError( "[DepartmentObjectLogic] getEnergyConsumption(): Trying to retrieve config for invalid level = "+ _profileDepartmentData.Level );
		}
		return 0;
	}

	/// <summary>
	/// The instance number tells rooms of the same type apart in analytics event names.
	/// </summary>
	public String getDepartmentAnalyticEventName()
	{
		int departmentInstance = Singleton<ProfileManager>.Instance.LocalProfileData.GetDepartmentInstanceNumber( _profileDepartmentData );
		string analyticsName = Singleton<AnalyticsManager>.Instance.getDepartmentAnalyticEventName( _departmentType, departmentInstance );
		return analyticsName;
	}

	/// <summary>
	/// Removes the boost handlers added in InitializeGameBoostUIForDepartment. The instance check
	/// skips this when the manager no longer exists.
	/// </summary>
	void OnDestroy()
	{
		if (Singleton<GameBoostsManager>.Instance)
		{
			Singleton<GameBoostsManager>.Instance.OnGameBoostStart -= HandleGameBoostStart;
			Singleton<GameBoostsManager>.Instance.OnGameBoostEnd -= HandleGameBoostEnd;
		}
	}
}
