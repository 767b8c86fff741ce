/*
 * Drives the main camera over a scene: x and y scroll the view, and z sets the zoom depth between
 * minZDistance and maxZDistance. Init caches Camera.main and subscribes to the InputManager press,
 * drag, release and pinch events; Update does nothing until then. A press records an anchor, each
 * drag sets the camera from that anchor and stores a velocity, and release hands that velocity to
 * Update, which glides the camera on. Drags, glides and pinches pass through
 * ClampPositionToCameraLimits, whose bounds blend two CameraLimits sets by zoom depth; the tween
 * and instant-jump methods set positions without it.
 */
using System;
using UnityEngine;

/// <summary>
/// Four x/y bounds in world units: left and bottom act as lower bounds, and right and top as upper
/// bounds, when ClampPositionToCameraLimits uses them.
/// </summary>
[Serializable]
public class CameraLimits
{
    public  float movementLimitTop    = 10f;
    public  float movementLimitBottom = 10f;
    public  float movementLimitLeft   = 1f;
    public  float movementLimitRight  = 4f;
}

public class InputCamera : MonoBehaviour
{
    /// <summary>
    /// Bounds applied when the camera sits at maxZDistance; the second set below applies at
    /// minZDistance, and depths in between blend the two.
    /// </summary>
    [Header("Camera Limits for Max Z Distance")]
    [SerializeField]
    private CameraLimits _cameraLimitsConfiguration;
    public CameraLimits CameraLimitsConfiguration
    {
        get { return _cameraLimitsConfiguration; }
        set { _cameraLimitsConfiguration = value; }
    }
    [Header("Camera Limits for Min Z Distance")]
    [SerializeField]
    private CameraLimits _cameraMinZLimitsConfiguration;
    public CameraLimits CameraMinZLimitsConfiguration
    {
        get { return _cameraMinZLimitsConfiguration; }
        set { _cameraMinZLimitsConfiguration = value; }
    }

    /// <summary>
    /// Widens each blended bound outward by this amount, so with 0.1 a left limit of 1 becomes 0.9
    /// and a right limit of 4 becomes 4.1.
    /// </summary>
    public float _cameraLimitsLooseFactor = 0.1f;

    [Header("Movement and Constrains Variables")]
    public float perspectiveZoomSpeed = 0.5f;       
    public float minZDistance = 11f;                
    public float maxZDistance = 33f;     
    public float mouseZDistance = 10f;
    public float movementEasingMinZoom = 2f;
    public float movementEasingMaxZoom = 0.5f;
    public float pinchFixedZoomDiff = 1f;

    [Header("Movement Inertia Variables")]
    public float inertiaDelay = 2f;                 //How long the inertia will last
    public float inertiaEaseFactor = 0.25f;         //How fast will the speed that has been built up go to 0

    [Header("If enabled Inertia Ease Factor won't be used")]
    public bool scaledInertia = true;               //Scale inertiaEaseFactor by camera's z position.
    public float scaledInertiaSlope = -0.5f;        //Slope m in "m*x+c" formula that constant var will get based on x (==position.z)
    public float scaledInertiaConstant = -5.75f;    //Constant c value in "m*x+c".

    /// <summary>
    /// Drag and glide state: a press sets the anchor screen point and the camera position at that
    /// moment, each drag refreshes the per-frame velocity, and release sets _cameraUnderInertia so
    /// Update spends it.
    /// </summary>
    bool     _cameraUnderInertia = false;
    Vector2  _initialHitPos      = Vector2.zero;
    Vector3  _cameraPosOnHit     = Vector3.zero;
    Vector3  _inertiaVelocity    = Vector3.zero;
    float    _inertiaTime        = 0f;

    /// <summary>
    /// Raised after every drag and glide step with the camera's new x and y, not the screen
    /// position of the touch.
    /// </summary>
    public delegate void onCameraMovedHandler(Vector2 fingerPos);
    public event onCameraMovedHandler onCameraMovedEvent;

    private Camera    _mainCamera;
    private Transform _mainCameraTransform;

    [Header("Zoom To World Variables")]
    public float zoomToWorldTotalTime = .5f;
    public LeanTweenType zoomToWorldEaseType = LeanTweenType.easeInOutSine;

