/*
 * Keeps a scene-wide registry of event department controllers keyed by department id, which each
 * department fills when it initializes. Selection fans out so that only the matching department is
 * highlighted. A numeric index resolves to a department through the sorted key order, either to
 * move the camera onto it or to act as if it were clicked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MissionEvent
{
    public class EventDepartmentGridLogic : Singleton<EventDepartmentGridLogic>
    {
        #region Inspector fields

        [SerializeField]
        InputCamera _inputCameraLogic;

        #endregion

        #region Fields

        /// <summary>
        /// Sorted by key with the default string comparer, so an index passed to the index-based
        /// methods follows key order, not registration order.
        /// </summary>
        SortedDictionary<string, EventDepartmentLogic> departmentControllers = new SortedDictionary<string, EventDepartmentLogic>();

        #endregion

        /********************/
        /*      Methods     */
        /********************/
        #region Setup

        public void SubscribeDepartment(string id, EventDepartmentLogic controller)
        {
            // Uses indexer assignment, so re-subscribing the same id (departments call this on
            // every Init) replaces the entry instead of throwing.
            departmentControllers[id] = controller;
        }

        #endregion

        public void TriggerDepartmentSelect(string departmentId)
        {
            foreach (var department in departmentControllers)
            {
                department.Value.OnSelect(departmentId.Equals(department.Key));
            }
        }

        public void TargetCameraToDepartment(int departmentIndex)
        {
            string[] departmentIds = new string[departmentControllers.Count];
            // Indexes past the end clamp to the last department: with four departments, index 7
            // resolves to index 3.
            departmentIndex = Mathf.Min(departmentIndex, departmentIds.Length - 1);
            departmentControllers.Keys.CopyTo(departmentIds, 0);
            StartCoroutine(TargetCameraToDepartmentCoroutine(departmentControllers[departmentIds[departmentIndex]]));
        }

        public void TargetCameraToDepartment(EventDepartmentLogic departmentLogic)
        {
            StartCoroutine(TargetCameraToDepartmentCoroutine(departmentLogic));
        }

        public void ClickOnDepartment(int departmentIndex)
        {
            string[] departmentIds = new string[departmentControllers.Count];
            departmentIndex = Mathf.Min(departmentIndex, departmentIds.Length - 1);
            departmentControllers.Keys.CopyTo(departmentIds, 0);
            departmentControllers[departmentIds[departmentIndex]].OnClick();
        }

        #region Coroutines

        System.Collections.IEnumerator TargetCameraToDepartmentCoroutine(EventDepartmentLogic departmentLogic)
        {
            // Waits frame by frame until the input camera has a main camera, then zooms to the
            // department's world position.
            while (_inputCameraLogic.GetMainCamera() == null)
            {
                yield return null;
            }

            _inputCameraLogic.ZoomToWorldPoint(departmentLogic.transform.position);
        }

        #endregion
    }
}
