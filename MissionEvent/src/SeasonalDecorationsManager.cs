/*
 * Applies one seasonal decoration event to the hospital scene. Init builds a RuntimeEventStatus
 * for each configured event and activates the first one whose window contains the current
 * TimeManager time. Activation records that event and its resource path, then starts coroutines
 * that load prefabs under the serialized anchors and swap materials on the configured renderers.
 * Other code can call the public check methods later to decorate extra tiles or department covers
 * with the same active event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeasonalDecorationsManager : Singleton<SeasonalDecorationsManager>  {

    #region Holds the runtime event status configuration for seasonal decoration trigger 

    /// <summary>
    /// Wraps one decoration entry with its absolute start and end times, so each status property is
    /// worked out again from TimeManager's current time on every read.
    /// </summary>
    public class RuntimeEventStatus
    {
        public string Id;
        public DateTime StartTime;
        public DateTime EndTime;
        public SeasonalDecorationsEntriesData seasonalDecorationConfig;
        public RuntimeEventStatus(SeasonalDecorationsEntriesData seasonalDecoData, string changeDayTimeString)
        {
            this.seasonalDecorationConfig = seasonalDecoData;
            this.Id = seasonalDecoData.Eventdecorationid;
            // The configured date and the shared day-change time are joined with a space and
            // parsed with DateTime.Parse, so the event begins at that time of day rather than
            // midnight; text that cannot be parsed throws here.
            this.StartTime = DateTime.Parse(string.Format("{0} {1}", seasonalDecoData.Eventstartdate, changeDayTimeString));
            this.EndTime = DateTime.Parse(string.Format("{0} {1}", seasonalDecoData.Eventenddate, changeDayTimeString));
        }

        public bool HasStarted
        {
            get
            {
                // Both bounds are strict: at the exact start instant HasStarted is false, and at
                // the exact end instant HasExpired is still false.
                return this.StartTime < Singleton<TimeManager>.Instance.CurrentTime;
            }
        }

        public bool HasExpired
        {
            get
            {
                return this.EndTime < Singleton<TimeManager>.Instance.CurrentTime;
            }
        }

        public bool IsActive
        {
            get
            {
                return HasStarted && !HasExpired;
            }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                // Before the start this is negative, and after expiry it is TimeSpan.MaxValue. For
                // example, if it starts on day 1 at 09:00 and now is day 3 at 10:00, the result is
                // 2 days 1 hour.
                if (this.IsActive || !this.HasStarted)
                {
                    return Singleton<TimeManager>.Instance.CurrentTime - this.StartTime;
                }
                return TimeSpan.MaxValue;
            }
        }

        public TimeSpan RemainingTime
        {
            get
            {
                // Once expired this goes negative. Before the start it is TimeSpan.MinValue.
                if (this.IsActive || this.HasExpired)
                {
                    return this.EndTime - Singleton<TimeManager>.Instance.CurrentTime;
                }
                return TimeSpan.MinValue;
            }
        }

        public int CurrentDay
        {
            get
            {
                // This takes the whole-day part of ElapsedTime, which truncates toward zero: five
                // hours before the start gives 0, and after expiry gives TimeSpan.MaxValue.Days.
                return ElapsedTime.Days;
            }
        }
    }
    #endregion // RuntimeEventStatus


    /// <summary>
    /// Configuration for all material changes
    /// </summary>
    [Serializable]
    public class MaterialChangeConfig
    {
        /// <summary>
        /// An identifier matched exactly against entries in Materialchangetargetids to find the
        /// renderer whose material gets swapped.
        /// </summary>
        public string MaterialChangeTargetIds;
        public MeshRenderer MeshToChange;
    }


    [SerializeField]
    private Transform _anchorForCameraVFX;
    [SerializeField]
    private Transform _anchorForEnvironmentDecorations;
    [SerializeField]
    private Transform _anchorForHospitalTileDecorations;
    [SerializeField]
    private Transform _anchorForRoofDecorations;
    [SerializeField]
    private MaterialChangeConfig[] _materialsChangeConfiguration;

    /// <summary>
    /// Filled once by Init, keyed by Eventdecorationid, and walked by position when looking for an
    /// active event. It stays null if Init returned early.
    /// </summary>
    private IndexedList<RuntimeEventStatus> _seasonalDecorationsSchedule;
    /// <summary>
    /// Null until an event is activated. The public check methods test this before decorating.
    /// </summary>
    private RuntimeEventStatus _currentActiveEvent;
    private HospitalMainViewController _sceneController;
    /// <summary>
    /// Prefix used by getAssetFullName for assets whose bundle is "None". It is set when an event
    /// is activated.
    /// </summary>
    private string _pathToAssets = string.Empty;
    /// <summary>
    /// Every instantiated decoration is kept here.
    /// </summary>
    private List<GameObject> _decorationsInScene = new List<GameObject>();

    /// <summary>
    /// Reads the event's IsActive again against the clock each time, so it becomes false once the
    /// end time passes.
    /// </summary>
    public bool IsAnySeasonDecorationActive { get { return (_currentActiveEvent != null && _currentActiveEvent.IsActive); } }

    public void Init(HospitalMainViewController sceneController)
    {
        // With no decoration data, the schedule and scene controller stay unset and no event is
        // activated.
        if(Singleton<DataManager>.Instance.SeasonalDecorationsDataMap == null || Singleton<DataManager>.Instance.SeasonalDecorationsDataMap.Count == 0)
        {
            GameLog.LogWarning("There are no seasonal decorations in list. Unable to initialize SeasonalDecorationsManager");
            return;
        } 
        _sceneController = sceneController;
        _seasonalDecorationsSchedule = new IndexedList<RuntimeEventStatus>();

        // If no ChangeDayTime entry exists, an empty string is used, so each event time holds only
        // the parsed date.
        string timeString = Singleton<DataManager>.Instance.GeneralDataMap.TryGetValueWithDefaultReturn<GeneralDataEntriesId, GeneralDataData>(GeneralDataEntriesId.ChangeDayTime, new GeneralDataData { Stringvalue = string.Empty }).Stringvalue;

        // gather all seasonal decoration events
        foreach (var item in Singleton<DataManager>.Instance.SeasonalDecorationsDataMap.Values)
        {
            _seasonalDecorationsSchedule.Add(item.Eventdecorationid, new RuntimeEventStatus(item, timeString));
        }
        // Only Init calls this within the class, so the active event is chosen at initialization
        // time.
        CheckForSeasonalDecorationEventStart();
    }

    private void CheckForSeasonalDecorationEventStart()
    {
        for (int i = 0, cnt = _seasonalDecorationsSchedule.Count; i < cnt; i++)
        {
            // The first active event in schedule order wins. The break keeps overlapping events
            // from being stacked.
            if (_seasonalDecorationsSchedule[i].IsActive)
            {
                OnStartSeasonalDecoration(_seasonalDecorationsSchedule[i]);
                break;
            }
        }
    }

    private void OnStartSeasonalDecoration(RuntimeEventStatus seasonalDecoration)
    {
        _currentActiveEvent = seasonalDecoration;
        //Start decorating the game with seasonal decorations
        SeasonalDecorationsEntriesData seasonalConfig = _currentActiveEvent.seasonalDecorationConfig;

        // This must be set before the loaders start, because StartCoroutine runs each coroutine up
        // to its first yield right away, and that part already calls getAssetFullName.
        _pathToAssets = seasonalConfig.Pathtoresourceassets;
        setCameraDecorations(seasonalConfig);
        setEnvironmentDecorations(seasonalConfig);
        // At activation, tile decorations go under the serialized tile anchor. Other anchors are
        // handled through checkForHospitalTileDecorations.
        setHospitalTileDecorations(seasonalConfig, _anchorForHospitalTileDecorations);
        setRoofDecorations(seasonalConfig);
        setMaterialChanges(seasonalConfig);
    }

    #region Camera Decorations
    private void setCameraDecorations(SeasonalDecorationsEntriesData seasonalConfig)
    {       
        string cameraEffectPrefabName = seasonalConfig.Cameraeffectsnameassetname;
        if (cameraEffectPrefabName == "NONE") return; // If assetName is "NONE" then don't instantiate anything

        StartCoroutine(LoadSeasonalGameObject(
            cameraEffectPrefabName,
            seasonalConfig.Cameraeffectsassetbundle,
            _anchorForCameraVFX
        ));
    }

    #endregion // Camera Decorations

    #region Environment Decorations
    private void setEnvironmentDecorations(SeasonalDecorationsEntriesData seasonalConfig)
    {
        setHospitalDecorations(
            seasonalConfig.Environmentdecorationassetnames,
            seasonalConfig.Environmentdecorationassetbundles,
            _anchorForEnvironmentDecorations
        );
    }
    #endregion // Environment Decorations

    #region Hospital Tile Decorations
    /// <summary>
    /// Lets other code decorate a tile anchor created later with the active event's tile assets. It
    /// does nothing if no event is active.
    /// </summary>
    public void checkForHospitalTileDecorations(Transform anchorParent)
    {
        if (_currentActiveEvent != null)
        {
            setHospitalTileDecorations(_currentActiveEvent.seasonalDecorationConfig, anchorParent);
        }
    }

    private void setHospitalTileDecorations(SeasonalDecorationsEntriesData seasonalConfig, Transform anchorParent)
    {
        setHospitalDecorations(
            seasonalConfig.Hospitaltiledecorationassetnames,
            seasonalConfig.Hospitaltiledecorationassetbundles,
            anchorParent
        );
    }
    #endregion // Hospital Tile Decorations

    #region Department Cover Decorations
    /// <summary>
    /// Department covers are not decorated at activation. They are only decorated when other code
    /// calls this with a cover anchor.
    /// </summary>
    public void checkForDepartmentCoverDecoration(Transform anchorParent)
    {
        if (_currentActiveEvent != null)
        {
            setDepartmentCoverDecoration(_currentActiveEvent.seasonalDecorationConfig, anchorParent);
        }
    }

    private void setDepartmentCoverDecoration(SeasonalDecorationsEntriesData seasonalConfig, Transform anchorParent)
    {
        setHospitalDecorations(
        seasonalConfig.Departmentcoverdecorationassetname,
        seasonalConfig.Departmentcoverdecorationassetbundle,
        anchorParent
        );
    }
    #endregion // Department Cover Decorations


    #region Roof Decorations
    private void setRoofDecorations(SeasonalDecorationsEntriesData seasonalConfig)
    {
        setHospitalDecorations(
            seasonalConfig.Roofdecorationassetnames,
            seasonalConfig.Roofdecorationassetbundles,
            _anchorForRoofDecorations
        );
    }
    #endregion // Roof Decorations

    #region Hospital Decorations
    /// <summary>
    /// Names and bundles are parallel arrays read by the same index, so the bundle array must be at
    /// least as long as the name array. Each pair starts its own load coroutine, and the loads
    /// finish independently.
    /// </summary>
    private void setHospitalDecorations(string[] decorationAssetNames, string[] decorationAssetBundles, Transform anchorParent)
    {
        int cnt = decorationAssetNames.Length;
        if (cnt == 0) return;

        string decorationAssetName = string.Empty;
        string decorationBundle = string.Empty;
        for (int i = 0; i < cnt; ++i)
        {
            decorationAssetName = decorationAssetNames[i];
            decorationBundle = decorationAssetBundles[i];

            StartCoroutine(LoadSeasonalGameObject(
                decorationAssetName,
                decorationBundle,
                anchorParent
            ));
        }
    }
    #endregion

    #region Material Change
    /// <summary>
    /// Changes out object materials based on the seasonal material configurations in the seasonalConfig
    /// </summary>
    /// <param name="seasonalConfig"></param>
    private void setMaterialChanges(SeasonalDecorationsEntriesData seasonalConfig)
    {
        // Source names, source bundles and target ids are three parallel arrays indexed together.
        // The length comes from the source-name array.
        int cnt = seasonalConfig.Materialchangesourceids.Length;
        if (cnt == 0) return;

        string materialAssetName = string.Empty;
        string materialAssetBundle = string.Empty;
        MeshRenderer meshToChange = null;
        for (int i = 0; i < cnt; ++i)
        {
            materialAssetName = seasonalConfig.Materialchangesourceids[i];
            materialAssetBundle = seasonalConfig.Materialchangesourcebundle[i];
            meshToChange = getMeshToChange(seasonalConfig.Materialchangetargetids[i]);
            // Targets with no matching serialized configuration are skipped without loading
            // anything.
            if (meshToChange == null) continue;

            StartCoroutine(LoadSeasonalMaterial(
                materialAssetName,
                materialAssetBundle,
                meshToChange
            ));
        }
    }
    /// <summary>
    /// Return the associated mesh from the materialChangeConfigurations that is to have its material changed
    /// </summary>
    /// <param name="meshId"></param>
    /// <returns></returns>
    private MeshRenderer getMeshToChange(string meshId)
    {
        // Uses exact string equality and returns the first match, so duplicate ids after the first
        // are never used.
        MaterialChangeConfig config = _materialsChangeConfiguration.FirstOrDefault(x => x.MaterialChangeTargetIds == meshId);
        return config != null ? config.MeshToChange : null;
    }

    #endregion // Material Change

    #region Load Asset Functions
    /// <summary>
    /// Asset Loader Coroutine that will load and instantiate a GameObject under the parentObj transform
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="assetBundle"></param>
    /// <param name="parentObj"></param>
    /// <returns></returns>
    private IEnumerator LoadSeasonalGameObject(string assetName, string assetBundle, Transform parentObj)
    {
        // Each load adds a separate loader component to this GameObject.
        AssetLoaderAsyncOperation loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
        assetName = getAssetFullName(assetName, assetBundle);
        loader.Init(assetName, assetBundle, true);
         
        // Polls once per frame until the loader reports completion.
        while (!loader.IsDone && !loader.IsDone)
        {
            yield return null;
        }

        if (loader.LoadedObject != null)
        {
            GameObject decoration = Instantiate(loader.LoadedObject) as GameObject;
            // Passing false keeps the prefab's local position, rotation and scale, so they are
            // applied relative to the anchor.
            decoration.transform.SetParent(parentObj, false);
            _decorationsInScene.Add(decoration);
        }
    }

    /// <summary>
    /// Asset Loader Coroutine that changes a meshs current material given the seasonalAssetLoader loadsobject
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="assetBundle"></param>
    /// <param name="targetObject"></param>
    /// <returns></returns>
    private IEnumerator LoadSeasonalMaterial(string assetName, string assetBundle, MeshRenderer targetObject)
    {
        AssetLoaderAsyncOperation loader = gameObject.AddComponent<AssetLoaderAsyncOperation>();
        assetName = getAssetFullName(assetName, assetBundle);
        loader.Init(assetName, assetBundle, true);

        while (!loader.IsDone && !loader.IsDone)
        {
            yield return null;
        }

        if (loader.LoadedObject != null)
        {
            // A loaded object that is not a Material is ignored, and the renderer is left
            // unchanged.
            Material newMaterial = loader.LoadedObject as Material;
            if (newMaterial != null)
            { 
                // Setting Renderer.material replaces the renderer's first material slot.
                targetObject.material = newMaterial;
            }
        }
    }

    /// <summary>
    /// Depending on wether or not this is an internal resources file determines wether or not it loads
    /// from the internal resources folder or an asset bundle.
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="assetBundle"></param>
    /// <returns></returns>
    private string getAssetFullName(string assetName, string assetBundle) {
        // Only an exact "None" bundle gets the event's path prefix. With _pathToAssets "Decor/"
        // and name "A", the result is "Decor/A". Any other bundle keeps the bare name.
        if (assetBundle == "None")
        {
            return _pathToAssets + assetName;
        }
        else
        {
            return assetName;
        }
    }
    #endregion // Load Asset Functions
}