    private bool _isInitialized;
    private void Update()
    {
        if (!_isInitialized)
        {
            return;
        }
        // Glides only between release and inertiaDelay seconds; a press in between clears the
        // flag, and the else branch then resets the timer for the next release.
        if (_cameraUnderInertia == true && _inertiaTime <= inertiaDelay)
        {
            Vector3 newCamPosition = _mainCameraTransform.position;
            // The velocity is a world offset added once per frame as is, not scaled by deltaTime.
            newCamPosition += _inertiaVelocity;

            ClampPositionToCameraLimits(ref newCamPosition);
            _mainCameraTransform.position = newCamPosition;

            // Each frame scales the velocity by (1 - elapsed time), so the decay grows stronger
            // over time and the velocity is zero once a full second has elapsed; with inertiaDelay
            // at 2, the remaining second moves nothing.
            _inertiaVelocity = Vector3.Lerp(_inertiaVelocity, Vector3.zero, _inertiaTime);
            _inertiaTime += Time.deltaTime;

            if (onCameraMovedEvent != null)
            {
                Vector2 fingerPosition = newCamPosition;
                onCameraMovedEvent(fingerPosition);
            }
        }
        else
        {
            _cameraUnderInertia = false;
            _inertiaTime = 0;
        }
    }

    /// <summary>
    /// Must run before any input reaches this component, since every handler reads the cached
    /// camera and transform.
    /// </summary>
    public void Init()
    {
        //cache references
        _mainCamera          = Camera.main;
        _mainCameraTransform = _mainCamera.transform;

        //manager callbacks subscription
        Singleton<InputManager>.Instance.onPressEvent   += OnPressDown;
        Singleton<InputManager>.Instance.onPressingEvent+= OnPressingEvent;
        Singleton<InputManager>.Instance.onReleaseEvent += OnReleaseEvent;
        Singleton<InputManager>.Instance.onZoom         += ZoomAction;

        _isInitialized = true;
    }

    public Camera GetMainCamera()
    {
        return _mainCamera;
    }

    public void OnPressDown(Vector2 inputPosition)
    {
        // Store where the press began and where the camera was, and stop any glide, so each drag
        // is measured from this anchor rather than accumulated frame by frame.
        _initialHitPos = inputPosition;
        _cameraPosOnHit = _mainCameraTransform.position;
        _cameraUnderInertia = false;
    }

    public void OnPressingEvent(Vector2 inputPosition)
    {
        // Both screen points are projected to the same depth, mouseZDistance beyond the camera's
        // z, so their world difference is the drag distance at that depth; anchor minus current
        // moves the camera against the finger.
        Vector3 currentMousePosInWorld = new Vector3(inputPosition.x, inputPosition.y, mouseZDistance + _mainCameraTransform.position.z);
        Vector3 mouseDownPosInWorld    = new Vector3(_initialHitPos.x, _initialHitPos.y, mouseZDistance + _mainCameraTransform.position.z);

        Vector3 vectorDiff = _mainCamera.ScreenToWorldPoint(mouseDownPosInWorld) - _mainCamera.ScreenToWorldPoint(currentMousePosInWorld);

        // Drag multiplier blends from movementEasingMinZoom at minZDistance to
        // movementEasingMaxZoom at maxZDistance: with the defaults, z 11 gives 2, z 33 gives 0.5
        // and z 22 gives 0.5 + 1.5*0.5 = 1.25.
        float movementEasingUpdated = movementEasingMaxZoom -
                                      (movementEasingMaxZoom - movementEasingMinZoom) * 
                                      (maxZDistance - _mainCameraTransform.position.z) / (maxZDistance - minZDistance);

        Vector3 hitPosInWorld = _cameraPosOnHit + vectorDiff * (movementEasingUpdated);
        ClampPositionToCameraLimits(ref hitPosInWorld);

        // Keep the zoom depth unchanged by the drag; only x and y follow the finger.
        hitPosInWorld.z = _mainCameraTransform.position.z;

        // With scaledInertia on, the line m*z+c is used with inertiaEaseFactor as its floor; the
        // defaults give -0.5*11 - 5.75 = -11.25 at z 11, so Max returns 0.25 there.
        float inertiaFactor = Mathf.Max(scaledInertiaSlope * _mainCameraTransform.position.z + scaledInertiaConstant, inertiaEaseFactor);
        // Velocity is this frame's step times the factor; it is overwritten on every drag, so only
        // the last step before release carries into the glide.
        _inertiaVelocity = (hitPosInWorld - _mainCameraTransform.position) * (scaledInertia ? inertiaFactor : inertiaEaseFactor);

        _mainCameraTransform.position = hitPosInWorld; 
        
        if (onCameraMovedEvent != null)
        {
            Vector2 fingerPosition = hitPosInWorld;
            onCameraMovedEvent(fingerPosition); 
        }
    }

    public void OnReleaseEvent()
    {
        // Hand the last drag velocity to Update; _inertiaTime was already zeroed by Update's else
        // branch while no glide ran.
        _cameraUnderInertia = true;
    }

