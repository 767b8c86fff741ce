/*
 * Sets up the hospital main view for the event hospital by overriding the base initialization
 * sequence, and adds an intro sound to the hospital music. The sequence runs only while the
 * controller is not yet initialized. It supplies a default event-hospital model, switches to the
 * event world if needed, and initializes HUD, menus and managers in order. It then waits for the
 * profile, loads staff, sound and effects, and finishes by subscribing to boost events and zooming
 * out. A missing general-data entry ends the sequence early.
 */
using System.Collections;
using UnityEngine;

namespace MissionEvent
{
    public class EventHospitalMainViewController : HospitalMainViewController
    {
        [Header("PreAudio")]
        [SerializeField]
        AutoFadeInAudioSource _introSfx;

        public override IEnumerator InitSequence( SceneModel model )
        {
            if (!_isInitialized)
            {
                _loadingTimeWatcher.Start();

                // A null model is replaced by a default hospital model pointing at the event
                // hospital scene index.
                if (model == null)
                {
                    model = new HospitalMainViewModel();
                    model.sceneIndex = SceneIndexEnum.EventHospital;
                }

                if (!Singleton<MissionEventManager>.Instance.IsInEventWorld)
                {
                    Singleton<MissionEventManager>.Instance.ChangeGameWorld(false);
                }

                _sceneModel = model;
                _hospitalModel = _sceneModel as HospitalMainViewModel;

                //clean events
                Singleton<SlotManager>.Instance.CleanCurrencyAndInventoryActions();
                Singleton<ProfileManager>.Instance.CleanCurrencyActions();

                _inputCameraLogic.Init();
                _hudLogic.Init( this );
                _hospitalInfoMenuLogic.Init( this );
                _surgeryMenuLogic.Init( this );
                _godVoiceControlerLogic.Init( this );
                _staffEnergyRegenerator.init();

                _playerHudLogic.Init( this );

                _hudLogic.ToggleStoreButton( false );

                GeneralDataData generalData;
                if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue( GeneralDataEntriesId.PlayerUpgradeLimit, out generalData ))
                {
                    _playerUpgradeLimit = generalData.Intvalue;
                }
                else
                {
                    // On a missing entry, _playerUpgradeLimit keeps whatever value it already
                    // held, which the log shows.
                    GameLog.LogError( "PlayerUpgradeLimit entry doesn's exist in GeneralDataMap! _playerUpgradeLimit: " + _playerUpgradeLimit );
                }

                // Everything from here on runs only after the profile manager reports initialized.
                while (!Singleton<ProfileManager>.Instance.IsInitialized)
                {
                    yield return null;
                }

                yield return StartCoroutine( StaffTrayManager.init( this ) );
                yield return StartCoroutine( Singleton<AudioManager>.Instance.LoadSFXForScene( AudioAreasUsedInScene ) );
                Singleton<VFXManager>.Instance.InitForScene( _vfxPoolForScene );
                _hudLogic.updateReadyToClaimIcons();
                _hudLogic.updateListMissionCount();

                StartCoroutine( MissionCheckingRoutine() );


                _playerHudLogic.ConsumablesRegistration( true );


                // The camera starts at x 0, y 0 and the input camera's maxZDistance on z.
                mainCameraForScene.transform.position = new Vector3( 0, 0, _inputCameraLogic.maxZDistance );

                // Returning here leaves _isInitialized false, so a later call runs this setup
                // again from the start.
                if (!Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue( GeneralDataEntriesId.MainMissionHidingAttentionIcon, out _mainMissionHideAssignPopUp ))
                {
                    GameLog.LogError( "Missing MainMissionHidingAttentionIcon entry in General Data" );
                    yield break;
                }

                Singleton<InputManager>.Instance.SetDragThresholdForHospital();

                onMissionSeasonChange();

                Singleton<ResearchNodeManager>.Instance.AssignHospitalController( this );
                RefreshLogo();
                GameLog.Log( "Social manager init!" );
                Singleton<SocialManager>.Instance.Init();
                GameLog.Log( "Social manager login!" );
                Singleton<SocialManager>.Instance.login();
                GameLog.Log( "Highlight manager init!" );
                Singleton<HighlightManager>.Instance.Init();

                _rateUsManager.init();

                _loadingTimeWatcher.Stop();
                GameLog.Log( "HospitalMainViewController ready! Time elapsed: " + _loadingTimeWatcher.Elapsed );

                // Marked initialized only after every step above, so the guard at the top skips
                // all of this on later calls.
                _isInitialized = true;

                Singleton<GameBoostsManager>.Instance.OnGameBoostStart += HandleGameBoostStatusUpdate;
                Singleton<GameBoostsManager>.Instance.OnGameBoostEnd += HandleGameBoostStatusUpdate;

                _inputCameraLogic.ZoomOutToWholeHospital( 0f );
                suscribeToSpilSDKEvents();
            }
        }

        public override void PlayHospitalMusic( bool isAfterNarrative )
        {
            _sceneMusicController.PlayMusic();
            // isAfterNarrative is not used. The intro sound fades in unless it is already playing,
            // so repeated calls do not restart it.
            if(!_introSfx.IsPlaying)
            {
                _introSfx.PlayFadeIn();
            }
        }
    }
}
