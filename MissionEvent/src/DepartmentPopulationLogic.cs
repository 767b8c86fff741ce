/*
 * Shows a department's patient and staff figures from the counts the caller passes in. Patients
 * are placed objects switched on and off by count, while staff are prefabs loaded one at a time
 * from an asset bundle into randomly chosen anchor slots, up to a configured maximum. Staff marked
 * as animated are then flipped through texture frames each Update. Init must run first: it stores
 * the scene controller, hides all patients, reads the maximum staff amount, adds loaders and fills
 * the slot list. A staff set loads once, and loads again only after OnStaffRemoved reports zero
 * staff.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PatientPopulationConfig
{
    public GameObject PatientObj;
    public GameObject NoPatientObj;

    /// <summary>
    /// Switches between the patient object and its empty-slot object; either may be unassigned and
    /// is then skipped.
    /// </summary>
    public void TogglePatient(bool showPatient)
    {
        if (PatientObj != null)
        {
            PatientObj.SetActive(showPatient);
        }
        if (NoPatientObj != null)
        {
            NoPatientObj.SetActive(!showPatient);
        }
    }
}

public class DepartmentPopulationLogic : MonoBehaviour
{
    private HospitalMainViewController _sceneController;
    
    private bool _isInitialized;
    /// <summary>
    /// Frame rate for the staff texture animation: one second of deltaTime moves the animation
    /// timer by 30 frames.
    /// </summary>
    private const float _framesPerSecond = 30f;
    private int _maxAmountOfStaffPopulation;

    [Tooltip("The Staff Anchor should be in the same order as the staff prefab in the department configuration.")]
    [SerializeField]
    private List<Transform> _staffAnchorList = new List<Transform>();
    
    [SerializeField]
    private List<PatientPopulationConfig> _patientCharactersList = new List<PatientPopulationConfig>();
    
    private List<StaffPopulationConfig> _animatedStaff = new List<StaffPopulationConfig>();
    private bool _isStaffShown;
    /// <summary>
    /// Anchor indices 0 to anchor count minus one, filled by Init; LoadNewStaff copies it so each
    /// load picks from every slot.
    /// </summary>
    private List<int> _possibleStaffSlots = new List<int>();
    
    [SerializeField]
    private List<AssetLoaderAsyncOperation> _staffLoaders = new List<AssetLoaderAsyncOperation>();

    public void Init(HospitalMainViewController sceneController)
    {
        _sceneController = sceneController;

        ToggleAllPatients(false);

        GeneralDataData amountOfStaffData;
        // If the entry is missing, the previous value stays (0 on the first Init), and
        // LoadNewStaff then loads no staff.
        if (Singleton<DataManager>.Instance.GeneralDataMap.TryGetValue(
            GeneralDataEntriesId.DepartmentAnimatedStaffMaxAmount, out amountOfStaffData))
        {
            _maxAmountOfStaffPopulation = amountOfStaffData.Intvalue;    
        }
        
        // Need to create a Asset Loader per each staff at max at the same time
        if (_staffLoaders.Count < _maxAmountOfStaffPopulation)
        {
            // Adds only the shortfall: with 2 serialized loaders and a maximum of 4, two more
            // loaders are added and the existing ones are reused.
            for (int staffLoaderIdx = _staffLoaders.Count; staffLoaderIdx < _maxAmountOfStaffPopulation; staffLoaderIdx++)
            {
                _staffLoaders.Add(gameObject.AddComponent<AssetLoaderAsyncOperation>());
            }
        }
        
        for (int staffIdx = 0; staffIdx < _staffAnchorList.Count; staffIdx++)
        {
            _possibleStaffSlots.Add(staffIdx);
        }
        
        // With the lower bound equal to the value itself, this works out to the smaller of the
        // maximum and the anchor count. For example, a maximum of 5 with 3 anchors gives 3, so
        // LoadNewStaff never runs out of free slots.
        _maxAmountOfStaffPopulation =  Mathf.Clamp(_maxAmountOfStaffPopulation, 
            _maxAmountOfStaffPopulation, _possibleStaffSlots.Count);
        _isInitialized = true;
    }

    #region Staff 
    public void ShowAllCurrentStaff(int currentStaffAmount, DepartmentDataEntriesData departmentEntryData)
    {
        // Zero or negative staff loads nothing.
        if (!HasStaffConfigured() || currentStaffAmount <= 0)
            return;
        
        OnStaffAdded(currentStaffAmount, departmentEntryData);
    }
    
    public void OnStaffAdded(int currentStaffAmount, DepartmentDataEntriesData departmentEntryData)
    {
        // Returns once a set is loading or shown, so it is not loaded again.
        if (!HasStaffConfigured() || _isStaffShown)
            return;
        
        // Set before the coroutine starts, so calls made while it is still loading are ignored.
        _isStaffShown = true;
        StartCoroutine(LoadNewStaff(currentStaffAmount, departmentEntryData));
    }

    private IEnumerator LoadNewStaff(int currentStaffAmount, DepartmentDataEntriesData departmentEntryData)
    {
        // Local copy so that removing picked slots does not shrink the shared list.
        List<int> possibleStaffSlotsForDept = new List<int>(_possibleStaffSlots);
        // Load up to the max amount of staff shown
        for (int i = 0; i < _maxAmountOfStaffPopulation; i++)
        {
            // The integer Range excludes its upper bound: with 3 free slots it picks 0 to 2, and
            // the pool shrinks by one after each pick.
            int possibleSlotIdx = UnityEngine.Random.Range(0, possibleStaffSlotsForDept.Count);
            int staffSlot = possibleStaffSlotsForDept[possibleSlotIdx];
            // The anchor index also indexes the department's staff asset names, so anchor order
            // and asset order have to match.
            string staffPrefabToLoad = departmentEntryData.Staffpopulationassetname[staffSlot];

            _staffLoaders[i].Init(staffPrefabToLoad,
                departmentEntryData.Staffpopulationassetbundlename, true);
            possibleStaffSlotsForDept.Remove(staffSlot);

            // Staff load one after another; this loader is polled once per frame until it
            // finishes.
            while (!_staffLoaders[i].IsDone)
            {
                yield return null;
            }

            if (_staffLoaders[i].LoadedObject != null)
            {
                var loadedStaffObj = Instantiate(_staffLoaders[i].LoadedObject);
                var go = loadedStaffObj as GameObject;
                yield return  new WaitForEndOfFrame();
                var loadedStaff = go.GetComponent<StaffPopulationConfig>();
                loadedStaff.ToggleStaff(true, _staffAnchorList[staffSlot]);
                // Only animated staff are tracked, so only these are animated in Update and hidden
                // by OnStaffRemoved.
                if (loadedStaff.isAnimated)
                {
                    _animatedStaff.Add(loadedStaff);
                }
            }
            else
            {
                // This could happen if the department is unlocked but we do not yet have the information of its graphics
                GameLog.LogError("[DepartmentPopulationLogic] The staff to load for department " +
                                 departmentEntryData.DEPARTMENTTYPE + " is null");
            }
        }
    }

    public void OnStaffRemoved(int currentStaffAmount)
    {
        // Partial removals keep the figures; they are cleared only when the staff count reaches
        // zero.
        if (!HasStaffConfigured() || currentStaffAmount != 0 || _animatedStaff.Count <= 0)
            return;

        // If no staff remains... we remove all the staff population
        for (int staffIdx = 0; staffIdx < _animatedStaff.Count; staffIdx++)
        {
            StaffPopulationConfig currentAnimatedStaff = _animatedStaff[staffIdx];
            currentAnimatedStaff.ToggleStaff(false);
        }
        
        _animatedStaff.Clear();
        _isStaffShown = false;
    }

    private bool HasStaffConfigured()
    {
        if (_staffAnchorList == null || _staffAnchorList.Count == 0)
        {
            return false;
        }
        return true;
    }
    #endregion 

    public void Update()
    {
        // Animation is skipped before Init and while the scene camera is disabled.
        if (!_isInitialized || !_sceneController.IsSceneCameraEnabled() || _animatedStaff.Count < 0)
            return;
        
        for(int staffIdx = 0; staffIdx < _animatedStaff.Count; staffIdx++)
        {
            UpdateAnimation(_animatedStaff[staffIdx]);
        }
    }

    /// <summary>
    /// Processes the custom animation of the given staff
    /// </summary>
    /// <param name="staffToAnimate">Staff containing the animation textures.</param>
    private void UpdateAnimation(StaffPopulationConfig staffToAnimate)
    {
        //If not finished waiting
        if (staffToAnimate.TimeUntilNextAnimCycle > 0)
        {
            // While waiting between cycles, the frame does not change.
            staffToAnimate.TimeUntilNextAnimCycle -= Time.deltaTime;
            return;
        }

        // The timer moves forward or backward by direction × deltaTime × 30 and wraps by the
        // texture count. With 8 textures, timer 7.5 and deltaTime 0.033, it becomes 8.5 % 8 = 0.5,
        // which gives index 0. Going backward, 0.5 − 1 = −0.5 also truncates to index 0.
        staffToAnimate.AnimationTimer = (staffToAnimate.AnimationTimer + (staffToAnimate.AnimDirection * Time.deltaTime * _framesPerSecond)) % staffToAnimate.StaffAnimTextures.Length;
        var animationIdx = (int)staffToAnimate.AnimationTimer;

        // When a forward pass reaches MaxAnimIndex or a backward pass reaches 0, ping-pong staff
        // reverse direction, and every staff waits a random time from waitTimeRange.
        if ((staffToAnimate.AnimDirection == 1 && animationIdx >= staffToAnimate.MaxAnimIndex) ||
            (staffToAnimate.AnimDirection == -1 && animationIdx == 0))
        {
            if(staffToAnimate.isPingPongAnimation)
            {
                staffToAnimate.AnimDirection *= -1;
            }

            //wait for next cycle of animation
            staffToAnimate.TimeUntilNextAnimCycle = UnityEngine.Random.Range(staffToAnimate.waitTimeRange.x, staffToAnimate.waitTimeRange.y);
        }
        // Only indices from 1 to the last texture are applied.
        if (animationIdx > 0 && animationIdx < staffToAnimate.StaffAnimTextures.Length)
        {
            staffToAnimate.StaffRenderer.material.mainTexture = staffToAnimate.StaffAnimTextures[animationIdx];
        }
    }

    #region Patients
    public void ShowAllCurrentPatients(int currentPatientAmount)
    {
        // Patients index start at 1
        for (int patientIdx = 1; patientIdx <= currentPatientAmount; patientIdx++)
        {
            OnPatientAdded(patientIdx);
        }
    }
    
    public void OnPatientAdded(int currentPatientAmount)
    {
        if (!HasPatientsConfigured()) return;
        // The count already includes the new patient: a count of 3 shows slot 2. Counts outside
        // the list are ignored.
        var populationIdx = currentPatientAmount - 1;
        if (populationIdx < _patientCharactersList.Count && populationIdx >= 0)
        {
            _patientCharactersList[populationIdx].TogglePatient(true);
        }
    }

    public void OnPatientRemoved(int currentPatientAmount)
    {
        if (!HasPatientsConfigured()) return;
        // The count is the new, smaller total, so the slot to hide is at that index: going from 3
        // to 2 hides slot 2, the one shown at count 3.
        int populationIdx = currentPatientAmount;
        if (populationIdx >= 0 && populationIdx < _patientCharactersList.Count)
        {
            _patientCharactersList[populationIdx].TogglePatient(false);
        }
    }

    public void ToggleAllPatients(bool enable)
    {
        if (!HasPatientsConfigured()) return;
        
        for (int populationIdx = 0; populationIdx < _patientCharactersList.Count; populationIdx++)
        {
            // Unassigned entries in the list are skipped.
            if (_patientCharactersList[populationIdx] == null) continue;
            
            _patientCharactersList[populationIdx].TogglePatient(enable);
        }
    }

    private bool HasPatientsConfigured()
    {
        if (_patientCharactersList == null || _patientCharactersList.Count == 0)
        {
            return false;
        }
        return true;
    }
    #endregion
}