    /// <summary>
    /// Only x and y are clamped, and z is left as passed; the blend weight comes from the camera's
    /// current z, or from minZDistance when isZoomOut is set, not from position.z.
    /// </summary>
    private void ClampPositionToCameraLimits(ref Vector3 position, bool isZoomOut = false)
    {
        float maxMinRange = maxZDistance - minZDistance;
        float range       = maxZDistance;           
        // zoomRange reduces to z - minZDistance, so the weight is (z - min)/(max - min): with 11
        // and 33, z 22 gives 0.5 and each bound sits halfway between the two configs; Mathf.Lerp
        // clamps the weight to 0..1.
        float zoomRange   = maxMinRange - 
                            (range - ( isZoomOut ? minZDistance : _mainCameraTransform.position.z));

        // Falls back to 0.01 when the two distances are equal, keeping the divisions below finite.
        float rangeFraction = maxZDistance - minZDistance != 0 ? maxZDistance - minZDistance : 0.01f;
        float movementLimitLeftLerped   = Mathf.Lerp(_cameraMinZLimitsConfiguration.movementLimitLeft,   _cameraLimitsConfiguration.movementLimitLeft,   zoomRange / rangeFraction);
        float movementLimitRightLerped  = Mathf.Lerp(_cameraMinZLimitsConfiguration.movementLimitRight,  _cameraLimitsConfiguration.movementLimitRight,  zoomRange / rangeFraction);
        float movementLimitTopLerped    = Mathf.Lerp(_cameraMinZLimitsConfiguration.movementLimitTop,    _cameraLimitsConfiguration.movementLimitTop,    zoomRange / rangeFraction);
        float movementLimitBottomLerped = Mathf.Lerp(_cameraMinZLimitsConfiguration.movementLimitBottom, _cameraLimitsConfiguration.movementLimitBottom, zoomRange / rangeFraction);

        movementLimitLeftLerped   -= _cameraLimitsLooseFactor; 
        movementLimitRightLerped  += _cameraLimitsLooseFactor; 
        movementLimitTopLerped    += _cameraLimitsLooseFactor; 
        movementLimitBottomLerped -= _cameraLimitsLooseFactor; 

        position.x = Mathf.Clamp(position.x, movementLimitLeftLerped, movementLimitRightLerped);
        position.y = Mathf.Clamp(position.y, movementLimitBottomLerped, movementLimitTopLerped);
    }

    private void ZoomAction(float deltaMagnitudeDiff, Vector2 touchAPos, Vector2 touchBPos)
    {
        // Flip the sign, then keep only the direction: any positive result becomes
        // +pinchFixedZoomDiff, and anything else, zero included, becomes -pinchFixedZoomDiff.
        deltaMagnitudeDiff *= -1f;
        deltaMagnitudeDiff = (deltaMagnitudeDiff > 0.0f) ? pinchFixedZoomDiff : -1f * pinchFixedZoomDiff;

        if (deltaMagnitudeDiff > 0)
        {
            // The exact comparison works because Clamp below writes the bound itself, so a camera
            // stopped at a limit ignores further pinches in that direction.
            if (_mainCameraTransform.position.z == maxZDistance)
            {
                return;
            }
        }
        if (deltaMagnitudeDiff < 0)
        {
            if (_mainCameraTransform.position.z == minZDistance)
            {
                return;
            }
        }

        // Step is direction times perspectiveZoomSpeed; with the defaults, z 32.8 plus 0.5 gives
        // 33.3, which is clamped to 33.
        float zoom = _mainCameraTransform.position.z + deltaMagnitudeDiff * perspectiveZoomSpeed;
        zoom = Mathf.Clamp(zoom, minZDistance, maxZDistance);
        
        Vector3 newCamPos = Vector3.zero;

        if (deltaMagnitudeDiff > 0)
        {
            // Moving toward maxZDistance also centres the camera on the touches' midpoint,
            // projected at the near clip plane; the other direction keeps x and y.
            Vector3 midPointWorld = (_mainCamera.ScreenToWorldPoint(new Vector3(touchAPos.x, touchAPos.y, _mainCamera.nearClipPlane)) +
                                     _mainCamera.ScreenToWorldPoint(new Vector3(touchBPos.x, touchBPos.y, _mainCamera.nearClipPlane))) / 2;

            newCamPos = new Vector3(midPointWorld.x, midPointWorld.y, zoom);
        }
        else
        {
            newCamPos = _mainCameraTransform.position;
            newCamPos.z = zoom;
        }
        
        // Limits come from the camera's z before this step, since the transform is written only
        // after the clamp.
        ClampPositionToCameraLimits(ref newCamPos);
        _mainCameraTransform.position = newCamPos;
    }

