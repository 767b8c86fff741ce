using UnityEngine;

/// <summary>
/// Rebuilds the mesh each frame from its rest vertices. Subscribers to internalUpdate add offsets
/// to _meshVertices between the reset and the upload.
/// </summary>
public class InteractiveMeshBase : OperationActionBase
{
    public MeshFilter _myMeshFilter;
    public MeshFilter meshIdle;
    public float timeIdleMovement = 1;

    protected Mesh _myMesh;

    protected Vector3[] _meshVertices;

    protected Vector3[] _startMeshVertices;
    // ---------------------------------------------
    // IDLE MESH VARS
    // ---------------------------------------------
    private bool _movingUp = true;

    private Vector3[] _verticesIdleDirection;

    private float _verticesIdleMovement;

    public event internalUpdateHandler internalUpdate;

    private void Start()
    {
        // Only call internal start here if class is used without an operacion action controller!
        if (_opActionController == null)
        {
            internalStart();
        }
    }

    public override void internalStart()
    {
        _myMesh = _myMeshFilter.mesh;
        _meshVertices = _myMesh.vertices;
        // Mesh.vertices returns a new array on each read, so the rest copy stays separate from the
        // working copy.
        _startMeshVertices = _myMesh.vertices;
        if (meshIdle != null)
        {
            Vector3[] idleVertices = meshIdle.mesh.vertices;
            // meshIdle must have at least as many vertices as this mesh, in the same order. Each
            // direction is the full offset from the rest shape to the idle shape.
            _verticesIdleDirection = new Vector3[_meshVertices.Length];
            for (var i = 0; i < _meshVertices.Length; i++)
            {
                _verticesIdleDirection[i] = idleVertices[i] - _meshVertices[i];
            }
        }
    }

    private void OnEnable()
    {
        internalEnable();
    }

    private void OnDisable()
    {
        internalDisable();
    }

    protected virtual void internalEnable()
    {
        // Add idle movement only if mesh is set up properly
        if (meshIdle != null)
        {
            // Subscribing here and unsubscribing on disable keeps the idle offset from being added
            // twice after re-enabling.
            internalUpdate += updateIdle;
        }
    }

    protected virtual void internalDisable()
    {
        // Remove idle annimation here
        if (meshIdle != null)
        {
            internalUpdate -= updateIdle;
        }
    }

    private void LateUpdate()
    {
        // Only call internal update here if class is used without an operacion action controller!
        if (_opActionController == null)
        {
            internalLateUpdate(UnityEngine.Time.deltaTime);
        }
    }

    //LateUpdate can't have params defined. So will use an override function to call another internal form of late update which accepts different params
    public override void internalLateUpdate(float dt)
    {
        // The reset must come first; otherwise offsets would pile up from frame to frame.
        resetMeshState();
        if (internalUpdate != null)
        {
            internalUpdate(dt);
        }
        updateVisualMesh();
    }

    private void resetMeshState()
    {
        for (var i = 0; i < _meshVertices.Length; i++)
        {
            _meshVertices[i] = _startMeshVertices[i];
        }
    }

    private void updateVisualMesh()
    {
        _myMesh.vertices = _meshVertices;
        // Normals and bounds are recomputed because the vertices moved, which keeps lighting and
        // culling in step.
        _myMesh.RecalculateNormals();
        _myMesh.RecalculateBounds();
    }

    private void updateIdle(float dt)
    {
        if (meshIdle != null)
        {
            updateIdleAnim(dt);
            for (var i = 0; i < _meshVertices.Length; i++)
            {
                _meshVertices[i] += _verticesIdleMovement * _verticesIdleDirection[i];
            }
        }
    }

    private void updateIdleAnim(float dt)
    {
        if (meshIdle == null) return;
        // Moves the idle weight as a triangle wave between 0 and 1, one sweep per timeIdleMovement
        // seconds, so that value must be positive. Example: at 0.9 moving up with a step of 0.2,
        // the weight reaches 1.1, is reflected to 0.9, and turns down.
        var sd = dt / timeIdleMovement;
        _verticesIdleMovement += !_movingUp ? -sd : sd;
        if (_verticesIdleMovement < 0)
        {
            _verticesIdleMovement = -_verticesIdleMovement;
            _movingUp = true;
        }
        else if (_verticesIdleMovement > 1)
        {
            _verticesIdleMovement = 2 - _verticesIdleMovement;
            _movingUp = false;
        }
    }

    public delegate void internalUpdateHandler(float dt);
}
