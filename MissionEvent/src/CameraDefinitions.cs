using UnityEngine;

/// <summary>
/// One camera slot of a wound: where the camera stands and what it looks at.
/// </summary>
[System.Serializable]
public class CameraDefinitions
{
    public Transform camPosition;
    public Transform camTarget;
}
