/*
 * Positions and toggles on-screen guide graphics for a surgery step: a cut line with borders, an
 * antiseptic area, stitch marks, polyps, a tumor, drag points, drag and deform arrows, dots and
 * short-lived screw effects. Callers place the graphics with the set methods, which also record
 * how many pool entries are in use, then pick one helper type with activeHelper, and only that
 * type is shown. After touchCorrectAction hides the helper, Update shows it again once
 * showAgainTime seconds pass. Per-type tutorial objects are toggled alongside unless the local
 * profile already records that tool as used for operationType, and toggling them registers the
 * usage with MissionManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoundHelpersLogic : MonoBehaviour
{
    // Definitions
    public enum HelperType { Cut, Antiseptic, Stitch, Polyp, Tumor, Drag, DragDirection, DeformDirection, Dot, None };
    /// <summary>
    /// Per-frame callbacks invoked from Update with the frame delta; screw effects subscribe here
    /// for their countdown.
    /// </summary>
    public delegate void internalUpdateHandler(float dt);
    public event internalUpdateHandler internalUpdate;

    // Parameters tweaked in the editor
    public int stitchesNormalCut = 3;
    /// <summary>
    /// Seconds a hidden helper stays hidden before Update shows it again; with the default 3, a
    /// helper hidden by touchCorrectAction reappears 3 seconds later.
    /// </summary>
    public float showAgainTime = 3.0f;

    // References to the objects
    public RectTransform cutLine;
    public RectTransform cutRightBorder;
    public RectTransform cutLeftBorder;
    public RectTransform antisepticArea;
    /// <summary>
    /// Pool of stitch marks; only the first _activeStitches are placed and toggled, and that count
    /// is capped at this array's length.
    /// </summary>
    public RectTransform[] stitches;
    public RectTransform[] polyps;
    public RectTransform tumor;
    public RectTransform[] drag;
    public RectTransform[] dragDirection;
    public RectTransform[] deformDirection;
    public RectTransform[] screwEffects;
    public RectTransform[] dot;

    /// <summary>
    /// Each entry pairs a HelperType with its tutorial transforms, looked up by type in
    /// ShowTutorial and ShowDragTutorial.
    /// </summary>
    [SerializeField]
    private List<WoundTutorialObject> _tutorialObjects = new List<WoundTutorialObject>();
    /// <summary>
    /// Current bone fracture phase, set through DragState; it decides whether and which drag
    /// tutorial appears.
    /// </summary>
    private BoneFracture.FactureState _dragState = BoneFracture.FactureState.None;

    // Accessors
    public BoneFracture.FactureState DragState { set { _dragState = value; } }

    // Member variables
    private HelperType _currentHelperType = HelperType.None;

    /// <summary>
    /// Set by showHelper to the inverse of its show flag; Update uses it to run the re-show
    /// countdown.
    /// </summary>
    private bool _hidden = true;
    private float _showAgainTimer;

    private int _activePolyps;
    /// <summary>
    /// Shared by Drag, DragDirection and DeformDirection, so whichever of setDragPositions,
    /// setDragDirections or setDeformDirections ran last decides how many entries of each array are
    /// toggled.
    /// </summary>
    private int _activeDrags;
    private int _activeStitches;
    private int _activeDots;
    /// <summary>
    /// Seconds left before the screw effects are hidden.
    /// </summary>
    private float _waitTimer;
    /// <summary>
    /// Tracks a hide requested through hideHelper so repeated hide or unhide calls toggle the
    /// graphics only once.
    /// </summary>
    private bool _cosmeticHidden;

    /// <summary>
    /// Operation passed to the profile checks that decide whether a tutorial was already seen.
    /// </summary>
    public OperationTypes operationType = OperationTypes.Max;

    // Public functions
    public void activeHelper(HelperType type)
    {
        // The previous helper is hidden first so only one helper type is visible at a time.
        deactiveHelper();

        // Must be set before showHelper, which does nothing while the current type is None.
        _currentHelperType = type;
        switch(type)
        {
            case HelperType.Cut:
            case HelperType.Antiseptic:
            case HelperType.Stitch:
            case HelperType.Polyp:
            case HelperType.Tumor:
            case HelperType.Drag:
            case HelperType.DragDirection:
            case HelperType.DeformDirection:
            case HelperType.Dot:
                // Shown with dontShowTutorial set, so activation alone keeps the tutorial hidden;
                // showTutorial or the Update re-show bring it up.
                showHelper(type, true, true);
                break;
            default:
                // Any other value, including None, leaves no helper active.
                _currentHelperType = HelperType.None;
                break;
        }
    }

    public void hideHelper(bool hide)
    {
        if(_currentHelperType == HelperType.None)
        {
            return;
        }
        
        if(hide && !_cosmeticHidden)
        {
            _cosmeticHidden = true;
            // Passing dontShowTutorial false with show false hides the tutorial too; because
            // showHelper also sets _hidden, the Update re-show countdown runs during this hide.
            showHelper(_currentHelperType, false, false);
        }
        else if(!hide && _cosmeticHidden)
        {
            _cosmeticHidden = false;
            showHelper(_currentHelperType, true, true);
        }
    }

    public void deactiveHelper()
    {
        if(_currentHelperType != HelperType.None)
        {
            // Hidden before the type is reset, because showHelper ignores calls while the type is
            // None.
            showHelper(_currentHelperType, false);
        }

        _currentHelperType = HelperType.None;
    }

    public void setCutPosition(Vector2 pixelStart, Vector2 pixelEnd, float antisepticAreaWidth, int stitchHelpers = 0)
    {
        // The cut line is centred between the two pixel points and stretched to their distance,
        // while the borders sit on the end points.
        Vector2 center = (pixelStart + pixelEnd) * 0.5f;
        Vector2 direction = pixelEnd - pixelStart;
        float length = direction.magnitude;

        cutLine.anchoredPosition = center;
        cutRightBorder.anchoredPosition = pixelStart;
        cutLeftBorder.anchoredPosition = pixelEnd;
        cutLine.sizeDelta = new Vector2(length, cutLine.sizeDelta.y);

        direction.Normalize();
        // Acos gives 0 to 180 degrees and the sign of y selects the lower half, giving a full
        // signed angle; direction (0, -1) yields 90, then -90.
        float rotation = Mathf.Rad2Deg * Mathf.Acos(direction.x);
        if(direction.y < 0)
        {
            rotation *= -1.0f;
        }
        cutLine.rotation = Quaternion.Euler(0, 0, rotation);
        cutRightBorder.rotation = Quaternion.Euler(0, 0, rotation);
        cutLeftBorder.rotation = Quaternion.Euler(0, 0, rotation);

        antisepticArea.anchoredPosition = center;
        // The area reaches half the width past each end of the cut and the full width to each
        // side: length 400 and width 50 give 450 by 100.
        antisepticArea.sizeDelta = new Vector2(length + antisepticAreaWidth, antisepticAreaWidth * 2);
        antisepticArea.rotation = Quaternion.Euler(0, 0, rotation);

	    // Zero means use stitchesNormalCut; the count is then capped at the size of the stitches
	    // pool.
	    if(stitchHelpers == 0) stitchHelpers = stitchesNormalCut;
        _activeStitches = Mathf.Min(stitchHelpers, stitches.Length);

        if(_activeStitches > 0)
        {
            // Stitches split the cut into equal parts without touching its end points: length 400
            // and 3 stitches give step 100, placing them 100, 200 and 300 from pixelStart.
            float step = length / (_activeStitches + 1);

            for(int j = 0; j < _activeStitches; j++)
            {
                RectTransform stitch = stitches[j];

                stitch.anchoredPosition = pixelStart + step * direction * (j + 1);
                stitch.rotation = Quaternion.Euler(0, 0, rotation);
            }
        }
    }

    /// <summary>
    /// Spreads stitches evenly by arc length along a polyline; it expects at least two points and
    /// first caches each segment's unit direction, length and angle.
    /// </summary>
    public void setStitchPositions(List<Vector2> pixelLine, int stitchHelpers = 0)
    {
        List<Vector2> lineSegDirections = new List<Vector2>();
        List<float> lineSegLengths = new List<float>();
        List<float> lineSegRotations = new List<float>();

        float wholeLineLength = 0.0f;

        for(int i = 0; i < pixelLine.Count - 1; i++)
        {
            Vector2 segDirection = pixelLine[i + 1] - pixelLine[i];
            float segLength = segDirection.magnitude;
            // Dividing by the length turns the segment into a unit vector used both for its angle
            // and for stepping along it.
            segDirection /= segLength;

            float rotation = Mathf.Rad2Deg * Mathf.Acos(segDirection.x);
            if(segDirection.y < 0)
            {
                rotation *= -1.0f;
            }

            lineSegDirections.Add(segDirection);
            lineSegLengths.Add(segLength);
            lineSegRotations.Add(rotation);

            wholeLineLength += segLength;
        }

	    if(stitchHelpers == 0) stitchHelpers = stitchesNormalCut;
        _activeStitches = Mathf.Min(stitchHelpers, stitches.Length);

        if(_activeStitches > 0)
        {
            float step = wholeLineLength / (_activeStitches + 1);

            float rest = 0;
            int currentPos = 0;
            // rest is the distance into segment currentPos; each stitch adds step, then skips
            // whole segments while rest exceeds their length. Segments of 100 and 300 with 3
            // stitches give step 100: the first lands at the end of segment 0 because the
            // comparison is strict, the next two at 100 and 200 into segment 1.
            for(int j = 0; j < _activeStitches; j++)
            {
                rest += step;
                while(rest > lineSegLengths[currentPos])
                {
                    rest -= lineSegLengths[currentPos];
                    currentPos++;
                }

                RectTransform stitch = stitches[j];
                stitch.anchoredPosition = pixelLine[currentPos] + rest * lineSegDirections[currentPos];
                stitch.rotation = Quaternion.Euler(0, 0, lineSegRotations[currentPos]);
            }
        }
    }

    public void setPolypsPositions(List<Vector2> positions)
    {
        // The list count becomes the number of polyps toggled by showHelper and must not exceed
        // the polyps array; dots and drag points below follow the same rule.
        _activePolyps = positions.Count;
        for(int i = 0; i < _activePolyps; i++)
        {
            polyps[i].anchoredPosition = positions[i];
        }
    }

    public void setDragPositions(List<Vector2> positions)
    {
        _activeDrags = positions.Count;
        for(int i = 0; i < _activeDrags; i++)
        {
            drag[i].anchoredPosition = positions[i];
        }
    }

    public void setDotPositions(List<Vector2> positions)
    {
        _activeDots = positions.Count;
        for(int i = 0; i < _activeDots; i++)
        {
            dot[i].anchoredPosition = positions[i];
        }
    }

    /// <summary>
    /// Each arrow is centred between its start and end, stretched to their distance and rotated
    /// like the cut line; endPositions needs at least as many entries as startPositions.
    /// </summary>
    public void setDragDirections(List<Vector2> startPositions, List<Vector2> endPositions)
    {
        _activeDrags = startPositions.Count;
        for(int i = 0; i < _activeDrags; i++)
        {
            Vector2 start = startPositions[i];
            Vector2 end = endPositions[i];

            Vector2 center = (start + end) * 0.5f;
            Vector2 direction = end - start;
            float length = direction.magnitude;

            dragDirection[i].anchoredPosition = center;
            dragDirection[i].sizeDelta = new Vector2(length, dragDirection[i].sizeDelta.y);

            direction.Normalize();
            float rotation = Mathf.Rad2Deg * Mathf.Acos(direction.x);
            if(direction.y < 0)
            {
                rotation *= -1.0f;
            }
            dragDirection[i].rotation = Quaternion.Euler(0, 0, rotation);
        }
    }

    /// <summary>
    /// Deform arrows are anchored at their start point rather than centred, and the end point only
    /// sets their angle; their size is left unchanged.
    /// </summary>
    public void setDeformDirections(List<Vector2> startPositions, List<Vector2> endPositions)
    {
        _activeDrags = startPositions.Count;
        for(int i = 0; i < _activeDrags; i++)
        {
            Vector2 start = startPositions[i];
            deformDirection[i].anchoredPosition = start;

            Vector2 end = endPositions[i];
            Vector2 direction = end - start;
            direction.Normalize();

            float rotation = Mathf.Rad2Deg * Mathf.Acos(direction.x);
            if(direction.y < 0)
            {
                rotation *= -1.0f;
            }
            deformDirection[i].rotation = Quaternion.Euler(0, 0, rotation);
        }
    }

    public void setTumorPosition(Vector2 position)
    {
        tumor.anchoredPosition = position;
    }

    /// <summary>
    /// Shows one effect per position for one second; the countdown runs through internalUpdate, so
    /// it proceeds even with no helper active.
    /// </summary>
    public void setAndShowScrewEffects(List<Vector2> positions)
    {
        for(int i = 0; i < positions.Count; i++)
        {
            screwEffects[i].anchoredPosition = positions[i];

            screwEffects[i].gameObject.SetActive(true);
        }

        _waitTimer = 1;

        internalUpdate += new internalUpdateHandler(updateScrewEffects);
    }

    public void updateScrewEffects(float dt)
    {
        _waitTimer -= dt;
        if(_waitTimer <= 0)
        {
            // All effects in the array are hidden, not only the ones just placed.
            for(int i = 0; i < screwEffects.Length; i++)
            {
                screwEffects[i].gameObject.SetActive(false);
            }

            // A new delegate for the same method and target compares equal, so this removes the
            // subscription added by setAndShowScrewEffects.
            internalUpdate -= new internalUpdateHandler(updateScrewEffects);
        }
    }

    public void touchCorrectAction()
    {
        // Only a visible helper is hidden, but the countdown restarts either way, so Update
        // re-shows it showAgainTime seconds after the last correct touch.
        if(!_hidden)
        {
            showHelper(_currentHelperType, false);
        }
        _showAgainTimer = 0;
    }

    // Lifecycle functions
    void Update()
    {
        float dt = Time.deltaTime;

        // Runs before the None check so screw effects keep counting down without an active helper.
        if(internalUpdate != null) internalUpdate(dt);

        if(_currentHelperType == HelperType.None)
        {
            return;
        }

        if(_hidden)
        {
            _showAgainTimer += dt;
            // This re-show leaves dontShowTutorial false, so the tutorial can appear with the
            // helper.
            if(_showAgainTimer >= showAgainTime)
            {
                showHelper(_currentHelperType, true);
                _showAgainTimer = 0;
            }
        }
    }

    // Private functions
    void ShowTutorial(HelperType type, bool show)
    {
        // Showing is skipped when the profile already records this tool for operationType; hiding
        // always proceeds.
        if(show && Singleton<ProfileManager>.Instance.LocalProfileData.IsToolAlreadyUsed((int)type, operationType))
        {
            return;
        }

        WoundTutorialObject tutorial = _tutorialObjects.Find(x => x.helperType == type);
        switch(type)
        {
            case HelperType.Cut:
            case HelperType.Antiseptic:
            case HelperType.Stitch:
            case HelperType.Polyp:
            case HelperType.Tumor:
                tutorial.helperTransforms[0].gameObject.SetActive(show);
                // Usage is registered on every call that passes the check, whether showing or
                // hiding.
                Singleton<MissionManager>.Instance.RegisterToolUsage((int)type);
                break;
            // Drag tutorials go through ShowDragTutorial; DragDirection, DeformDirection and Dot
            // have no tutorial here.
            case HelperType.Drag:
                break;
        }
    }

    void ShowDragTutorial(bool show)
    {
        // No drag tutorial exists for the None, WaitScrews and WaitTray phases.
        if(_dragState == BoneFracture.FactureState.None ||
           _dragState == BoneFracture.FactureState.WaitScrews ||
           _dragState == BoneFracture.FactureState.WaitTray)
        {
            return;
        }

        if(Singleton<ProfileManager>.Instance.LocalProfileData.IsDragToolAlreadyUsed((int)_dragState, operationType))
        {
            return;
        }
        // Usage is recorded before the tutorial is toggled, on hide calls as well.
        Singleton<MissionManager>.Instance.RegisterDragToolUsage((int)_dragState);

        WoundTutorialObject tutorial = _tutorialObjects.Find(x => x.helperType == HelperType.Drag);
        // RemoveBones uses the first tutorial transform; FixingBones, AddingMetalPlate and any
        // other phase use the second.
        int index = 1;
        switch(_dragState)
        {
            case BoneFracture.FactureState.RemoveBones:
                index = 0;
                break;
            case BoneFracture.FactureState.FixingBones:
            case BoneFracture.FactureState.AddingMetalPlate:
                index = 1;
                break;
        }

		tutorial.helperTransforms[index].gameObject.SetActive(show);
    }

    // Called whenever a new helper is active or deactivated
    private void showHelper(HelperType type, bool show, bool dontShowTutorial = false)
    {
        // Calls while no helper type is active change nothing, not even _hidden.
        if(_currentHelperType == HelperType.None)
        {
            return;
        }

        switch(type)
        {
            case HelperType.Cut:
                cutLine.gameObject.SetActive(show);
                cutRightBorder.gameObject.SetActive(show);
                cutLeftBorder.gameObject.SetActive(show);
                break;
            case HelperType.Antiseptic:
                antisepticArea.gameObject.SetActive(show);
                break;
            case HelperType.Stitch:
                for(int i = 0; i < _activeStitches; i++)
                {
                    stitches[i].gameObject.SetActive(show);
                }
                break;
            case HelperType.Polyp:
                for(int i = 0; i < _activePolyps; i++)
                {
                    polyps[i].gameObject.SetActive(show);
                }
                break;
            case HelperType.Tumor:
                tumor.gameObject.SetActive(show);
                break;
            case HelperType.Drag:
                for(int i = 0; i < _activeDrags; i++)
                {
                    drag[i].gameObject.SetActive(show);
                }

                // The drag tutorial is hidden when dontShowTutorial is set and otherwise follows
                // show.
                if(dontShowTutorial)
                {
                    ShowDragTutorial(false);
                }
                else
                {
                    ShowDragTutorial(show);
                }
                break;
            // DragDirection shows the drag points together with their arrows, both counted by
            // _activeDrags.
            case HelperType.DragDirection:
                for(int i = 0; i < _activeDrags; i++)
                {
                    drag[i].gameObject.SetActive(show);
                }
                for(int i = 0; i < _activeDrags; i++)
                {
                    dragDirection[i].gameObject.SetActive(show);
                }
                break;
            case HelperType.DeformDirection:
                for(int i = 0; i < _activeDrags; i++)
                {
                    deformDirection[i].gameObject.SetActive(show);
                }
                break;
            case HelperType.Dot:
                for(int i = 0; i < _activeDots; i++)
                {
                    dot[i].gameObject.SetActive(show);
                }
                break;
        }
        // Other types go through ShowTutorial with the same dontShowTutorial rule.
        if(type != HelperType.Drag)
        {
            if(dontShowTutorial)
            {
                ShowTutorial(type, false);
            }
            else
            {
                ShowTutorial(type, show);
            }
        }
        // Every call that gets this far records whether the helper is now hidden, which drives the
        // Update re-show countdown.
        _hidden = !show;
    }

    /// <summary>
    /// Shows the current helper's tutorial on demand after activeHelper kept it hidden; the same
    /// already-used checks apply.
    /// </summary>
    public void showTutorial()
    {
        if(_currentHelperType == HelperType.None)
        {
            return;
        }

        if(_currentHelperType == HelperType.Drag)
        {
            ShowDragTutorial(true);
        }
        else
        {
            ShowTutorial(_currentHelperType, true);
        }
    }
}
