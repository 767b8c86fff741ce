/*
 * After each random wait, shifts the shared material's texture offset by _offsetDiff, flipping the
 * sign each time so the offset toggles between two positions.
 */
using UnityEngine;

public class MeshMaterialPingPongOffset : MonoBehaviour
{
    [SerializeField] MeshRenderer _meshRenderer;
    [SerializeField] Vector2 _timeToWaitBetweenOffsets = new Vector2(1, 1);
    [SerializeField] Vector2 _offsetDiff;

    float _elapsedTime;
    float _nextChangeTime;
    Vector2 _offset;
    float direction = 1;

    void Update()
    {
        _elapsedTime += Time.deltaTime;

        if (_elapsedTime >= _nextChangeTime)
        {
            _offset += _offsetDiff * direction;
            _meshRenderer.sharedMaterial.mainTextureOffset = _offset;
            // For example, with _offsetDiff (0.5,0) and a start of (0,0), the offset goes (0.5,0),
            // (0,0), (0.5,0), and so on.
            direction *= -1;
            _elapsedTime = 0;
            _nextChangeTime = Random.Range(_timeToWaitBetweenOffsets.x, _timeToWaitBetweenOffsets.y);
        }
    }
}
