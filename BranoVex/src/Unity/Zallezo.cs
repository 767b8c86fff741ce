/*
 * Fronts a localization core (ALInternal) as a single Unity component. Static calls check that the
 * core is initialized, then forward to private instance methods, which call ALInternal.Instance
 * and refresh AutoTranslate components after updates or language changes. _Init builds an
 * ALConfigUnity from the inspector Settings and registers callbacks for HTTP requests, on-screen
 * string collection, screenshot capture and screenshot upload. Most of these callbacks hop onto a
 * locked action queue, which Update drains each frame (UpdateActionsFromEditor does this in edit
 * mode). A per-frame coroutine reads touches, mouse and keys to open the screenshot menu or the
 * PIN-protected draft mode dialog. Editor-only static tools convert packaged setting archives into
 * memory databases and switch SQLite libraries on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BranoVex.IO.Compression;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Diagnostics;

namespace BranoVex.Unity
{
    /// <summary>
    /// Singleton component. AddZallezoInstance and Awake both remove extra copies, and the static
    /// API reaches the one that is kept through the lazily filled Instance property.
    /// </summary>
    public class Zallezo : MonoBehaviour
    {
        /// <summary>
        /// A name/value pair edited in the inspector. _Init copies each pair into the configuration
        /// dictionary with Dictionary.Add, so two entries with the same name make initialization
        /// throw.
        /// </summary>
        [Serializable]
        public class ALSetting
        {
            public string name;
            public string value;
        }

        /// <summary>
        /// Serializable so the event can be wired up in the inspector. Awake invokes
        /// firstUpdateCallbackEvent with the success flag of the first string update.
        /// </summary>
        [Serializable]
        public class UpdateFinishedEvent : UnityEvent<bool> {}

        /// <summary>
        /// On an iPhone player with this flag set, _Init returns before building a config, so
        /// ALInternal stays uninitialized and IsCallAllowed refuses every public call.
        /// </summary>
        internal bool UseNativeIOS;
        /// <summary>
        /// On Android, _Init's branch for this flag is empty, so setup continues with the managed
        /// path whether or not the flag is set.
        /// </summary>
        internal bool UseNativeAndroid;
        public UpdateFinishedEvent firstUpdateCallbackEvent;
        /// <summary>
        /// preScreenshotEvent fires before the core starts a capture. postScreenshotEvent fires
        /// after the user's upload callback has run.
        /// </summary>
        public UnityEvent preScreenshotEvent;
        public UnityEvent postScreenshotEvent;
        /// <summary>
        /// Read only inside _Init, where it adds "ZallezoUseMemDB" = "true" to the config. Because
        /// _Init returns early once the core is initialized, a later change through
        /// UseMemoryDBActive does not reach an existing config.
        /// </summary>
        public bool UseMemoryDB;

        /// <summary>
        /// Reflection results cached by CheckForGvrViewer. They let VRModeEnabled read and write
        /// the viewer's VR flag in the editor.
        /// </summary>
        internal static PropertyInfo VRModeEnabled_Property = null;
        internal static object GvrViewer_Instance_Value = null;
        internal static bool checkedForGvrViewer = false;
        /// <summary>
        /// Records whether VR was on when the screenshot button was pressed. CaptureScreenCoroutine
        /// turns VR back on after reading the pixels when it is set.
        /// </summary>
        internal static bool vrWasEnabled = false;

        // The keys used to activate the draft menu
        // For desktop: The keys entered must be pressed at the same time. 
        // For mobile: Attention for touch input, 3 fingers are reserved for other use (draft mode key input), so they cannot be actively used for triggering the draft menu.
        public KeyCode[] ScreenshotMenuActivationKeys = new KeyCode[] { KeyCode.Backspace, KeyCode.Return, KeyCode.LeftControl };

        /// <summary>
        /// Iterated by _Init with no null check, so it must be assigned by the time initialization
        /// runs.
        /// </summary>
        public ALSetting[] Settings;

        /// <summary>
        /// In the editor, and only after the core initializes successfully, _Init forces the core's
        /// draft mode to this value, whether true or false.
        /// </summary>
        public bool EditorDraftMode;

        /// <summary>
        /// Returned unchanged by SdkVersion on every platform.
        /// </summary>
        private const string ZALLEZO_UNITY_SDKVERSION = "1.0.33";

        /// <summary>
        /// Assigned only inside AddZallezoInstance. Awake does not set it, so the first read of
        /// Instance afterwards adopts the object that Awake kept.
        /// </summary>
        private static Zallezo _instance;
        /// <summary>
        /// Serializes AddZallezoInstance so that two callers cannot each instantiate the prefab.
        /// </summary>
        private static object instanceLock = new object();
        /// <summary>
        /// Guards the body of _Init. The _Initialized check that decides whether to run it happens
        /// before this lock is taken.
        /// </summary>
        private static object initLock = new object();

        /// <summary>
        /// Last mouse position used by the editor mouse emulation to tell Moved from Stationary.
        /// Vector3.zero counts as "no previous position".
        /// </summary>
        private Vector3 previousMousePosition;
        private IALConfig config;

        /// <summary>
        /// Filled from any thread by QueueOnMainThread. Both sides lock on this list itself.
        /// </summary>
        private static List<Action> queuedActions = new List<Action>();

        /// <summary>
        /// Snapshot buffer reused by UpdateActions. Actions run from this copy outside the lock, so
        /// an action can queue more work without deadlocking; that work runs on the next drain.
        /// </summary>
        private static List<Action> currentQueuedActions = new List<Action>();

        /// <summary>
        /// Folder under Application.dataPath that receives converted memory databases. The trailing
        /// slash lets Path.Combine append a subfolder per archive.
        /// </summary>
        private const string MEMDB_DATA_DIR = "Zallezo/Internal/Resources/Data/";
        /// <summary>
        /// Search pattern for the setting archives that ZallezoMemDBSetup converts.
        /// </summary>
        private const string SETTINGSFILE_NAME_PATTERN = "*.zallezo.bytes";
        /// <summary>
        /// File extension given to persisted memory databases. It matches the archive pattern
        /// above, which is why ZallezoMemDBSetup clears the output folder before it searches.
        /// </summary>
        private const string ZALLEZO_BINARY_FILEEXT = ".zallezo.bytes";
        /// <summary>
        /// Name of the JSON file expected inside each archive. It is renamed to app.zallezo.txt
        /// after extraction.
        /// </summary>
        private const string ZALLEZO_JSON_NAME = "app.zallezo";
        /// <summary>
        /// Path, relative to the editor contents folder passed to ZallezoSqliteSetup, where the
        /// Mono libraries are copied from.
        /// </summary>
        private const string monoLibPath = "Mono/lib/mono/Unity/";

        /// <summary>
        /// Fixed UI texts written into the draft menu and draft mode dialog prefabs, replacing
        /// whatever the prefab labels contain.
        /// </summary>
        private const string ZALLEZO_DRAFTMENU_TAGSELECTLABEL = "-Select Tag-";
        private const string ZALLEZO_DRAFTMENU_SCREENSHOTBUTTON = "Capture Screen";

        /// <summary>
        /// The instance field is non-null exactly while the screenshot menu exists, and
        /// ScreenshotMenuExists tests it.
        /// </summary>
        private GameObject draftMenuPrefab;
        private GameObject draftMenuInstance;

        /// <summary>
        /// Assigned while CreateScreenshotMenu walks the prefab and cleared by
        /// DestroyScreenshotMenu. SelectedScreenTag reads it without a null check, so it is only
        /// usable while the menu exists.
        /// </summary>
        private Dropdown draftMenuDropDown;

        /// <summary>
        /// Screen tag list whose indices line up with the dropdown options.
        /// </summary>
        private List<String> screenTags = new List<String>();

        /// <summary>
        /// Time.time of the last key-chord toggle. It keeps one held chord from toggling the menu
        /// again within half a second.
        /// </summary>
        private float lastKeyTriggered = 0;

        private const string ZALLEZO_DRAFTMODE_OK = "OK";
        private const string ZALLEZO_DRAFTMODE_ABORT = "Abort";
        private const string ZALLEZO_DRAFTMODE_MESSAGE = "Enter your Draft Mode key.";

        private const string ZALLEZO_DRAFTMODE_HINT = "Draft Mode key";
        private const string ZALLEZO_DRAFTMODE_WRONG_PIN = "Wrong PIN, please try again.";
        private const string ZALLEZO_DRAFTMODE_TITLE_ENABLE = "Enable Draft Mode";
        private const string ZALLEZO_DRAFTMODE_TITLE_DISABLE = "Disable Draft Mode";


        /// <summary>
        /// draftModeDialogInstance doubles as the "dialog is open" flag. ShowDraftModeDialog
        /// refuses to open a second dialog while it is set.
        /// </summary>
        private GameObject draftModeDialogPrefab;
        private GameObject draftModeDialogInstance;

        /// <summary>
        /// One tracker per active touch, keyed by fingerId, plus editor mouse buttons 0 and 1. Its
        /// Count decides whether DraftModeUpdateCheck starts the draft mode timer.
        /// </summary>
        private Dictionary<int, TouchTracker> touchTracker = new Dictionary<int, TouchTracker>();

        /// <summary>
        /// True while the draft mode timer is running for the current multi-finger hold. It keeps
        /// the timer from being started again on every frame.
        /// </summary>
        private bool draftModeTouchActive = false;

        private static HttpRequestDelegate du;
        private static CollectStringsOnScreenDelegate dv;
        private static CaptureScreenshotDelegate dw;
        private static UploadScreenshotDelegate dx;
        private static ALConfigUnity.ExecuteOnMainthreadDelegateType dy;

        private static Dictionary<string, int> dz;

        private Zallezo() 
        {

        }

        /// <summary>
        /// Reading any of these flags goes through Instance, so it creates the singleton if none
        /// exists yet.
        /// </summary>
        public static bool UseNativeIOSActive
        {
            get
            {
                return Instance.UseNativeIOS;
            }
        }

        public static bool UseNativeAndroidActive
        {
            get
            {
                return Instance.UseNativeAndroid;
            }
        }

        /// <summary>
        /// If UseMemoryDB is enabled, the data in the Editor will be read from the zallezo dbs in Resources/Data.
        /// </summary>
        public static bool UseMemoryDBActive
        {
            get
            {
                return Instance.UseMemoryDB;
            }
            // Changes only the component field. See UseMemoryDB for when that value is actually
            // used.
            set
            {
                Instance.UseMemoryDB = value;
            }
        }

        #region Helpers for VR

        /// <summary>
        /// Provides reflection mappings for the GvrViewer class.
        /// </summary>
        internal static void CheckForGvrViewer() 
        {
            // After a successful lookup the body never runs again. Failure paths reset
            // checkedForGvrViewer so the next call retries, which can happen on every read of
            // VRModeEnabled until the viewer appears.
            if (checkedForGvrViewer)
            {
                return;
            }

            // Set before the lookup so that an editor session without the viewer type, where t is
            // null, does not search again.
            checkedForGvrViewer = true;
            // Outside the editor nothing is looked up and the flag stays true, because players use
            // VRSettings directly.
            if (Application.isEditor)
            {
                // check for GvrViewer component in case we are in the editor
                try
                {
                    if (VRModeEnabled_Property == null)
                    {
                        // Resolved by name so this code compiles without the VR package. A null
                        // result simply leaves both cached values null.
                        Type t = ALDeviceUtilUnity.GetTypeFromString("GvrViewer");
                        if (t != null)
                        {
                            MonoBehaviour comp = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(t);
                            // A missing or disabled viewer component resets the flag, so the
                            // lookup repeats once the component becomes active.
                            if (comp != null && comp.isActiveAndEnabled)
                            {
                                PropertyInfo instanceInfo = t.GetProperty("Instance");
                                GvrViewer_Instance_Value = instanceInfo.GetValue(null, null);
                                if (GvrViewer_Instance_Value != null)
                                {
                                    VRModeEnabled_Property = t.GetProperty("VRModeEnabled");
                                }
                                else
                                {
                                    checkedForGvrViewer = false;
                                }
                            }
                            else
                            {
                                checkedForGvrViewer = false;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ALLog.Debug("Exception checking for GvrViewer: "+e.Message);
                    // The flag is reset only when the instance had already been fetched, so a
                    // lookup that failed earlier stays marked as checked.
                    if (GvrViewer_Instance_Value != null)
                    {
                        checkedForGvrViewer = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Property to access VRSettings.enabled, also for editor usage of Google VR SDK for Unity.
        /// </summary>
        internal static bool VRModeEnabled
        {
            // In the editor the value comes from the reflected viewer property, and any exception,
            // or a viewer that was not found, yields false. In players it mirrors
            // VRSettings.enabled.
            get
            {
                bool vrModeEnabled = false;
                if (Application.isEditor)
                {
                    try
                    {
                        CheckForGvrViewer();
                        if (VRModeEnabled_Property != null && GvrViewer_Instance_Value != null)
                        {
                            object value = VRModeEnabled_Property.GetValue(GvrViewer_Instance_Value, null);
                            vrModeEnabled = (bool)value;
                        }
                    }
                    catch (Exception e)
                    {
                        ALLog.Debug("Exception getting VRModeEnabled: " + e.Message);
                    }
                }
                else
                {
                    vrModeEnabled = UnityEngine.VR.VRSettings.enabled;
                }
                return vrModeEnabled;
            }
            // In the editor, writing does nothing unless CheckForGvrViewer found the viewer.
            // Exceptions are only logged.
            set
            {
                // The Google VR SDK uses a singleton with private instance for its VREmulator configuration in editor mode.
                if (Application.isEditor)
                {
                    try
                    {
                        CheckForGvrViewer();
                        if (VRModeEnabled_Property != null && GvrViewer_Instance_Value != null)
                        {
                            VRModeEnabled_Property.SetValue(GvrViewer_Instance_Value, value, null);
                        }
                    }
                    catch (Exception e)
                    {
                        ALLog.Debug("Exception setting VRModeEnabled: " + e.Message);
                    }
                }
                else
                {
                    UnityEngine.VR.VRSettings.enabled = value;
                }
            }
        }
        #endregion Helpers for VR

        public static bool WasUpdatedOnce
        {
            get
            {
                // Unlike the flags above, these pass straight to ALInternal and do not create the
                // component.
                return ALInternal.Instance.WasUpdatedOnce;
            }
        }

        public static bool LastUpdateHadNewStrings
        {
            get
            {
                return ALInternal.Instance.LastUpdateHadNewStrings;
            }
        }

        #region Singleton

        /// <summary>
        /// Lazily creates or adopts the component. Any static member that goes through here can
        /// therefore instantiate the "Zallezo" prefab as a side effect.
        /// </summary>
        private static Zallezo Instance
        {
            get
            {
                if(_instance == null)
                {
                    AddZallezoInstance();
                }
                return _instance;
            }
        }

        #endregion Singleton

        public static List<string> DefaultRequestLanguages
        {
            get
            {
                return ALInternal.Instance.DefaultRequestLanguages;
            }
        }

        public static IEnumerable<string> AvailableLanguages
        {
            get
            {
                return ALInternal.Instance.AvailableLanguages;
            }
        }

        public static void CloseDatabases()
        {
            ALInternal.Instance.CloseDatabases();
        }

        /// <returns>True if an instance already existed in the scene, false otherwise. </returns>
        public static bool AddZallezoInstance()
        {
            // Result is true when a component was found in the scene, even if this call then had
            // to destroy duplicates.
            bool alreadyExisting = false;

            // lock to avoid double creation of the instance, also in combination with other init methods.
            lock (instanceLock)
            {
                // Set first so that the duplicate warning below already goes through the Unity log
                // printer.
                ALLog.Printer = ALConfigUnity.alLogPrinter;
                Type t = typeof(Zallezo);
                // FindObjectsOfType returns only active objects, so an inactive Zallezo in the
                // scene is not found and a new one is created from the prefab.
                Zallezo[] instances = UnityEngine.Object.FindObjectsOfType<Zallezo>();

                // make sure we only have one component
                Zallezo instanceAL = null;
                if(instances.Length > 0)
                {
                    alreadyExisting = true;
                    instanceAL = instances[0];
                    if (instances.Length > 1)
                    {
                        ALLog.Warn("There is more than one instance of Singleton of type {0}. Keeping the first. Destroying the others.", t);

                        for (int i = 1; i < instances.Length; i++)
                        {
                            // DestroyImmediate removes the duplicates within this call, so they
                            // are gone before the kept instance is initialized, in edit mode as
                            // well.
                            DestroyImmediate(instances[i].gameObject);

                        }
                    }
                }

                // create the object if not existing or set the singleton for the existing instance.
                if (instanceAL == null)
                {
                    // if it is not there, add the prefab.
                    GameObject goPrefab = Resources.Load("Zallezo") as GameObject;
                    // The prefab must exist in a Resources folder under the name "Zallezo", and it
                    // must carry this component, because GetComponent below depends on it.
                    GameObject go = UnityEngine.Object.Instantiate(goPrefab);
                    go.name = goPrefab.name;

                    // DontDestroyOnLoad is skipped only in edit mode outside play, where the
                    // object stays an ordinary scene object.
                    if(!Application.isEditor || Application.isPlaying)
                    {
                        UnityEngine.Object.DontDestroyOnLoad(go);
                    }

                    _instance = go.GetComponent<Zallezo>();
                    _instance._Init();
                }
                else if(_instance == null)
                {
                    // Reached when a component exists but _instance was never set, for example one
                    // kept by Awake. _Init returns at once if the core is already initialized.
                    _instance = instanceAL;
                    _instance._Init();
                }
            }

            return alreadyExisting;
        }

        #region Initialization

        /// <summary>
        /// The scene instance initializes itself and immediately starts a first update, without
        /// waiting for a static call.
        /// </summary>
        void Awake()
        {
            // FindObjectsOfType includes this object, so a count above one means another copy
            // exists. Destroy is deferred to the end of the frame, hence the early return.
            if(FindObjectsOfType(GetType()).Length > 1)
            {
                ALLog.Warn(" Zallezo object already exists, destroying this instance");
                Destroy(gameObject);
                return;
            }

            // _instance is not assigned here. The next Instance read adopts this object through
            // AddZallezoInstance.
            DontDestroyOnLoad(gameObject);
            _Init();

            // The lambda is always non-null, so _Update always queues it. The first update
            // therefore always refreshes AutoTranslate on success and then fires
            // firstUpdateCallbackEvent on the main thread.
            _Update((bool success) =>
             {
                 if (firstUpdateCallbackEvent != null)
                     firstUpdateCallbackEvent.Invoke(success);
             });
        }

        /// <summary>
        /// In play mode the queue is drained once per frame. Callbacks and requests queued by
        /// background threads wait at most a frame.
        /// </summary>
        void Update()
        {
            UpdateActions();
        }

        /// <summary>
        /// Edit mode gets no Update calls, so editor code must call this repeatedly to run queued
        /// requests and callbacks.
        /// </summary>
        public static void UpdateActionsFromEditor()
        {
            if (IsCalledFromEditor)
            {
                UpdateActions();
            }
        }

        private static void UpdateActions()
        {
            // The whole queue is moved to the snapshot under the lock, and the actions are then
            // run without holding it.
            lock (queuedActions)
            {
                currentQueuedActions.Clear();
                currentQueuedActions.AddRange(queuedActions);
                queuedActions.Clear();
            }

            // Actions run in queue order. An exception propagates out of the loop, and the
            // remaining snapshot entries do not run, because they were already removed from
            // queuedActions.
            for (int i = 0; i < currentQueuedActions.Count; i++)
            {
                currentQueuedActions[i].Invoke();
            }
        }

        /// <summary>
        /// Callable from background threads. It only appends under the same lock that UpdateActions
        /// takes, and the action runs on the next drain.
        /// </summary>
        internal static void QueueOnMainThread(Action action)
        {
            lock (queuedActions)
            {
                queuedActions.Add(action);
            }
        }

        public static void Init()
        {
            Instance._Init();
        }

        /// <summary>
        /// Reads the core's state, but going through Instance may create the component first.
        /// </summary>
        public static bool Initialized
        {
            get
            {
                return Instance._Initialized;
            }
        }
        #endregion Initialization

        /// <summary>
        /// True only in edit mode. Play mode inside the editor returns false.
        /// </summary>
        public static bool IsCalledFromEditor
        {
            get
            {
                return Application.isEditor && !Application.isPlaying;
            }
        }

        /// <summary>
        /// Update the Zallezo strings.
        /// </summary>
        /// <param name="callback">A delegate to call when the update has finished. Might be called asynchronously.</param>
        public static void Update(ZallezoCallbackDelegate callback)
        {
            // When not initialized, the callback is invoked synchronously with false, so callback
            // must be non-null here.
            if(!Instance.IsCallAllowed())
            {
                callback(false);
                return;
            }
            // On the allowed path the callback arrives later, on the main thread through the
            // queue, and only if it is non-null.
            Instance._Update(callback);
        }

        /// <summary>
        /// Update strings syncing the specified groups and languages.
        /// </summary>
        /// <param name="groups">The groups to sync.</param>
        /// <param name="languages">The languages to sync.</param>
        /// <param name="callback">A delegate to call when the update has finished. Might be called asynchronously.</param>
        public static void Update(List<string> groups, List<string> languages, ZallezoCallbackDelegate callback)
        {
            // The same checks as the overload above, but syncing only the given groups and
            // languages.
            if(!Instance.IsCallAllowed())
            {
                callback(false);
                return;
            }
            Instance._Update(groups,languages,callback);
            // Note - due to the downloading process, it is asynchronous in all cases.
            // You probably want to use the callback-Param to be informed when it has finished,
            // so your app can use the updated texts and languages.
        }

        /// <summary>
        /// Tries to set the user current Language to the language given.
        /// </summary>
        /// <param name="language">A string ISO 639-1 representing the language eg "en"</param>
        /// <remarks> Setting the Language will trigger a download of all missing String data for the set language and your code will have to react to this, 
        /// e.g. make use af AutoTranslate or a GetString Method. </remarks>
        public static bool SetLanguage(string language)
        {
            // Returns false when not initialized. IsCallAllowed has already logged which method
            // was called too early.
            if(!Instance.IsCallAllowed())
            {
                return false;
            }
            return Instance._SetLanguage(language);
        }

        /// <summary>
        /// Returns the translated string for the given id or the provided default string.
        /// </summary>
        /// <returns>String value</returns>
        /// <param name="id">key as defined with the Zallezo service</param>
        /// <param name="defaultValue">A default value to return in case no text is found.</param>
        public static string GetString(string id, string defaultValue, params object[] formatArgs)
        {
            // Before initialization the default is returned unformatted, so formatArgs are
            // ignored.
            if(!Instance.IsCallAllowed())
            {
                ALLog.Warn("Zallezo not initialized! returning defaultValue");
                return defaultValue;
            }
            return Instance._GetString(id, defaultValue, formatArgs);
        }

        /// <summary>
        /// Returns the translated string for the given id or the provided default string.
        /// </summary>
        /// <returns>String value</returns>
        /// <param name="id">key as defined with the Zallezo service</param>
        /// <param name="defaultValue">A default value to return in case no text is found.</param>
        public static string GetQuantityString(string id, string defaultValue, int quantity, params object[] formatArgs)
        {
            if (!Instance.IsCallAllowed())
            {
                ALLog.Warn("Zallezo not initialized! returning defaultValue");
                return defaultValue;
            }
            return Instance._GetQuantityString(id, defaultValue, quantity, formatArgs);
        }

        /// <summary>
        /// returns the current SDK version
        /// </summary>
        public static string SdkVersion()
        {
            // Goes through Instance, which may create the component, but does not require
            // initialization.
            return Instance._SdkVersion();
        }

        /// <summary>
        /// captures current screen and uploads a screenshot with the specified screenTag 
        /// </summary>
        /// <returns>The screenshot.</returns>
        /// <param name="screenTag">Screen tag.</param>
        /// <param name="zallezoIDs">Zallezo identifiers.</param>
        /// <param name="cb">Delegate to execute when the upload has finished.</param>
        public static void CaptureScreenshot(string screenTag, List<string> zallezoIDs = null, ZallezoCallbackDelegate cb = null)
        {
            // When not initialized the method returns without invoking cb, and neither screenshot
            // event fires.
            if (!Instance.IsCallAllowed())
            {
                return;
            }
            Instance._CaptureScreenshot(screenTag, zallezoIDs, cb);
        }

        /// <summary>
        /// Hides or shows the screenshot menu and returns true if operation was successful.
        /// </summary>
        public static bool SetScreenshotMenuVisible(bool visible)
        {
            // Returns false when the core is not initialized, before the draft mode check in
            // _SetScreenshotMenuVisible is reached.
            if (!Instance.IsCallAllowed())
            {
                return false;
            }
            return Instance._SetScreenshotMenuVisible(visible);
        }

        #region priv. Methods

        /// <summary>
        /// Builds the core configuration once, registers the platform callbacks, and starts the
        /// input coroutine. Repeated calls are cheap because of the check below.
        /// </summary>
        private void _Init()
        {
            // Checked before initLock, so most repeat calls never touch the lock.
            if (_Initialized)
            {
                ALLog.Debug("Zallezo _Init - Zallezo already initialized.");
                return;
            }

            lock (initLock)
            {
                System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

                // Android falls through to the managed setup, while a native iPhone build stops
                // here with the core uninitialized.
                if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
                {
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
                {
                    // now going trough native. return.
                    return;
                }

                // set configs.
                Dictionary<string, string> configDict = new Dictionary<string, string>();

                // Dictionary.Add throws on a duplicate setting name, which aborts initialization
                // before the core is configured.
                foreach (ALSetting setting in Settings)
                {
                    configDict.Add(setting.name, setting.value);
                }

                // add the platform specific settings to the dict.
                if (UseMemoryDB)
                {
                    // Added with Add, so a Settings entry already named "ZallezoUseMemDB" makes
                    // this line throw when UseMemoryDB is on.
                    configDict.Add("ZallezoUseMemDB", "true");
                }

                // The settings dictionary is handed to ALConfigUnity, and the callbacks below are
                // then registered on it.
                config = new ALConfigUnity(configDict);

                // The HTTP, capture and upload callbacks all hop to the main thread through
                // QueueOnMainThread before they touch Unity APIs.
                config.SetDelegate<HttpRequestDelegate>(ExecuteUnityWWWRequest);

                // Registered directly, with no queue hop, so it runs on whichever thread the core
                // calls it from.
                config.SetDelegate<CollectStringsOnScreenDelegate>(CollectStringsOnScreen);

                config.SetDelegate<CaptureScreenshotDelegate>(ExecuteUnityCaptureScreen);

                config.SetDelegate<UploadScreenshotDelegate>(ExecuteUnityUploadScreen);

                // Lets the core schedule its own work on the main thread through the same queue.
                config.SetDelegate<ALConfigUnity.ExecuteOnMainthreadDelegateType>(QueueOnMainThread);

                // Replaces the printer set in AddZallezoInstance with the one from the new config.
                ALLog.Printer = config.ALLogPrinter;

                // The core reports success through its Initialized flag, which _Initialized reads
                // next, not through a return value.
                ALInternal.Instance.Init(config);

                // The draft mode override and the gesture coroutine are set up only when core
                // initialization succeeded.
                if (_Initialized)
                {
                    // In the editor the inspector flag is applied either way: EditorDraftMode
                    // false actively switches draft mode off.
                    if (Application.isEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        ALLog.Verbose("Editor detected, editor draft mode set to : {0}.", EditorDraftMode);
                        if (EditorDraftMode)
                        {
                            ALLog.Verbose("Activating draft mode.");
                        }
                        else
                        {
                            ALLog.Verbose("Deactivating draft mode.");
                        }
                        ALInternal.Instance.ForceDraftModeActive(EditorDraftMode);
                    }

                    ALLog.Debug("Deviceutil info " + Environment.NewLine + " deviceModel {0} " + Environment.NewLine + " operatingSystem {1} " + Environment.NewLine + " platform {2} " + Environment.NewLine + " genuine {3} " + Environment.NewLine + " bundleIdentifier {4} " + Environment.NewLine + " bundleVersion {5} " + Environment.NewLine + " did {6}"
                        , config.ALDeviceUtil.DeviceModel, config.ALDeviceUtil.OperatingSystem, config.ALDeviceUtil.Platform, config.ALDeviceUtil.Genuine, config.ALDeviceUtil.BundleIdentifier, config.ALDeviceUtil.BundleVersion, config.ALDeviceUtil.Did);
                    ALLog.Debug("resolution : " + Screen.currentResolution);
                    // One gesture: two fingers, each moving more than 270 pixels vertically within
                    // 0.81 seconds of touching down.
                    GestureTracker[] gTrackers = { new SwipeDownGesture(2, 270.0f, 0.81f) };
                    // actions[i] belongs to gTrackers[i]. This action toggles the screenshot menu.
                    Action[] actions = { () =>
                    {
                        if (ScreenshotMenuExists())
                        {
                            DestroyScreenshotMenu();
                        }
                        else
                        {
                            CreateScreenshotMenu();
                        }
                    }
                    };
                    // Runs for the lifetime of this component, checking input once per frame.
                    StartCoroutine(CheckForGestures(gTrackers, actions));
                }
            }
        }

        /// <summary>
        /// Reads the core's flag directly, without going through Instance.
        /// </summary>
        private bool _Initialized
        {
            get
            {
                return ALInternal.Instance.Initialized;
            }
        }

        private void _Update(ZallezoCallbackDelegate callback)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {
            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {

            }

            // With a null callback nothing is queued at all, so AutoTranslate components are not
            // refreshed either.
            ZallezoCallbackDelegate internalCB = delegate (bool success)
            {
                if (callback != null)
                {
                    // The core may finish on another thread, so the refresh and the user callback
                    // are moved to the main thread, where FindObjectsOfType may be called.
                    QueueOnMainThread(delegate
                    {
                        if (success)
                        {
                            // On success every AutoTranslate component in the scene is
                            // re-translated before the user callback sees the result.
                            AutoTranslate.TriggerTranslateAll(FindObjectsOfType<AutoTranslate>());
                        }
                        callback(success);
                    });
                }
            };

            // Null groups and languages are passed to the core unchanged. Choosing what to sync in
            // that case is left to it.
            ALInternal.Instance.Update(null, null, internalCB, null);
        }

        /// <summary>
        /// Same wrapping as the overload above, forwarding the requested groups and languages to
        /// the core.
        /// </summary>
        private void _Update(List<string> groups, List<string> languages, ZallezoCallbackDelegate callback)
        {
            ALLog.Debug("_update called");
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {
            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {

            }

            ZallezoCallbackDelegate internalCB = delegate (bool success)
            {
                if (callback != null)
                {
                    QueueOnMainThread(delegate
                    {
                        if (success)
                        {
                            AutoTranslate.TriggerTranslateAll(FindObjectsOfType<AutoTranslate>());
                        }
                        callback(success);
                    });
                }
            };

            ALInternal.Instance.Update(groups, languages, internalCB, null);
        }

        private bool _SetLanguage(string language)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {
            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {

            }

            // Synchronous. The result is returned directly, and on success the refresh below runs
            // on the caller's thread, which must be the main thread because FindObjectsOfType is
            // used.
            bool success = ALInternal.Instance.SetLanguage(language);

            if (success)
            {
                AutoTranslate.TriggerTranslateAll(FindObjectsOfType<AutoTranslate>());
            }

            return success;
        }

        /// <summary>
        /// A null or empty id returns defaultValue at once, without a lookup or warning. An empty
        /// defaultValue only triggers a warning, and the lookup still happens.
        /// </summary>
        private string _GetString(string id, string defaultValue, params object[] formatArgs)
        {
            if (string.IsNullOrEmpty(id))
            {
                return defaultValue;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {
            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {

            }
            if (string.IsNullOrEmpty(defaultValue))
            {
                ALLog.Warn("GetString(id, defaultValue, formatArgs) : Please enter a valid default value for id {0}. It must not be empty or null.", id);
            }
            return ALInternal.Instance.GetString(id, defaultValue, formatArgs);
        }

        /// <summary>
        /// Like _GetString, with quantity passed on to the core to choose the plural form.
        /// </summary>
        private string _GetQuantityString(string id, string defaultValue, int quantity, params object[] formatArgs)
        {
            if (string.IsNullOrEmpty(id))
            {
                return defaultValue;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {

            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {
            }

            if (string.IsNullOrEmpty(defaultValue))
            {
                ALLog.Warn("GetString(id, defaultValue, quantity, formatArgs) : Please enter a valid default value. It must not be empty or null.");
            }

            return ALInternal.Instance.GetQuantityString(id, defaultValue, quantity, formatArgs);
        }

        private string _SdkVersion()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && UseNativeIOS)
            {

            }
            else if (Application.platform == RuntimePlatform.Android && UseNativeAndroid)
            {
            }

            // The constant is returned on every platform. The branches above have no effect on the
            // result.
            return ZALLEZO_UNITY_SDKVERSION;
        }

        private void _CaptureScreenshot(string screenTag, List<string> zallezoIDs = null, ZallezoCallbackDelegate cb = null)
        {
            // Fires on the calling frame. The pixels are read later, at the end of a frame inside
            // CaptureScreenCoroutine, so changes made by listeners can appear in the capture.
            if (Instance.preScreenshotEvent != null)
            {
                Instance.preScreenshotEvent.Invoke();
            }
            // The completion order is fixed: first the caller's cb, then postScreenshotEvent.
            ALInternal.Instance.CaptureScreenshot(screenTag, zallezoIDs, delegate (bool success)
            {
                if (cb != null)
                {
                    cb(success);
                }

                if (Instance.postScreenshotEvent != null)
                {
                    Instance.postScreenshotEvent.Invoke();
                }
            });
        }

        /// <summary>
        /// Returns false outside draft mode or when creating or destroying the menu throws.
        /// Requests that match the current state succeed without doing anything.
        /// </summary>
        private bool _SetScreenshotMenuVisible(bool setVisible)
        {
            if (!ALInternal.Instance.DraftModeActive)
            {
                ALLog.Warn("The DraftMenu can only be shown in draftMode!");
                return false;
            }
            // With the menu open, visible = true changes nothing and returns true.
            if (ScreenshotMenuExists())
            {
                try
                {
                    if (!setVisible)
                    {
                        DestroyScreenshotMenu();
                    }
                }
                catch (Exception e)
                {
                    ALLog.Debug("Exception while hiding draft menu {0}", e);
                    return false;
                }
                return true;
            }

            // With the menu closed, visible = false changes nothing and returns true.
            try
            {
                if (setVisible)
                {
                    CreateScreenshotMenu();
                }
            }
            catch (Exception e)
            {
                ALLog.Debug("Exception while showing draft menu {0}", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs the calling method's name on refusal, so early calls can be traced.
        /// </summary>
        private bool IsCallAllowed()
        {
            if (Initialized)
            {
                return true;
            }

            // Frame 0 is this method, so frame 1 is the public API method that asked, for example
            // GetString.
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
            MethodBase method = st.GetFrame(1).GetMethod();

            ALLog.Warn("Call to method {0} before Zallezo has been initialized!", method.Name);
            return false;
        }
        #endregion priv. Methods

        #region autotranslation updates
        /// <summary>
        /// Fills placeholders. A lone Dictionary&lt;string, string&gt; argument replaces named
        /// %{key} markers, and anything else goes through string.Format.
        /// </summary>
        private string InsertArgs(string text, params object[] formatArgs)
        {
            // Null or empty args return the text unchanged, so braces in it are never parsed.
            if (formatArgs == null)
            {
                return text;
            }
            if (formatArgs.Length > 0)
            {
                // Example: "You have %{count} items" with {count: "3"} gives "You have 3 items".
                // Markers without a matching key stay in the text.
                if (formatArgs.Length == 1 && formatArgs[0] is Dictionary<string, string>)
                {
                    Dictionary<string, string> dic = (Dictionary<string, string>)formatArgs[0];
                    foreach (KeyValuePair<string, string> entry in dic)
                    {
                        text = text.Replace("%{" + entry.Key + "}", entry.Value);
                    }
                }
                else
                {
                    // Positional formatting, for example "{0} of {1}" with (2, 5) gives "2 of 5".
                    // A placeholder index beyond the arguments throws FormatException.
                    text = string.Format(text, formatArgs);
                }
            }
            return text;
        }
        #endregion autotranslation updates

        #region Editor Tools

        public static Dictionary<string, string> GetStringsForLanguage(string language)
        {
            return ALInternal.Instance.GetStringsForLanguage(language);
        }

        /// <summary>
        /// Outside the editor, returns false without calling the core.
        /// </summary>
        public static bool StoreMissingEntry(string language, string key, string value)
        {
            if(!Application.isEditor)
            {
                ALLog.Info("StoreMissingEntry- This function can only be executed in the editor!");
                return false;
            }

            return ALInternal.Instance.StoreMissingEntry(language, key, value);
        }

        // Creates new mem db system from archived settings
        public static void ZallezoMemDBSetup()
        {
            // Converts every setting archive under Assets into a folder of memory databases, a
            // renamed JSON text file and a language list.
            if (!Application.isEditor)
            {
                ALLog.Info("ZallezoMemDBSetup- This function can only be executed in the editor!");
                return;
            }

            // Clearing first matters because the memory databases written below use the same
            // extension that the search below matches.
            ZallezoMemDBClear();

            // get all zallezo binary settings files to convert
            DirectoryInfo dinfo = new DirectoryInfo(Application.dataPath);
            // The file list is taken once, so databases written during this run are not picked up
            // as archives.
            FileInfo[] files = dinfo.GetFiles(SETTINGSFILE_NAME_PATTERN, SearchOption.AllDirectories);

            // One archive object is reused for every file.
            ALArchiveUnity archive = new ALArchiveUnity();

            foreach (FileInfo file in files)
            {
                string settingsFile = file.FullName;

                // Strips only ".bytes", so the folder name keeps the ".zallezo" part.
                string settingsFilename = Path.GetFileNameWithoutExtension(settingsFile);

                // Example: Assets/Any/game.zallezo.bytes becomes the folder
                // Assets/Zallezo/Internal/Resources/Data/game.zallezo.
                string destDir = Path.Combine(Path.Combine(Application.dataPath, MEMDB_DATA_DIR), settingsFilename);
                Directory.CreateDirectory(destDir);

                using (Stream stream = File.OpenRead(settingsFile))
                {
                    ALLog.Info("Converting data from " + settingsFile);
                    // Unpacks the archive stream into destDir, and the stream is closed right
                    // after.
                    archive.CreateFilesAndDirectories(destDir, stream);
                }

                string jsonFile = Path.Combine(destDir, "app.zallezo.txt"); // Rename json to txt for unity editor to recognize the file type, otherwise it would be ignored during import

                // File.Move throws if the target exists, so an earlier copy is deleted first.
                if (File.Exists(jsonFile))
                {
                    File.Delete(jsonFile);
                }

                // The archive must contain app.zallezo. If it does not, File.Move throws and
                // conversion of the remaining files stops.
                File.Move(Path.Combine(destDir, ZALLEZO_JSON_NAME), jsonFile);

                // do the sqlite -> memdb conversion.

                String[] dirs = Directory.GetDirectories(destDir);

                // each dir one database.
                if (dirs.Length > 1 || dirs.Length == 0)
                {
                    // Only exactly one subfolder is converted. With none or several, the extracted
                    // files are left as they are and only a message is logged.
                    ALLog.Info("Error trying to convert data from " + settingsFile);
                }
                else
                {
                    // The single subfolder holds one SQLite file per language. It is deleted
                    // recursively after conversion.
                    String appId = dirs[0];

                    ALDBFactorySQLite sqliteFactory = new ALDBFactorySQLite();

                    // the memory databases are stored with the binary extension.
                    ALDBFactoryMem memFactory = new ALDBFactoryMem();
                    // Persisted memory databases get the archive extension, so they load like the
                    // other binary data files.
                    memFactory.DBfileExtension = ZALLEZO_BINARY_FILEEXT;

                    List<string> languages = new List<string>();

                    // one sqlite file per language
                    foreach (string dbFile in Directory.GetFiles(appId))
                    {
                        // The file name without its extension is used as the language key, for
                        // example a file named en plus any extension gives "en".
                        string language = Path.GetFileNameWithoutExtension(dbFile);
                        IALDatabase aldb = sqliteFactory.GetDatabaseForLanguage(language, false, appId);
                        IALDatabase aldbCopy = memFactory.GetDatabaseForLanguage(language, true, destDir);

                        // copy all entries
                        foreach (String id in aldb.GetEntryIDList())
                        {
                            // Each entry keeps its key, value and draft flag in the copy.
                            ALLanguageEntry e = aldb.EntryForKey(id);
                            aldbCopy.CreateOrUpdateEntry(e.Key, e.Value, e.Draft);
                        }

                        // copy all groups
                        foreach (String group in aldb.GetGroupNameList())
                        {
                            // Group versions are copied too, so a later update can compare against
                            // them.
                            int version = aldb.GetGroupVersion(group);
                            aldbCopy.CreateOrUpdateGroup(group, version);
                        }

                        // Written to destDir under the binary extension. The language is then
                        // recorded for languages.zallezo.txt.
                        memFactory.PersistDatabaseForLanguage(language, destDir);
                        languages.Add(language);
                    }

                    // store available languages
                    File.WriteAllLines(Path.Combine(destDir, "languages.zallezo.txt"), languages.ToArray());

                    // delete sqlite file.
                    Directory.Delete(appId, true);
                }
            }
        }

        // Clears all the mem db data used for editor testing.
        public static void ZallezoMemDBClear()
        {
            // Outside the editor nothing is deleted.
            if (!Application.isEditor)
            {
                ALLog.Info("ZallezoMemDBClear- This function can only be executed in the editor!");
                return;
            }

            // get all zallezo data folders in Assets
            string dataDir = Path.Combine(Application.dataPath, MEMDB_DATA_DIR);

            // Recursively removes every converted database and text file, not only those from one
            // archive.
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }

            ALLog.Info("Cleared MemDB data!");
        }

        /// <summary>
        /// Copies the two SQLite libraries from the editor's Mono folder into Zallezo/Internal/Libs
        /// and shows the Plugins folder again if it is hidden.
        /// </summary>
        public static void ZallezoSqliteSetup(string editorContents)
        {
            if(!Application.isEditor)
            {
                ALLog.Info("ZallezoSqliteSetup- This function can only be executed in the editor!");
                return;
            }

            string dir = Path.Combine(Application.dataPath, "Zallezo/Internal/");
            string unityPluginsDir = Path.Combine(dir, "Plugins");
            string zallezoLibsDir = Path.Combine(dir,"Libs/");
            // This local shadows the constant of the same name, which is why the constant is
            // qualified with the class name.
            string monoLibPath = Path.Combine(editorContents, Zallezo.monoLibPath);

            try
            {
                // copy libs to zallezo folder
                if(!Directory.Exists(zallezoLibsDir))
                {
                    Directory.CreateDirectory(zallezoLibsDir);
                }

                string[] requiredLibs = new String[] { "Mono.Data.Sqlite.dll", "System.Data.dll" };

                foreach (string lib in requiredLibs)
                {
                    // Only missing libraries are copied, and existing files are left untouched.
                    if(!File.Exists(Path.Combine(zallezoLibsDir,lib)))
                    {
                        // A missing source file throws. The outer catch logs it, and any remaining
                        // library is not copied.
                        File.Copy(Path.Combine(monoLibPath,lib), Path.Combine(zallezoLibsDir,lib));
                    }
                }

                // rename /Plugins folder so unity does not use Libs/*.dll
                string dotPlugins = Path.Combine(Path.GetDirectoryName(unityPluginsDir), "." + Path.GetFileName(unityPluginsDir));
                // The rename has its own try, so a failure here does not turn the completed copy
                // into an error message.
                try
                {
                    // A hidden ".Plugins" folder is renamed back to "Plugins" only when no visible
                    // one exists. ZallezoClearSqliteDep does the reverse.
                    if (Directory.Exists(dotPlugins) && !Directory.Exists(unityPluginsDir))
                    {
                        // Unity skips folders whose names start with a dot, so moving .Plugins to
                        // Plugins makes its contents importable again.
                        Directory.Move(dotPlugins, unityPluginsDir);
                    }
                }
                catch(Exception)
                {
                    // do nothing if no permission.
                }

                ALLog.Info("Imported Sqlite dependencies!");
            }
            catch (Exception e)
            {
                ALLog.Info("Error setting up Sqlite dependencies: " + e);
            }
        }
      
        /// <summary>
        /// Reverses ZallezoSqliteSetup: it deletes the copied libraries and hides Plugins by
        /// renaming it to .Plugins.
        /// </summary>
        public static void ZallezoClearSqliteDep()
        {
            if (!Application.isEditor)
            {
                ALLog.Info("ZallezoClearSqliteDep- This function can only be executed in the editor!");
                return;
            }

            string dir = Path.Combine(Application.dataPath, "Zallezo/Internal/");
            string unityPluginsDir = Path.Combine(dir, "Plugins");
            string zallezoLibsDir = Path.Combine(dir, "Libs/");

            string dotPlugins = Path.Combine(Path.GetDirectoryName(unityPluginsDir), "."+Path.GetFileName(unityPluginsDir));

            try
            {
                // clear sqlite dependencies
                if (Directory.Exists(zallezoLibsDir))
                {
                    Directory.Delete(zallezoLibsDir, true);
                }

                // Hides Plugins only when no hidden copy exists, because Directory.Move fails if
                // the target is already there.
                if (Directory.Exists(unityPluginsDir) && !Directory.Exists(dotPlugins))
                {
                    // The target is the same path as dotPlugins. Every exception in this method is
                    // swallowed without a log.
                    Directory.Move(unityPluginsDir, Path.Combine(Path.GetDirectoryName(unityPluginsDir), "." + Path.GetFileName(unityPluginsDir)));
                }

                ALLog.Info("Cleared Sqlite dependencies!");
            }
            catch (Exception)
            {
            }
        }

        #endregion Editor Tools

        #region Request and Screen capture methods

        /// <summary>
        /// The core may call this from any thread, so the request is started later on the main
        /// thread, where WWW and coroutines are available.
        /// </summary>
        internal static void ExecuteUnityWWWRequest(string url, Dictionary<string, string> headers, string method, string body, int timeoutForRequest, RequestFinishedCallback cb)
        {
            QueueOnMainThread(() => { Instance._ExecuteUnityWWWRequest(url,headers,method,body,timeoutForRequest,cb); });
        }

        /// <summary>
        /// Chooses a blocking request in edit mode and a coroutine otherwise.
        /// </summary>
        internal void _ExecuteUnityWWWRequest(string url, Dictionary<string, string> headers, string method, string body, int timeoutForRequest, RequestFinishedCallback cb)
        {
            ALLog.Debug("_ExecuteUnityWWWRequest method : {0}, url : {1}", method, url);
            try
            {
                // Coroutines are not stepped in edit mode, so there the request is waited for
                // synchronously.
                if (IsCalledFromEditor)
                {
                    wwwFromEditor(url, headers, method, body, timeoutForRequest, cb);
                }
                else
                {
                    StartCoroutine(wwwCoroutine(url, headers, method, body, timeoutForRequest, cb));
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown out of the queued action, into
                // UpdateActions.
                ALLog.Error("Error executing {0} request : {1}", method.ToUpper(), e);
                throw e;
            }
        }

        /// <summary>
        /// Blocking version of wwwCoroutine for edit mode. It runs the same request and reports
        /// through cb before it returns.
        /// </summary>
        internal bool wwwFromEditor(string url, Dictionary<string, string> headers, string method, string body, int timeoutForRequest, RequestFinishedCallback cb)
        {
            ALLog.Debug("wwwFromEditor method : {0}, url : {1}", method, url);

            WWW request = null;
            Stream responseStream = null;
            string responseCode = null;
            Stopwatch time = null;

            try
            {
                // On WebGL the header is removed from the caller's own dictionary, not from a
                // copy.
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    headers.Remove("Accept-Encoding");
                }
                foreach (KeyValuePair<string, string> h in headers)
                {
                    ALLog.Debug("Request header {0}", h.Key);
                }
                // Only the exact string "POST" sends a body. Any other method value creates a
                // request with no data.
                if (method.Equals("POST"))
                {
                    // For POST, body is encoded as UTF-8. A null body throws, which the catch
                    // reports as cb(null, null).
                    byte[] data = Encoding.UTF8.GetBytes(body);

                    ALLog.Debug("POST request with data {0}", data);

                    request = new WWW(url, data, headers);
                }
                else
                {
                    request = new WWW(url, null, headers);
                }

                time = new Stopwatch();
                time.Start();
            }
            catch (Exception e)
            {
                ALLog.Debug("Exception during init of wwwCoroutine : {0}", e);
                // Setup failures report a null code and stream. In that case the method returns
                // false instead of true.
                cb(null, null);
                return false;
            }

            // Spins on the calling thread without yielding. For example, timeoutForRequest = 10000
            // can block the editor for up to ten seconds.
            while (!request.isDone)
            {
                if (time.ElapsedMilliseconds > timeoutForRequest)
                {
                    time.Stop();
                    request.Dispose();
                    break;
                }
            }


            try
            {
                time.Stop();
                ALLog.Debug("Request finished after {0} ms", time.ElapsedMilliseconds);

                // On success the whole body is buffered in memory and the code is parsed from the
                // STATUS header. On a WWW error both stay null, and cb below still receives (null,
                // null).
                if (string.IsNullOrEmpty(request.error))
                {
                    responseStream = new MemoryStream(request.bytes);
                    responseCode = GetResponseCode(request).ToString();
                    ALLog.Debug("HTTPResponse code: " + responseCode);
                }
                else
                {
                    ALLog.Error("Error executing request via www {0}", request.error);
                }

                foreach (KeyValuePair<string, string> h in request.responseHeaders)
                {
                    ALLog.Debug("Response header {0} : {1}", h.Key, h.Value);
                }

                if (cb != null)
                {
                    // On Android and on Windows, a body marked CONTENT-ENCODING "gzip" is wrapped
                    // in a decompressing stream. All other platforms pass the buffered bytes as
                    // they are.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        // hack, at least until www might handle gzipped responses on android or windws.
                        if (request.responseHeaders.ContainsKey("CONTENT-ENCODING") && request.responseHeaders["CONTENT-ENCODING"].Equals("gzip"))
                        {
                            ALLog.Debug("Android Platform: decompressing gzip response...");
                            // The callback reads decompressed data from this wrapper around the
                            // buffered response.
                            GZipStream gzipResponse = new GZipStream(responseStream, CompressionMode.Decompress, false);
                            cb(responseCode, gzipResponse);
                        }
                        else
                        {
                            cb(responseCode, responseStream);
                        }
                    }
                    else
                    {
                        cb(responseCode, responseStream);
                    }

                }
            }
            catch (Exception e)
            {
                ALLog.Debug("Exception during response processing of wwwCoroutine : {0}", e);
                cb(null, null);
            }
            // Returns true once the request was created, whatever the response or timeout.
            return true;
        }

        /// <summary>
        /// Coroutine form of wwwFromEditor. Unlike the blocking version, a timeout here reports
        /// cb(null, null) and ends the coroutine.
        /// </summary>
        internal IEnumerator wwwCoroutine(string url, Dictionary<string, string> headers, string method, string body, int timeoutForRequest, RequestFinishedCallback cb)
        {
            ALLog.Debug("wwwCoroutine method : {0}, url : {1}", method, url);

            WWW updateRequest = null;
            Stream responseStream = null;
            string responseCode = null;
            Stopwatch time = null;

            try
            {
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    headers.Remove("Accept-Encoding");
                }
                foreach (KeyValuePair<string, string> h in headers)
                {
                    ALLog.Debug("Request header {0}", h.Key);
                }
                if (method.Equals("POST"))
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);

                    ALLog.Debug("POST request with data {0}", data);

                    updateRequest = new WWW(url, data, headers);
                }
                else
                {
                    updateRequest = new WWW(url, null, headers);
                }

                time = new Stopwatch();
                time.Start();
            }
            catch (Exception e)
            {
                ALLog.Debug("Exception during init of wwwCoroutine : {0}", e);
                cb(null, null);
                yield break;
            }

            // isDone is checked once per frame, against a stopwatch, so the timeout is measured in
            // real milliseconds.
            while (!updateRequest.isDone)
            {
                if (time.ElapsedMilliseconds > timeoutForRequest)
                {
                    time.Stop();
                    updateRequest.Dispose();
                    // After a timeout nothing else is reported, and the response processing below
                    // is skipped.
                    cb(null, null);
                    yield break;
                }
                // A wait of float.MinValue seconds is already over when it is first checked, so
                // this resumes on the next frame. Real time is used, so Time.timeScale does not
                // affect it.
                yield return new WaitForSecondsRealtime(float.MinValue); // WaitForEndOfFrame not necessary
            }


            // Same response handling as wwwFromEditor, including the gzip branch and (null, null)
            // for a WWW error.
            try
            {
                time.Stop();
                ALLog.Debug("Request finished after {0} ms", time.ElapsedMilliseconds);

                if (string.IsNullOrEmpty(updateRequest.error))
                {
                    responseStream = new MemoryStream(updateRequest.bytes);
                    responseCode = GetResponseCode(updateRequest).ToString();
                    ALLog.Debug("HTTPResponse code: "+responseCode);
                }
                else
                {
                    ALLog.Error("Error executing request via www {0}", updateRequest.error);
                }

                foreach (KeyValuePair<string, string> h in updateRequest.responseHeaders)
                {
                    ALLog.Debug("Response header {0} : {1}", h.Key, h.Value);
                }

                if (cb != null)
                {
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        // hack, at least until www might handle gzipped responses on android or windws.
                        if (updateRequest.responseHeaders.ContainsKey("CONTENT-ENCODING") && updateRequest.responseHeaders["CONTENT-ENCODING"].Equals("gzip"))
                        {
                            ALLog.Debug("Android Platform: decompressing gzip response...");
                            GZipStream gzipResponse = new GZipStream(responseStream, CompressionMode.Decompress, false);
                            cb(responseCode, gzipResponse);
                        }
                        else
                        {
                            cb(responseCode, responseStream);
                        }
                    }
                    else
                    {
                        cb(responseCode, responseStream);
                    }

                }
            }
            catch (Exception e)
            {
                ALLog.Debug("Exception during response processing of wwwCoroutine : {0}", e);
                cb(null, null);
            }
        }

        // Parses the status response header to get the request http status code as int value
        internal static int GetResponseCode(WWW request)
        {
            // 0 means no code could be determined.
            int responseCode = 0;

            if (request.responseHeaders == null)
            {
                ALLog.Error("no response headers.");
            }
            else
            {
                // Check for Section header (sent in the Unity Editor)
                if (!request.responseHeaders.ContainsKey("STATUS"))
                {

                    //If WebGL then no respons code... If no error than we will suppose ok...
                    if (Application.platform == RuntimePlatform.WebGLPlayer && string.IsNullOrEmpty(request.error))
                    {
                        responseCode = 200;
                    }
                    ALLog.Debug("response headers has no STATUS.");
                }
                else
                {
                    // Example: "HTTP/1.1 404 Not Found" yields 404.
                    responseCode = ParseResponseCode(request.responseHeaders["STATUS"]);
                }

            }

            return responseCode;
        }

        /// <summary>
        /// Takes the second space-separated token of a status line as the code. Both bad inputs
        /// below are logged and give 0.
        /// </summary>
        internal static int ParseResponseCode(string statusLine)
        {
            int resultCode = 0;
            // Example: "HTTP/1.1 200 OK" splits into three parts and yields 200. "HTTP/1.1 200"
            // has only two parts, so it is rejected.
            string[] components = statusLine.Split(' ');
            if (components.Length < 3)
            {
                ALLog.Error("invalid response status: " + statusLine);
            }
            else
            {
                // On failure TryParse leaves resultCode at 0, so a non-numeric token returns 0.
                if (!int.TryParse(components[1], out resultCode))
                {
                    ALLog.Error("invalid response code: " + components[1]);
                }
            }

            return resultCode;
        }

        /// <summary>
        /// The capture runs as a coroutine on the main thread, started from the queue.
        /// </summary>
        internal static void ExecuteUnityCaptureScreen(ScreenshotCallbackDelegate cb)
        {
            QueueOnMainThread(()=>{ Instance._ExecuteUnityCaptureScreen(cb); });
        }

        internal void _ExecuteUnityCaptureScreen(ScreenshotCallbackDelegate cb)
        {
            ALLog.Debug("_ExecuteUnityCaptureScreen");
            try
            {
                StartCoroutine(CaptureScreenCoroutine(cb));
            }
            catch (Exception e)
            {
                ALLog.Error("Error capturing screenshot : {0}", e);
                throw e;
            }
        }

        /// <summary>
        /// Reads the full screen into a PNG and passes the bytes to cb. It also restores VR if the
        /// screenshot button turned it off.
        /// </summary>
        internal static IEnumerator CaptureScreenCoroutine(ScreenshotCallbackDelegate cb)
        {
            ALLog.Debug("CaptureScreenCoroutine");

            Stopwatch time = new Stopwatch();
            time.Start();

            // Waiting until the frame has finished rendering makes ReadPixels see the completed
            // image.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            // RGB24 without mipmaps. The alpha channel is not captured.
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            // The texture is destroyed right after encoding, because the PNG bytes hold everything
            // the callback needs.
            Destroy(tex);

            // Turns VR back on after the pixels are read. In players the main camera's local
            // rotation is reset first, undoing the head rotation copied onto it before the
            // capture.
            if (vrWasEnabled)
            {
                if (!Application.isEditor)
                {
                    UnityEngine.Camera.main.transform.localRotation = Quaternion.identity;
                }

                VRModeEnabled = true;
            }

            time.Stop();
            ALLog.Debug("CaptureScreenCoroutine finished after {0} ms", time.ElapsedMilliseconds);

            // cb is invoked with the encoded PNG bytes.
            if (cb != null)
            {
                cb(bytes);
            }
        }

        /// <summary>
        /// Upload runs as a coroutine on the main thread, started from the queue.
        /// </summary>
        internal static void ExecuteUnityUploadScreen(string url, Dictionary<string, string> headers, string stringBody, byte[] imageBody, ZallezoCallbackDelegate cb)
        {
            QueueOnMainThread(() => { Instance._ExecuteUnityUploadScreen(url,headers,stringBody,imageBody,cb); });
        }

        internal void _ExecuteUnityUploadScreen(string url, Dictionary<string, string> headers, string stringBody, byte[] imageBody, ZallezoCallbackDelegate cb)
        {
            ALLog.Debug("_ExecuteUnityUploadScreen url : {0}", url);
            try
            {
                StartCoroutine(UploadScreenCoroutine(url, headers, stringBody, imageBody, cb));
            }
            catch (Exception e)
            {
                ALLog.Error("Error capturing and uploading screenshot : {0}", e);
                throw e;
            }
        }

        /// <summary>
        /// Posts the image and a text field as a multipart form and reports only whether WWW raised
        /// an error.
        /// </summary>
        internal static IEnumerator UploadScreenCoroutine(string url, Dictionary<string, string> headers, string stringBody, byte[] imageBody, ZallezoCallbackDelegate cb)
        {
            ALLog.Debug("UploadScreenCoroutine url : {0}", url);
            Stopwatch time = new Stopwatch();
            time.Start();

            // Two parts: the text field "stringBody" and the PNG as file "screenshot.png" with
            // type image/png.
            WWWForm form = new WWWForm();
            form.AddField("stringBody", stringBody);
            form.AddBinaryData("file", imageBody, "screenshot.png", "image/png");

            // Starts from the form's own headers, which carry the multipart content type. A caller
            // header with the same name overwrites them.
            Dictionary<string, string> formHeaders = form.headers;
            foreach (KeyValuePair<string, string> pair in headers)
            {
                formHeaders[pair.Key] = pair.Value;
            }


            // Passing form data makes WWW send a POST.
            WWW uploadRequest = new WWW(url, form.data, formHeaders);
            // No timeout here. The coroutine waits as long as WWW takes.
            yield return uploadRequest;

            time.Stop();

            bool success = false;

            // Success means only that WWW reported no error. The HTTP status code below is logged
            // but not checked.
            if (!string.IsNullOrEmpty(uploadRequest.error))
            {
                ALLog.Error("Error uploading screenshot : {0}", uploadRequest.error);
                success = false;
            }
            else
            {
                success = true;
            }

            string responseCode = GetResponseCode(uploadRequest).ToString();
            ALLog.Debug("UploadScreenCoroutine HTTPResponse code: " + responseCode);

            ALLog.Debug("UploadScreenCoroutine finished after {0} ms with {1}", time.ElapsedMilliseconds, success);

            if (success)
            {
                ALLog.Info("Screenshot uploaded!");
            }

            if (cb != null)
            {
                cb(success);
            }

        }
        #endregion


        #region Screenshot related methods

        /// <summary>
        /// The core calls this directly, as registered in _Init. It returns the positions of the
        /// AutoTranslate texts that are currently visible.
        /// </summary>
        internal static List<ALStringPosition> CollectStringsOnScreen()
        {
            ALLog.Debug("CollectStringsOnScreen");
            AutoTranslate[] auto = FindObjectsOfType<AutoTranslate>();

            List<ALStringPosition> entries = new List<ALStringPosition>();

            foreach (AutoTranslate atl in auto)
            {
                ALStringPosition pos = atl.GetStringPosition();

                // The position is computed for every component, but only those reporting
                // IsOnScreen are returned.
                if (atl.IsOnScreen)
                {
                    entries.Add(pos);
                    ALLog.Debug("Added string to screen list: " + pos.ToString());
                }
                else
                {
                    ALLog.Debug("rejected string from screen list: " + pos.ToString());
                }
            }

            return entries;
        }

        /// <summary>
        /// Maps the dropdown index to a tag. Example: tags ["menu", "shop"] with value 1 gives
        /// "shop", and value 2 gives null.
        /// </summary>
        internal string SelectedScreenTag
        {
            get
            {
                int value = draftMenuDropDown.value;
                if (AvailableScreenTags.Count > value)
                {
                    return AvailableScreenTags[value];
                }
                return null;
            }
        }

        /// <summary>
        /// The setter keeps the given list object itself and refills the dropdown only if it
        /// already exists.
        /// </summary>
        internal List<string> AvailableScreenTags
        {
            get
            {
                return this.screenTags;
            }
            set
            {
                // Replacing the list also resets which tags the dropdown indices refer to.
                this.screenTags = value;
                if (draftMenuDropDown != null)
                {
                    draftMenuDropDown.ClearOptions();
                    draftMenuDropDown.AddOptions(screenTags);
                    draftMenuDropDown.RefreshShownValue();
                }
            }
        }

        /// <summary>
        /// True while the menu object is alive. DestroyScreenshotMenu makes it false right away,
        /// before Unity's deferred destroy.
        /// </summary>
        internal bool ScreenshotMenuExists()
        {
            return draftMenuInstance != null;
        }

        /// <summary>
        /// Puts target above every canvas found. Because the search starts from 999, the result is
        /// at least 1000. Example: orders 5 and 1200 give 1201.
        /// </summary>
        internal void pushCanvasToFront(Canvas target)
        {
            int max = 999;
            Canvas[] canvases = FindObjectsOfType<Canvas>();
            foreach (Canvas obj in canvases)
            {
                ALLog.Debug("Canvas with sort Order {0} found", obj.sortingOrder);
                max = Math.Max(max, obj.sortingOrder);
            }
            max = max + 1;
            target.sortingOrder = max;
        }

        /// <summary>
        /// For VR, the menu becomes a world-space panel scaled to 0.01, placed 2 units in front of
        /// the middle of the main camera's view and facing the same direction as the camera.
        /// </summary>
        internal void RepositionScreenshotMenuVR()
        {
            draftMenuInstance.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            draftMenuInstance.GetComponent<Canvas>().sortingOrder = 0;
            draftMenuInstance.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            draftMenuInstance.transform.position = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 2.0f));
            draftMenuInstance.transform.LookAt(draftMenuInstance.transform.position + UnityEngine.Camera.main.transform.rotation * Vector3.forward, UnityEngine.Camera.main.transform.rotation * Vector3.up);
            Quaternion rot = draftMenuInstance.transform.rotation;
            Vector3 euler = rot.eulerAngles;
            rot.eulerAngles = euler;
            draftMenuInstance.transform.rotation = rot;
        }

        /// <summary>
        /// Loads the DraftMenu prefab, fills in its texts, and wires the screenshot button. When
        /// the menu already exists, it is only re-placed in VR.
        /// </summary>
        internal void CreateScreenshotMenu()
        {
            ALLog.Debug("CreateScreenshotMenu");

            if (draftMenuInstance != null)
            {
                if (VRModeEnabled)
                {
                    RepositionScreenshotMenuVR();
                }
                ALLog.Debug("Draft Menu dialog instance found!");
                return;
            }

            // The core may return the tags later. The setter fills the dropdown only once
            // draftMenuDropDown has been found in the child loop below.
            ALInternal.Instance.LoadScreenTags(delegate (List<string> screenTags)
            {
                AvailableScreenTags = screenTags;
            });

            draftMenuPrefab = Resources.Load<GameObject>("DraftMenu"); //Includes Draft Menu Canvas + Event System

            draftMenuInstance = Instantiate(draftMenuPrefab); //Creates Instance

            if (VRModeEnabled)
            {
                RepositionScreenshotMenuVR();
            }
            else
            {
                // Outside VR the menu canvas is drawn over every other canvas.
                pushCanvasToFront(draftMenuInstance.GetComponent<Canvas>());
            }

            // Children are matched by name, so the prefab's object names must match these exactly.
            foreach (Transform child in draftMenuInstance.transform)
            {
                switch (child.name)
                {
                    case "DraftMenuEventSystem":
                        // The menu's own EventSystem is enabled only when the scene has none, so
                        // that at most one is active.
                        if (EventSystem.current == null)
                        {
                            ALLog.Debug("No Eventsystem found in scene! Activating!");
                            EventSystem eventSys = child.GetComponent<EventSystem>();
                            eventSys.enabled = true;
                            ALLog.Debug("EV {0}", eventSys);
                        }
                        break;
                    case "DraftMenuPanel":
                        foreach (Transform panelChild in child.transform)
                        {
                            if (panelChild.name.Equals("DraftMenuTagDrodown"))
                            {
                                draftMenuDropDown = panelChild.GetComponent<Dropdown>();
                                foreach (Transform dropChild in panelChild.transform)
                                {
                                    if (dropChild.name.Equals("TagDropDownLabel"))
                                    {
                                        dropChild.GetComponent<Text>().text = ZALLEZO_DRAFTMENU_TAGSELECTLABEL;
                                    }
                                }
                            }
                            else if (panelChild.name.Equals("DraftMenuScreenButton"))
                            {
                                foreach (Transform screenButton in panelChild.transform)
                                {
                                    if (screenButton.name.Equals("ScreenButtonText"))
                                    {
                                        screenButton.GetComponent<Text>().text = ZALLEZO_DRAFTMENU_SCREENSHOTBUTTON;
                                    }
                                }
                                // Hides the menu so it does not appear in the capture, switches VR
                                // off for the capture, and shows the menu again when the upload
                                // finishes.
                                panelChild.GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    ToggleDraftMenuActive(false);

                                    // The VR state is saved for CaptureScreenCoroutine, which
                                    // turns VR back on after reading the pixels.
                                    vrWasEnabled = VRModeEnabled;
                                    if (vrWasEnabled)
                                    {
                                        Quaternion rot = UnityEngine.VR.InputTracking.GetLocalRotation(UnityEngine.VR.VRNode.Head);
                                        VRModeEnabled = false;
                                        if (!Application.isEditor)
                                        {
                                            // keep the current head rotation after disabling VR.
                                            UnityEngine.Camera.main.transform.localRotation = rot;
                                        }
                                    }

                                    // capture screenshot
                                    _CaptureScreenshot(SelectedScreenTag, null, delegate (bool success)
                                    {
                                        ToggleDraftMenuActive(true);
                                        // SelectedScreenTag is read again here, after the upload
                                        // has finished.
                                        ALLog.Info("Screen uploaded for tag {0}, success : {1}", SelectedScreenTag, success);
                                    });
                                });
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Destroy happens at the end of the frame, but the fields are cleared at once, so a new
        /// menu can be created in the same frame.
        /// </summary>
        internal void DestroyScreenshotMenu()
        {
            ALLog.Debug("DestroyScreenshotMenu");
            Destroy(draftMenuInstance);
            draftMenuInstance = null;
            draftMenuDropDown = null;
        }

        /// <summary>
        /// Does nothing if the menu was destroyed while an upload was still in progress.
        /// </summary>
        internal void ToggleDraftMenuActive(bool active)
        {
            if (draftMenuInstance == null)
            {
                return;
            }

            draftMenuInstance.SetActive(active);
        }

        #endregion Screenshot related methods


        #region Draft Mode Dialog

        /// <summary>
        /// UpdateTouch is called for each touch every frame. GestureRecognized is called once per
        /// frame after all touches, and it also resets per-frame state.
        /// </summary>
        internal interface GestureTracker
        {
            void UpdateTouch(Touch t, Dictionary<int, TouchTracker> trackers);
            bool GestureRecognized(Dictionary<int, TouchTracker> trackers);
        }

        /// <summary>
        /// Per-touch history used by gestures: the start point and time, and whether the touch has
        /// kept moving.
        /// </summary>
        internal class TouchTracker
        {
            internal Vector2 startPos;
            internal float startTime;
            /// <summary>
            /// Latches to false, and never resets for this touch, once it stays still for more than
            /// maxFrames frames in a row.
            /// </summary>
            internal bool isContinuousMove = true;
            private int stationaryForFrames = 0;
            private int maxFrames = 6;

            internal TouchTracker(Vector2 startPos, float startTime, int maxStationaryFrames = 6)
            {
                this.startPos = startPos;
                this.startTime = startTime;
                this.maxFrames = maxStationaryFrames;
            }

            /// <summary>
            /// Example with the default 6: seven Stationary frames in a row end the continuous
            /// move. Any other phase before that resets the count.
            /// </summary>
            internal void Update(TouchPhase phase)
            {
                if (!isContinuousMove)
                {
                    return;
                }
                if (phase == TouchPhase.Stationary)
                {
                    stationaryForFrames++;
                }
                else
                {
                    stationaryForFrames = 0;
                }
                if (stationaryForFrames > maxFrames)
                {
                    isContinuousMove = false;
                }
            }
        }

        /// <summary>
        /// Recognized in a frame where exactly requiredFingerCount fingers are down and each of
        /// them has swiped far enough, fast enough and without stalling.
        /// </summary>
        internal class SwipeDownGesture : GestureTracker
        {
            private int requiredFingerCount;
            private int fingersMatching = 0;
            private int fingersTouching = 0;
            private float minSwipeDist;
            private float maxSwipeTime;

            /// <summary>
            /// The defaults match the values _Init passes in.
            /// </summary>
            internal SwipeDownGesture(int fingerCount, float minSwipeDist= 270.0f, float maxSwipeTime = 0.81f)
            {
                this.requiredFingerCount = fingerCount;
                this.minSwipeDist = minSwipeDist;
                this.maxSwipeTime = maxSwipeTime;
            }

            public void UpdateTouch(Touch touch, Dictionary<int, TouchTracker> trackers)
            {
                // Outside draft mode touches are not counted at all. GestureRecognized then also
                // clears the counters.
                if (!ALInternal.Instance.DraftModeActive)
                {
                    return;
                }

                // fingersTouching tracks how many fingers are down, based on the Began, Ended and
                // Canceled phases this tracker sees.
                if (touch.phase == TouchPhase.Began)
                {
                    fingersTouching++;
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (fingersTouching > 0)
                    {
                        fingersTouching--;
                    }
                }

                // An ending finger is subtracted before this check, so the frame it lifts no
                // longer has the required count.
                if (fingersTouching != requiredFingerCount)
                {
                    return;
                }

                // A tracker for this fingerId must exist. CheckForGestures adds it before this
                // call, and a missing one throws KeyNotFoundException into its catch.
                float timeDelta = Time.time - trackers[touch.fingerId].startTime;
                float verticalDelta = Math.Abs(touch.position.y - trackers[touch.fingerId].startPos.y);
                // Example: start y = 100 at t = 1.0, now y = 400 at t = 1.5. The distance is 300 >
                // 270 and the time is 0.5 < 0.81, so this finger counts.
                if (trackers[touch.fingerId].isContinuousMove && timeDelta < maxSwipeTime && verticalDelta > minSwipeDist)
                {
                    fingersMatching++;
                }
            }

            /// <summary>
            /// fingersMatching is rebuilt each frame, so every required finger must qualify in the
            /// same frame.
            /// </summary>
            public bool GestureRecognized(Dictionary<int, TouchTracker> trackers)
            {
                if (!ALInternal.Instance.DraftModeActive)
                {
                    fingersMatching = 0;
                    fingersTouching = 0;
                    return false;
                }

                // On success both counters reset, so the next recognition needs fresh touches.
                if (requiredFingerCount == fingersMatching)
                {
                    fingersMatching = 0;
                    fingersTouching = 0;
                    return true;
                }
                else
                {
                    // fingersTouching is kept across frames, because fingers stay down between
                    // frames.
                    fingersMatching = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Endless per-frame input loop. It updates the touch trackers, feeds the gestures, runs
        /// the actions of recognized gestures, and then checks the draft mode hold and the key
        /// chord.
        /// </summary>
        private IEnumerator CheckForGestures(GestureTracker[] gestures, Action[] actions)
        {
            ALLog.Debug("CheckForGestures started with {0} gestures and {1} actions", gestures, actions);

            // One pass per frame, because the loop yields null at its end.
            while (true)
            {
                foreach (Touch t in Input.touches)
                {
                    try
                    {
                        bool ended = false;
                        switch (t.phase)
                        {
                            case TouchPhase.Began:
                                // Dictionary.Add throws if the fingerId is already tracked. The
                                // outer catch logs it and skips the rest of this touch.
                                touchTracker.Add(t.fingerId, new TouchTracker(t.position, Time.time));
                                break;
                            case TouchPhase.Ended:
                            case TouchPhase.Canceled:
                                ended = true;
                                break;
                            default:
                                break;
                        }
                        // A touch without a tracker, for example one that began before tracking
                        // started, throws here and is skipped by the outer catch.
                        touchTracker[t.fingerId].Update(t.phase);

                        try
                        {
                            foreach (GestureTracker tracker in gestures)
                            {
                                tracker.UpdateTouch(t, touchTracker);
                            }
                        }
                        catch (Exception e)
                        {
                            ALLog.Debug("Exception during swipe check! {0}", e);
                        }

                        try
                        {
                            // The tracker is removed only after the gestures have seen the ending
                            // touch, so they can lower their finger count first.
                            if (ended)
                            {
                                touchTracker.Remove(t.fingerId);
                            }
                        }
                        catch (Exception e)
                        {
                            ALLog.Debug("Exception during remove {0}", e);
                        }
                    }
                    catch (Exception e)
                    {
                        ALLog.Debug("Exception during gesture updates {0}", e);
                    }
                }

                // In the editor, mouse buttons 0 and 1 get trackers under ids 0 and 1. They also
                // raise touchTracker.Count for DraftModeUpdateCheck.
                if (Application.isEditor)
                {
                    // Both buttons are handled in one frame, so holding them together and dragging
                    // produces two tracked pointers.
                    for (int i = 0; i < 2; i++)
                    {
                        if (Input.GetMouseButtonDown(i))
                        {
                            touchTracker.Add(i, new TouchTracker(Input.mousePosition, Time.time));
                            touchTracker[i].Update(TouchPhase.Began);
                        }
                        else if (Input.GetMouseButtonUp(i))
                        {
                            touchTracker[i].Update(TouchPhase.Ended);
                            try
                            {
                                touchTracker.Remove(i);
                            }
                            catch (Exception e)
                            {
                                ALLog.Debug("Exception during remove {0}", e);
                            }
                        }
                        else if (Input.GetMouseButton(i))
                        {
                            try
                            {
                                Touch editorMouse = new Touch();
                                editorMouse.deltaTime = Time.deltaTime;
                                editorMouse.fingerId = i;
                                editorMouse.position = Input.mousePosition;
                                Vector2 moveDelta = Vector2.zero;
                                // A zero previous position counts as unset, so the first held
                                // frame seeds it and is reported as Stationary.
                                if (previousMousePosition != Vector3.zero)
                                {
                                    moveDelta = Input.mousePosition - previousMousePosition;
                                }
                                else
                                {
                                    previousMousePosition = Input.mousePosition;
                                }
                                // Without mouse movement since the last frame the phase is
                                // Stationary, which advances the tracker's stationary count.
                                if (Input.mousePosition == previousMousePosition)
                                {
                                    editorMouse.phase = TouchPhase.Stationary;
                                }
                                else
                                {
                                    editorMouse.phase = TouchPhase.Moved;
                                }
                                previousMousePosition = Input.mousePosition;

                                foreach (GestureTracker tracker in gestures)
                                {
                                    tracker.UpdateTouch(editorMouse, touchTracker);
                                }
                            }
                            catch (Exception e)
                            {
                                ALLog.Debug("Exception during swipe check! {0}", e);
                            }
                        }
                    }
                }

                // Gesture i runs actions[i]. A missing or null action is skipped, but
                // GestureRecognized is still called and resets that gesture's state.
                for (int i = 0; i < gestures.Length; i++)
                {
                    if (gestures[i].GestureRecognized(touchTracker) && actions.Length > i && actions[i] != null)
                    {
                        ALLog.Debug("Gesture {0} recognized, calling action..", gestures[i]);
                        ALLog.Info("inputs {0}",Input.touches.Length);
                        actions[i]();
                    }
                }

                // only executed when DraftModeEnabled is true.
                DraftModeUpdateCheck(touchTracker);

                // Runs every frame, after the gestures and the draft mode check.
                ScreenshotMenuKeyInputCheck();

                // Resumes on the next frame.
                yield return null;
            }
        }

        /// <summary>
        /// Toggles the screenshot menu when every activation key goes down in the same frame while
        /// draft mode is active.
        /// </summary>
        internal void ScreenshotMenuKeyInputCheck()
        {
            if (!ALInternal.Instance.DraftModeActive)
            {
                return;
            }

            // prevent triggering key input multiple times
            if (Time.time - lastKeyTriggered < 0.5f)
            {
                return;
            }

            // GetKeyDown is true only on the frame a key is pressed. With the default three keys,
            // all three must go down in one frame, and the first key that does not leaves the
            // method.
            foreach (KeyCode key in ScreenshotMenuActivationKeys)
            {
                if (!Input.GetKeyDown(key))
                {
                    return;
                }
            }

            // Starts the half-second pause. With an empty key array the loop passes every time, so
            // the menu toggles every half second.
            lastKeyTriggered = Time.time;

            if (ScreenshotMenuExists())
            {
                DestroyScreenshotMenu();
            }
            else
            {
                CreateScreenshotMenu();
            }
        }

        /// <summary>
        /// Builds the PIN dialog, either the flat version or the VR version. draftModeActive
        /// chooses the title and which state the OK button asks for.
        /// </summary>
        internal void ShowDraftModeDialog(bool draftModeActive, bool draftModeEnabled)
        {
            if (draftModeDialogInstance != null)
            {
                ALLog.Debug("Draft Mode dialog instance found!");
                return;
            }

            ALLog.Debug("loading dialog prefab from resources");
            // Loads "DraftModeDialogVR" while VR is on, and "DraftModeDialog" otherwise.
            draftModeDialogPrefab = Resources.Load<GameObject>("DraftModeDialog"+(VRModeEnabled?"VR":string.Empty));

            draftModeDialogInstance = Instantiate(draftModeDialogPrefab);

            if (VRModeEnabled)
            {
                draftModeDialogInstance.transform.position = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 2.0f));
                draftModeDialogInstance.transform.LookAt(draftModeDialogInstance.transform.position + UnityEngine.Camera.main.transform.rotation * Vector3.forward, UnityEngine.Camera.main.transform.rotation * Vector3.up);
                Quaternion rot = draftModeDialogInstance.transform.rotation;
                Vector3 euler = rot.eulerAngles;
                // Pitch and roll are cleared so the dialog stands upright and only follows the
                // camera's heading.
                euler.x = 0f;
                euler.z = 0f;
                rot.eulerAngles = euler;
                draftModeDialogInstance.transform.rotation = rot;
            }
            else
            {
                pushCanvasToFront(draftModeDialogInstance.GetComponent<Canvas>());
            }

            foreach (Transform child in draftModeDialogInstance.transform)
            {
                switch (child.name)
                {
                    case "ZallezoEventSystem":
                        // As in the draft menu, the prefab's EventSystem is enabled only if the
                        // scene has none.
                        if (EventSystem.current == null)
                        {
                            ALLog.Debug("No Eventsystem found in scene! Activating!");
                            EventSystem eventSys = child.GetComponent<EventSystem>();
                            eventSys.enabled = true;
                            ALLog.Debug("EV {0}", eventSys);
                        }
                        break;
                    case "ZallezoDraftTitle":
                        // While draft mode is active the dialog offers to disable it.
                        child.GetComponent<Text>().text = (draftModeActive ? ZALLEZO_DRAFTMODE_TITLE_DISABLE : ZALLEZO_DRAFTMODE_TITLE_ENABLE);
                        break;
                    case "ZallezoDraftMessage":
                        child.GetComponent<Text>().text = ZALLEZO_DRAFTMODE_MESSAGE;
                        break;
                    case "ZallezoDraftInput":
                        foreach (Transform inputChild in child.GetComponent<InputField>().transform)
                        {
                            if (inputChild.name.Equals("ZallezoInputHint"))
                            {
                                inputChild.GetComponent<Text>().text = ZALLEZO_DRAFTMODE_HINT;
                            }
                        }
                        break;
                    case "ZallezoDraftOkButton":
                        foreach (Transform okButtonChild in child.transform)
                        {
                            if (okButtonChild.name.Equals("ZallezoOkButtonText"))
                            {
                                okButtonChild.GetComponent<Text>().text = ZALLEZO_DRAFTMODE_OK;
                            }
                        }
                        // OK asks the core for the opposite of the current state.
                        child.GetComponent<Button>().onClick.AddListener(() => { draftModeDialogOkButtonClicked(!draftModeActive); });
                        break;
                    case "ZallezoDraftCancelButton":
                        foreach (Transform cancelButtonChild in child.transform)
                        {
                            if (cancelButtonChild.name.Equals("ZallezoCancelButtonText"))
                            {
                                cancelButtonChild.GetComponent<Text>().text = ZALLEZO_DRAFTMODE_ABORT;
                            }
                        }
                        child.GetComponent<Button>().onClick.AddListener(hideDraftModeDialog);
                        break;
                    case "ZallezoDraftButtonLetter0Down":
                    case "ZallezoDraftButtonLetter1Down":
                    case "ZallezoDraftButtonLetter2Down":
                    case "ZallezoDraftButtonLetter3Down":
                    case "ZallezoDraftButtonLetter0Up":
                    case "ZallezoDraftButtonLetter1Up":
                    case "ZallezoDraftButtonLetter2Up":
                    case "ZallezoDraftButtonLetter3Up":
                        // Each of the eight arrow buttons steps one of four letter fields. The
                        // field and the direction are taken from the button's own name.
                        child.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            ALLog.Debug("--1");
                            // Example: "ZallezoDraftButtonLetter2Down" becomes "2Down" after the
                            // prefix is removed, and then index "2" with up still true.
                            string index = child.gameObject.name;
                            ALLog.Debug("--2");
                            index = index.Replace("ZallezoDraftButtonLetter", string.Empty);
                            ALLog.Debug("--3");
                            bool up = true;
                            ALLog.Debug("--4");
                            // A name ending in "Down" keeps up = true, which decrements the
                            // character. A name ending in "Up" sets up = false, which increments
                            // it.
                            if (index.EndsWith("Down"))
                            {
                                index = index.Replace("Down", string.Empty);
                            }
                            else
                            {
                                up = false;
                                index = index.Replace("Up", string.Empty);
                            }
                            ALLog.Debug("--5");

                            ALLog.Debug("Search: " + "ZallezoDraftTextLetter" + index);
                            // GameObject.Find searches the whole scene by name. The letter text
                            // must exist and hold at least one character.
                            GameObject textField = GameObject.Find("ZallezoDraftTextLetter" + index);
                            ALLog.Debug("--6");
                            Text t = textField.GetComponent<Text>();
                            ALLog.Debug("--7");
                            // Only the first character is stepped, and the field then shows just
                            // that one character.
                            char value = t.text.ToCharArray()[0];
                            ALLog.Debug("--8");

                            // Decrementing wraps through 0-9 and a-z. Example: 'a' - 1 is '`',
                            // which becomes '9', and '0' - 1 is '/', which becomes 'z'.
                            if (up)
                            {
                                value--;
                                if (value == '`')
                                    value = '9';
                                if (value == '/')
                                    value = 'z';
                            }
                            else
                            {
                                // Incrementing wraps the other way. Example: '9' + 1 is ':', which
                                // becomes 'a', and 'z' + 1 is '{', which becomes '0'.
                                value++;
                                if (value == ':')
                                    value = 'a';
                                if (value == '{')
                                    value = '0';
                            }
                            t.text = value.ToString();
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Collects the PIN and asks the core to switch draft mode. The dialog closes on success
        /// and shows a retry message otherwise.
        /// </summary>
        internal void draftModeDialogOkButtonClicked(bool active)
        {
            ALLog.Debug("draftModeDialogOkButtonClicked");
            string inputText = string.Empty;

            // The VR dialog joins its four letter fields in order 0 to 3 into one four-character
            // string.
            if (VRModeEnabled)
            {
                inputText += GetChild(draftModeDialogInstance.transform, "ZallezoDraftTextLetter0", true).GetComponent<Text>().text;
                inputText += GetChild(draftModeDialogInstance.transform, "ZallezoDraftTextLetter1", true).GetComponent<Text>().text;
                inputText += GetChild(draftModeDialogInstance.transform, "ZallezoDraftTextLetter2", true).GetComponent<Text>().text;
                inputText += GetChild(draftModeDialogInstance.transform, "ZallezoDraftTextLetter3", true).GetComponent<Text>().text;
            }
            else
            {
                // The flat dialog reads the text child named ZallezoInputText that the InputField
                // displays.
                inputText = GetChild(draftModeDialogInstance.transform, "ZallezoInputText", true).GetComponent<Text>().text;
            }

            ALLog.Debug("with input of length {0}", inputText == null ? 0 : inputText.Length);
            // The core checks the PIN and applies the requested state.
            bool success = ALInternal.Instance.SetDraftModeActive(inputText, active);
            ALLog.Debug("success {0}", success);
            if (success)
            {
                // Turning draft mode off also closes an open screenshot menu, because the menu is
                // only meant for draft mode.
                if (!active)
                {
                    // close screenshot menu
                    if (ScreenshotMenuExists())
                    {
                        DestroyScreenshotMenu();
                    }
                }
                hideDraftModeDialog();
            }
            else
            {
                // The dialog stays open with the message replaced, so the user can try again.
                GetChild(draftModeDialogInstance.transform, "ZallezoDraftMessage", true).GetComponent<Text>().text = ZALLEZO_DRAFTMODE_WRONG_PIN;
            }

        }

        /// <summary>
        /// Clearing the field right after Destroy allows the dialog to be opened again in the same
        /// frame.
        /// </summary>
        internal void hideDraftModeDialog()
        {
            ALLog.Debug("hideDraftModeDialog");
            Destroy(draftModeDialogInstance);
            draftModeDialogInstance = null;
        }

        /// <summary>
        /// Starts the core's draft mode timer while enough pointers are down and cancels it when
        /// they lift. The core calls back to open the PIN dialog.
        /// </summary>
        internal void DraftModeUpdateCheck(Dictionary<int, TouchTracker> trackers)
        {
            // Requires an initialized core with draft mode switching enabled.
            if (!_Initialized || !ALInternal.Instance.DraftModeEnabled)
            {
                return;
            }

            // more than 3 fingers (1 in VR) start the draft mode timer
            if (trackers.Count > (VRModeEnabled ? 1 : 3))
            {
                // The timer starts once per hold. Example outside VR: a fourth finger starts it,
                // and it keeps running until the count drops back to three.
                if (!draftModeTouchActive)
                {
                    draftModeTouchActive = true;
                    // The callback parameters shadow the field of the same name. The core's values
                    // are passed to the dialog, and the field is left as it is.
                    ALInternal.Instance.StartDraftModeTimer(delegate (bool draftModeTouchActive, bool draftModeEnabled)
                    {
                        // we queue on mainthread so we can access Unity APIs.
                        QueueOnMainThread(() => { ShowDraftModeDialog(draftModeTouchActive, draftModeEnabled); });
                    });
                }
            }
            else
            {
                // Lifting fingers before the timer fires cancels it and arms the check for the
                // next hold.
                if (draftModeTouchActive)
                {
                    draftModeTouchActive = false;
                    ALInternal.Instance.CancelDraftModeTimer();
                }
            }
        }
        #endregion


        #region Helper methods
        /// <summary>
        /// Depth-first search by name in child order, returning the first matching Transform. The
        /// result is null when nothing matches, so callers that immediately call GetComponent need
        /// the name to exist.
        /// </summary>
        internal Component GetChild(Transform parent, string name, bool recursive = true)
        {
            Component child = null;
            foreach (Transform t in parent)
            {
                if (t.name.Equals(name))
                {
                    return t;
                }
                else if (t.childCount > 0 && recursive)
                {
                    // The recursive call uses the default, which is recursive, so the whole
                    // subtree is searched.
                    child = GetChild(t, name);
                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            return child;
        }
        #endregion Helper methods

    }

}