    public void ZoomToWorldPoint(Vector3 worldPoint)
    {
        // Tween to the point at maxZDistance with no clamp; input is disabled for the move only if
        // it was active, so an already disabled InputManager stays disabled.
        worldPoint.z = maxZDistance;

        bool inputBlock = false;

	    if (Singleton<InputManager>.Instance.IsInputActive())
	    {
	        inputBlock = true;
	        Singleton<InputManager>.Instance.DeactivateInput(false);
	    }

		LeanTween.move(_mainCameraTransform.gameObject, worldPoint, zoomToWorldTotalTime).setEase(zoomToWorldEaseType).setOnComplete(() =>
		{
            if (inputBlock)
            {
                Singleton<InputManager>.Instance.ActivateInput();
            }
		});
    }

    /// <summary>
    /// Moves to world point via LeanTween sequence. Keep z distance constant.
    /// </summary>
    public void MoveToWorldPoint(Vector3 worldPoint, bool enableInputOnEnd)
    {
        // Input comes back on completion only when it was active at the start and the caller asked
        // for it.
        worldPoint.z = _mainCamera.transform.position.z;

        bool inputBlock = false;

        if (Singleton<InputManager>.Instance.IsInputActive())
        {
            inputBlock = true;
            Singleton<InputManager>.Instance.DeactivateInput(false);
        }

        LeanTween.move(_mainCameraTransform.gameObject, worldPoint, zoomToWorldTotalTime)
            .setEase(zoomToWorldEaseType)
            .setOnComplete(()=>
            {
                if (inputBlock && enableInputOnEnd)
                {
                    Singleton<InputManager>.Instance.ActivateInput();
                }
           });        
    }

    public void ZoomOutToWholeHospital( float ySpan = 0f)
    {
        Vector3 zoomOut = Vector3.zero;
        zoomOut.z = minZDistance;
        // Target x is 0, and y grows by 3 per owned EXPANSION_FLOOR room plus ySpan; two rooms and
        // a ySpan of 0 give y 6.
        zoomOut.y += 3* Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(DepartmentType.EXPANSION_FLOOR, 0) + ySpan;

        bool inputBlock = false;

        if (Singleton<InputManager>.Instance.IsInputActive())
        {
            inputBlock = true;
            Singleton<InputManager>.Instance.DeactivateInput(false);
        }

        LeanTween.move(_mainCameraTransform.gameObject, zoomOut, zoomToWorldTotalTime).setEase(zoomToWorldEaseType).setOnComplete
        (() =>
        {
            if (inputBlock)
            {
                Singleton<InputManager>.Instance.ActivateInput();
            }
        });

    }

    public void ZoomOut()
    {
        // Keeps x and y and tweens only the depth to minZDistance.
        Vector3 zoomOut = _mainCameraTransform.position;
         zoomOut.z = minZDistance;

        bool inputBlock = false;

        if (Singleton<InputManager>.Instance.IsInputActive())
        {
            inputBlock = true;
            Singleton<InputManager>.Instance.DeactivateInput(false);
        }

        LeanTween.move(_mainCameraTransform.gameObject, zoomOut, zoomToWorldTotalTime).setEase(zoomToWorldEaseType).setOnComplete
        (() =>
        {
            if (inputBlock)
            {
                Singleton<InputManager>.Instance.ActivateInput();
            }
        });
    }

    public void ZoomOutInstantly()
    {
        // Jumps at once, with no tween, clamp or change to input.
        Vector3 zoomOut = Vector3.zero;
        zoomOut.y = 1.4f;
        zoomOut.z = minZDistance;
        _mainCameraTransform.position = zoomOut;
    }

    public void SetTargetPosition(Vector3 worldPoint, bool useZoomOut)
    {
        // Places the camera immediately without clamping; useZoomOut picks minZDistance as the
        // depth, and otherwise the current depth is kept.
        worldPoint.z = useZoomOut ? minZDistance : _mainCameraTransform.position.z;
        _mainCameraTransform.position = worldPoint;
    }

    void OnDestroy()
    {
        GameLog.Log("Destroy input camera");
        // Unsubscribe only if Init ran and the InputManager still exists, removing the four
        // handlers Init added.
        if (_isInitialized && Singleton<InputManager>.Instance != null)
        {
            Singleton<InputManager>.Instance.onPressEvent    -= OnPressDown;
            Singleton<InputManager>.Instance.onPressingEvent -= OnPressingEvent;
            Singleton<InputManager>.Instance.onReleaseEvent  -= OnReleaseEvent;
            Singleton<InputManager>.Instance.onZoom          -= ZoomAction;
            _isInitialized = false;
        }
    }
}
