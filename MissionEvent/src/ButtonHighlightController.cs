/*
 * Shows or hides a highlight GameObject when HighlightManager broadcasts sequence updates. Awake
 * subscribes to the static onHighlightStatusRefresh event, and OnDestroy unsubscribes. Awake then
 * asks the manager for a refresh so the new component receives the current state.
 * _highlightEnabled is set by RefreshHighlight or by the NoStep methods. It controls whether
 * RequestHighlightInteraction forwards the ID to the manager. ToggleHighlight(false) blocks
 * interaction and makes the next refresh hide the object.
 */
using System;
using UnityEngine;

public class ButtonHighlightController : MonoBehaviour {

    [SerializeField] String _highlightID;
    /// <summary>
    /// Holds the inspector ID, so Initialize appends each suffix to this base instead of to an ID
    /// that already has a suffix.
    /// </summary>
    private String _originalHighlightID;
    [SerializeField] GameObject _highlightObject;

    private bool _highlightEnabled;

    private bool _toggleHighlight = true;

    public String HighlightID{
        get{ return _highlightID; }
    }
    
    public GameObject HighlightObject{
        get{ return _highlightObject; }
    }

    private void Awake() {
        _originalHighlightID = _highlightID;
        _highlightEnabled = false;
        HighlightManager.onHighlightStatusRefresh += RefreshHighlight;

        // The subscription happens first, so the requested refresh also reaches this component.
        // The null check covers the case where the manager does not exist yet.
        if(Singleton<HighlightManager>.Instance != null)
            Singleton<HighlightManager>.Instance.RequestHighlightRefresh();
    }

    private void OnDestroy() {
        HighlightManager.onHighlightStatusRefresh -= RefreshHighlight;
    }

    public void Initialize(string specialTargetID) {
        _highlightID = _originalHighlightID + specialTargetID;
    }

    public void RequestHighlightInteraction() {
        if(string.IsNullOrEmpty(_highlightID)){
            GameLog.LogError("Highlight Element: " + gameObject.name + " requires a highlight ID!");
            return;
        }
        if (!_highlightEnabled || !_toggleHighlight)
            return;        
        Singleton<HighlightManager>.Instance.RequestHighlightInteraction(_highlightID);
    }

    public void RefreshHighlight(String[] highlightSequence, int currentHighlightIndex, bool preconditionsMet) {
        if(highlightSequence == null || highlightSequence.Length < 1 || !_toggleHighlight){
            _highlightObject.SetActive(false);
            _highlightEnabled = false;
            return;
        }

        // The match is a substring test: the ID "shop_3" matches the current step "shop", and the
        // result is then preconditionsMet. currentHighlightIndex must be a valid index into the
        // sequence.
        _highlightEnabled = _highlightID.Contains(highlightSequence[currentHighlightIndex]) ? preconditionsMet : false;
        _highlightObject.SetActive(_highlightEnabled);
    }

    /// <summary>
    /// Ignores the sequence and _toggleHighlight. The highlight stays on until the next refresh or
    /// a call to DisableHighlightNoStep.
    /// </summary>
    public void RequestHighlightNoStep() {
        _highlightEnabled = true;
        _highlightObject.SetActive(true);
    }

    public void DisableHighlightNoStep() {
        // When toggling is off, the object is left as it is.
        if(_highlightEnabled && _toggleHighlight){
            _highlightEnabled = false;
            _highlightObject.SetActive(false);
        }
    }

    public void ToggleHighlight(bool val) {
        _toggleHighlight = val;
    }
}
