using UnityEngine;

/// <summary>
/// A camera move of an operation stage, from one camera slot of the wound to another. The helper
/// values (start and end points, their differences, the size change) are worked out from the wound
/// before the move starts.
/// </summary>
[System.Serializable]
public class CameraMovementDefinitions
{
    public SurgeryController.MoveType type;
    public Cameras startCamera;
    public Cameras endCamera;
    public float moveTime = 1f;
    public float startCamSize = 0.54f;
    public float endCamSize = 0.54f;
    public float camRotation;

    [HideInInspector] public Vector3 startPosition;
    [HideInInspector] public Vector3 endPosition;
    [HideInInspector] public Vector3 startTarget;
    [HideInInspector] public Vector3 endTarget;
    [HideInInspector] public Vector3 dirPosition;
    [HideInInspector] public Vector3 dirTarget;
    [HideInInspector] public float deltaSize;

    public void calculateHelperVars(WoundBase wound)
    {
        CameraDefinitions start = wound.cameras[(int)startCamera];
        CameraDefinitions end = wound.cameras[(int)endCamera];
        startPosition = start.camPosition.position;
        startTarget = start.camTarget.position;
        endPosition = end.camPosition.position;
        endTarget = end.camTarget.position;
        dirPosition = endPosition - startPosition;
        dirTarget = endTarget - startTarget;
        deltaSize = endCamSize - startCamSize;
    }
}
