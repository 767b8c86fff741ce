/*
 * Holds the renderer, texture frames and timing settings for a staff figure's frame animation and
 * exposes its direction, timer and wait state so that another component can advance it.
 * ToggleStaff either attaches the figure to an anchor, with its local transform and animation
 * state reset, or destroys it.
 */
using UnityEngine;

public class StaffPopulationConfig : MonoBehaviour
{
    public MeshRenderer StaffRenderer;
    public Texture[] StaffAnimTextures;
    public bool isAnimated;
    public bool isPingPongAnimation = true;
    public Vector2 waitTimeRange;

    /// <summary>
    /// Step sign for moving through the frames; reset to 1 each time the figure is shown.
    /// </summary>
    private int _animDirection = 1;

    private int _maxAnimIndex;
    private float _animationTimer;
    private float _timeUntilNextAnimCycle;

    public int AnimDirection
    {
        get { return _animDirection; }
        set { _animDirection = value; }
    }

    public int MaxAnimIndex { get { return _maxAnimIndex; } }
    public float AnimationTimer { get { return _animationTimer; } set { _animationTimer = value; } }
    public float TimeUntilNextAnimCycle { get{ return _timeUntilNextAnimCycle; } set { _timeUntilNextAnimCycle=value; } }

    public void ToggleStaff(bool showStaff, Transform staffAnchor = null)
    {
        if(showStaff){
            transform.SetParent(staffAnchor);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            _animDirection = 1;
            // Index of the last texture frame; an empty array gives -1.
            _maxAnimIndex = StaffAnimTextures.Length -1;
            _animationTimer = 0f;
            _timeUntilNextAnimCycle=0f;
        }
        else
        {
            // Hiding destroys the whole GameObject instead of disabling it, so this figure cannot
            // be shown again.
            Destroy(gameObject);
        }
    }

}
