/*
 * Shifts one of the renderer's material texture offsets with the object's screen position. It
 * recomputes only when the object, the main camera or the camera's orthographic size has changed.
 */
using UnityEngine;

public class UVReflexion : MonoBehaviour {

	public int materialNumber;
	public float movementScale = 1;

	private Vector3 _lastPosition;
	private Vector3 _lastCameraPosition;
	private float _lastCameraSize;

	private Camera _mainCamera;

	private Material _reflexionMaterial;

	void Start () {
		_lastPosition = transform.position;
		_mainCamera = Camera.main;
		_lastCameraPosition = _mainCamera.transform.position;
		_lastCameraSize = _mainCamera.orthographicSize;
		_reflexionMaterial = gameObject.GetComponent<Renderer>().materials[materialNumber];
		changeReflexionPos(_lastPosition);
	}
	

	void Update () {
		Vector3 position = transform.position;
		Vector3 cameraPosition = _mainCamera.transform.position;
		float cameraOrthoSize = _mainCamera.orthographicSize;

		if (position != _lastPosition || cameraPosition != _lastCameraPosition || _lastCameraSize != cameraOrthoSize) {
			_lastPosition = position;
			_lastCameraPosition = cameraPosition;
			_lastCameraSize = cameraOrthoSize;
			changeReflexionPos(position);
		}
	}

	/// <summary>
	/// The offset is the object's viewport fraction times movementScale. An object at the centre of
	/// a 1920x1080 view gives (0.5, 0.5) before scaling, and the screen depth is dropped.
	/// </summary>
	private void changeReflexionPos (Vector3 pos) {
		Vector2 screenPos = _mainCamera.WorldToScreenPoint(pos);
		screenPos.x = screenPos.x/_mainCamera.pixelWidth;
		screenPos.y = screenPos.y/_mainCamera.pixelHeight;
		_reflexionMaterial.mainTextureOffset = screenPos * movementScale;
	}
}
