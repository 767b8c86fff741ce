/*
 * Runs a suction step of the operation. While the suction tool is selected and touches the target
 * mesh, completion rises and the mesh's transform moves from its start position toward endFluidPos
 * in proportion. Each touch also plays a tool effect at the hit point and reports wound readiness.
 * Every late update, per-vertex dent values ease toward a round dent under the last touch and are
 * written back to the mesh. internalStart must run before internalLateUpdate, because it builds
 * the vertex arrays that internalLateUpdate reads.
 */
using UnityEngine;

public class OperationSuction : OperationActionBase
{
    [Header("Meshes Base")]
    public MeshFilter myMeshFilter;

    [Header("Suction Properties")]
    public float suctionRelativeSpeed = 0.2f;
    public Vector3 endFluidPos;
    public VFXId _toolVfx;

    [Header("Depression Properties")]
    public float downDepressionVelocity = 0.1f;
    public float upDepressionVelocity = 0.1f;
    public float depressionDepth = 0.1f;
    public float depressionRadious = 0.1f;
    public float showAgainTime = 3f;
    
    [Header("Extra Colliders")]
    public MeshCollider[] extraColliders;
    
    [Header("Helpers")]
    public GameObject helper;

    private Camera _mainCamera;

    private Vector3 _startFluidPos;
    private Vector3 _fluidDir;
    private Vector3 _fluidNormalizedDir;
    private float _currentCompletition;

    private Vector3[] _meshVertices;
    private Vector3[] _startMeshVertices;
    private Mesh _myMesh;
    private float[] _verticesDepression;
    private bool _isDepressing;
    private Vector3 _depressionPoint;
    private MeshCollider _myMeshCollider;

    private float _showHelperTimer;

    /// <summary>
    /// Keeps the extra colliders and the helper off until the step starts.
    /// </summary>
    public override void awakeActions(OperationActionController controller)
    {
        base.awakeActions(controller);

        for (int i = 0; i < extraColliders.Length; i++)
        {
            extraColliders[i].enabled = false;
        }

        if (helper != null)
        {
            helper.SetActive(false);
        }
    }

    public override void internalStart()
    {
        base.internalStart();

        _operationstage.ShowSelectToolGlow(OperationToolEntries.SUCTION);
        
        _mainCamera = _opActionController.mainCamera;

        for (int i = 0; i < extraColliders.Length; i++)
        {
            extraColliders[i].enabled = true;
        }

        // Reading vertices from a Unity mesh returns a new array each time. _startMeshVertices
        // therefore stays as an untouched rest pose, separate from the working copy.
        _myMesh = myMeshFilter.mesh;
        _meshVertices = _myMesh.vertices;
        _myMeshCollider = myMeshFilter.GetComponent<MeshCollider>();

        _startMeshVertices = _myMesh.vertices;

        _verticesDepression = new float[_meshVertices.Length];

        _startFluidPos = myMeshFilter.transform.position;
        // The full offset is kept, not normalized. At completion c the mesh sits at start plus
        // _fluidDir times c, so c = 0.5 puts it halfway.
        _fluidDir = endFluidPos - _startFluidPos;
        _fluidNormalizedDir = _fluidDir.normalized;

        _currentCompletition = 0f;

        // A zero timer makes the first late update drive it negative, which shows the helper at
        // once.
        _showHelperTimer = 0f;
    }
    
    public override void internalLateUpdate(float dt)
    {
        // A negative timer means the helper is already showing. checkHit resets the timer to
        // showAgainTime on each touch.
        if (_showHelperTimer >= 0)
        {
            _showHelperTimer -= dt;
            if (_showHelperTimer <= 0f && helper != null)
            {
                helper.SetActive(true);
            }
        }

        updateDepression(dt);
        updateVisualMesh();
    }

