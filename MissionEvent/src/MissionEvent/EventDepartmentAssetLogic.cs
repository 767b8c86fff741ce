/*
 * Spawns the visual model for one event department at a given evo level. Init resolves the
 * department's evo list from the current event's department data. SetEvo then picks the entry
 * whose evo number matches and streams its asset through the required loader component, replacing
 * whatever sits under the container. When no department id or evo list is available, a configured
 * placeholder asset is loaded instead, so Init must run before SetEvo for the real assets to be
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionEvent
{
    [RequireComponent(typeof(AssetLoaderAsyncOperation))]
    public class EventDepartmentAssetLogic : MonoBehaviour
    {
        #region Inspector fields

        [SerializeField]
        Transform _assetContainer;
        [SerializeField]
        string _notDefinedAssetName;
        [SerializeField]
        string _notDefinedBundleId;

        #endregion

        #region Fields

        AssetLoaderAsyncOperation _asyncLoader;
        List<EventDepartmentDataEntriesData> _evoDataByDepartment;
        string _departmentId;
        /// <summary>
        /// Remembers the last requested evo. Starting at -1 means a first SetEvo call with any
        /// other number starts a load, and repeated calls with the same number do nothing.
        /// </summary>
        int _selectedEvo = -1;

        #endregion

        /********************/
        /*      Methods     */
        /********************/
        #region Setup

        void Awake()
        {
            _asyncLoader = GetComponent<AssetLoaderAsyncOperation>();
        }

        public void Init(string departmentId)
        {
            _departmentId = departmentId;

            string eventId = Singleton<MissionEventManager>.Instance.CurrentEvent.status.Id;
            // The lookup has two levels: the event id gives a map keyed by department id, which
            // gives the list of evo entries. A miss at either level logs an error and returns
            // early.
            var eventGroupData = Singleton<DataManager>.Instance.EventDepartmentsDataMap.TryGetValueWithDefaultReturn(eventId);

            if (eventGroupData == null)
            {
                GameLog.LogError(string.Format("Unable to retrieve config for department with id [{0}]. There is no departments data for eventId [{1}]", _departmentId, eventId));
                return;
            }

            _evoDataByDepartment = eventGroupData.TryGetValueWithDefaultReturn(_departmentId);

            if (_evoDataByDepartment == null)
            {
                GameLog.LogError(string.Format("Unable to retrieve config for department with id [{0}]. There is no evo data for department and it [{1}]", _departmentId, eventId));
                return;
            }

        }

        #endregion

        /// <summary>
        /// Set the desired evo for the department spawning the correct asset for that
        /// </summary>
        /// <param name="evoNumber"> 1 based evo number as used in the design</param>
        public void SetEvo(int evoNumber)
        {
            // The placeholder path leaves _selectedEvo unchanged, so once data is present a later
            // SetEvo still loads the real asset.
            if (string.IsNullOrEmpty(_departmentId) || _evoDataByDepartment == null)
            {
                StartCoroutine(LoadNotDefinedAssetCoroutine());
                return;
            }

            if (_selectedEvo != evoNumber)
            {
                _selectedEvo = evoNumber;
                StartCoroutine(LoadAssetForEvoCoroutine());
            }
        }

        #region Coroutines

        IEnumerator LoadAssetForEvoCoroutine()
        {
            // Matches on the Evonumber field, not on list position. With no matching entry the
            // current model stays in place, because nothing is destroyed before this check.
            var selectedEvoData = _evoDataByDepartment.Find(w => w.Evonumber == _selectedEvo);

            if (selectedEvoData == null)
            {
                GameLog.LogError(string.Format("Unable to load asset for department evo. There is no asset for department [{0}] and evo [{1}]", _departmentId, _selectedEvo));
                yield break;
            }
            yield return StartCoroutine(LoadAssetCoroutine(selectedEvoData.Assetname, selectedEvoData.Assetbundlename));
        }

        IEnumerator LoadNotDefinedAssetCoroutine()
        {
            yield return StartCoroutine(LoadAssetCoroutine(_notDefinedAssetName, _notDefinedBundleId));
        }

        IEnumerator LoadAssetCoroutine(string assetName, string bundleId)
        {
            // Children are cleared before the load begins, so the container stays empty while the
            // asset streams in and remains empty if the load yields null.
            _assetContainer.DestroyAllChildren();
            _asyncLoader.Init(assetName, bundleId, false);

            // Polls the loader once per frame until it reports done.
            while (!_asyncLoader.IsDone)
            {
                yield return null;
            }

            if( _asyncLoader.LoadedObject == null)
            {
                GameLog.LogError(string.Format("The target asset is null! AssetName: [{0}], BundleId: [{1}]", assetName, bundleId));
                yield break;
            }

            // Passing false keeps the prefab's local transform relative to the container instead
            // of its world position.
            Instantiate(_asyncLoader.LoadedObject, _assetContainer, false);
        }

        #endregion
    }
}
