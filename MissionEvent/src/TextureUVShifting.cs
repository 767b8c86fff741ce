/*
 * Scrolls a texture's offset on a private copy of a mesh or UI image material, setting it each
 * frame to Time.time times a per-axis speed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texture u v shifting.
/// Shifts the offset of a texture over time on the material of a mesh renderer or an image.
/// </summary>
public class TextureUVShifting : MonoBehaviour {

    [Header("Using Image")]
    [SerializeField]
    private Image _targetImage;

    [Header("Using Material")]
    [SerializeField]
    private MeshRenderer _meshRenderer;

    bool _isInitialzed = false;
    Material _material;

    [SerializeField]
    string _targetTextureName = "_MainTex";

    [Header("Speed Config")]
    [SerializeField]
    private float _shiftingSpeedX = 0.1f;
    [SerializeField]
    private float _shiftingSpeedY = 0.1f;

    /// <summary>
    /// The mesh renderer takes precedence. The image path also needs a texture under
    /// _targetTextureName. Each path swaps in a new material copy; if neither applies, an error is
    /// logged and Update does nothing.
    /// </summary>
    void Awake() {
        if(_meshRenderer != null) {
            _material = new Material(_meshRenderer.material);
            _meshRenderer.material = _material;
            _isInitialzed = true;
        } else if (_targetImage != null && _targetImage.material.GetTexture(_targetTextureName)){
            _isInitialzed = true;
            _material = new Material(_targetImage.material);
            _targetImage.material = _material;
        } else {
            GameLog.LogError("UV shifting not initialized!! Object: "+gameObject.name);
        }
    }
	
	void Update () {
        if (_isInitialzed) {
            // The offset is absolute, not accumulated: at speed 0.1 after 25 seconds it is 2.5.
            float offsetX = Time.time * _shiftingSpeedX;
            float offsetY = Time.time * _shiftingSpeedY;

            _material.SetTextureOffset(_targetTextureName, new Vector2(offsetX, offsetY));
        }
	}
}