    public override void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit)
    {
        // With the wrong tool selected a mistake is reported, unless the selection is MAX. In
        // either case the touch is otherwise ignored.
        if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.SUCTION)
        {
            if (_operationstage.getCurrentSelectedTool() != OperationToolEntries.MAX)
            {
                _operationstage.operationMistake(_lastFingerPos);
            }
            return;
        }

        if (helper != null)
        {
            helper.SetActive(false);
        }
        _showHelperTimer = showAgainTime;

        // Hits on other colliders still hide the helper, but only hits on this mesh dent it.
        if (myMeshFilter == filter)
        {
            // Converted to local space so it can be compared with the local-space rest vertices.
            Vector3 relativePoint = filter.transform.InverseTransformPoint(hit.point);
            pressInMesh(relativePoint, hit);
        }
    }


    private void pressInMesh(Vector3 relativePoint, RaycastHit hit)
    {
        _depressionPoint = relativePoint;
        _isDepressing = true;

        // Grows by frame time per hit. At speed 0.2 with one hit per frame, about five seconds of
        // contact reach 1.
        _currentCompletition += suctionRelativeSpeed * Time.deltaTime;
        if (_currentCompletition >= 1f)
        {
            _currentCompletition = 1f;
            _woundHelperLogic.deactiveHelper();
            _opActionController.endOpAction();
        }

        myMeshFilter.transform.position = _startFluidPos + _fluidDir * _currentCompletition;
        
        Singleton<VFXManager>.Instance.PlayWorldVFX(_toolVfx, hit.point, null, false, true, true);
        
        changeWoundReadyRatio(_currentCompletition);
    }

    public override void onRelease()
    {
        base.onRelease();
        
        // Stops the tool effect when the finger lifts.
        Singleton<VFXManager>.Instance.StopVFX(_toolVfx);
    }

    /// <summary>
    /// Switches the extra colliders back off once the step ends.
    /// </summary>
    public override void EndRoutine()
    {
        for (int i = 0; i < extraColliders.Length; i++)
        {
            extraColliders[i].enabled = false;
        }
    }

    private void updateDepression(float dt)
    {
        updateDepressionValues(dt);

        for (int i = 0; i < _meshVertices.Length; i++)
        {
            // Rebuilt from the rest pose each frame, so offsets never accumulate.
            _meshVertices[i] = _startMeshVertices[i] + _verticesDepression[i] * _fluidNormalizedDir;
        }

        // The flag is cleared each frame, so without a new touch every vertex's target drops to
        // zero and the dent relaxes.
        _isDepressing = false;
    }

    private void updateDepressionValues(float dt)
    {
        for (int i = 0; i < _verticesDepression.Length; i++)
        {
            float wantedDepression = getWantedDepression(i);
            float depression = _verticesDepression[i];
            if (wantedDepression == depression)
            {
                continue;
            }

            // Deepens at downDepressionVelocity and rises back at upDepressionVelocity. The clamp
            // stops either direction from overshooting the target.
            if (wantedDepression > depression)
            {
                depression += downDepressionVelocity * dt;
                depression = Mathf.Min(wantedDepression, depression);
            }
            else
            {
                depression -= upDepressionVelocity * dt;
                depression = Mathf.Max(wantedDepression, depression);
            }
            _verticesDepression[i] = depression;
        }
    }

    private float getWantedDepression(int i)
    {
        if (_isDepressing)
        {
            float distance = (_depressionPoint - _startMeshVertices[i]).magnitude;
            if (distance > depressionRadious)
            {
                return 0f;
            }
            else
            {
                float normalizedDistance = distance / depressionRadious;
                // This gives a smooth falloff. At distance 0, sin(0.5π) = 1, so the dent is 2 ×
                // depth (0.2 with depth 0.1). At half the radius sin(π) = 0, giving 1 × depth. At
                // the edge sin(1.5π) = −1, giving 0.
                float finalDepression = (1f + Mathf.Sin((0.5f + normalizedDistance) * Mathf.PI)) * depressionDepth;
                return finalDepression;
            }
        }

        return 0f;
    }

    private void updateVisualMesh()
    {
        _myMesh.vertices = _meshVertices;
        // Normals and bounds are recomputed so shading and culling follow the moved vertices.
        _myMesh.RecalculateNormals();
        _myMesh.RecalculateBounds();
    }
}
