using UnityEngine;

/// <summary>
/// Shows this department's tile of a shared reflection texture and slides it against camera motion,
/// within a limit around its start.
/// </summary>
public class FacadeReflectionLogic : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer _reflectionMesh;	//!< Holds the MeshRenderer that we will modify based on hospital position
	[SerializeField]
	private float _xOffsetFactor = 0.025f;	//!< Holds the value to be interpolated with hospital camera x position
	[SerializeField]
	private float _yOffsetFactor = 0.1f;	//!< Holds the value to be interpolated with hospital camera y position
	[SerializeField]	
	private float _xMaxUVOffsetLimit = 0.0125f;	//!< further limit the camera offset for each department
	[SerializeField]	
	private float _yMaxUVOffsetLimit = 0.5f;	//!< further limit the camera offset for each department

	private Vector2 _lastPosition = Vector3.zero;	//!< Hold last camera position
	private float _xOffset;							//!< Holds initial x offset
	private float _yOffset;							//!< Holds initial y offset

	private float _xMinOffset;							//!< Holds Minimum x offset
	private float _yMinOffset;							//!< Holds Minimum y offset

	private float _xMaxOffset;							//!< Holds Maximum x offset
	private float _yMaxOffset;							//!< Holds Maximum y offset

	private float _xParallaxOffset;					//!< Holds parallax offset	
	private float _yParallaxOffset;					//!< Holds parallax offset
	private bool _parallaxInitialized = false;		//!< Hold if we need to initialize the parallax

	private InputCamera _inputCameraLogic;				//!< Hold reference to InputCamera logic

	//!< Set offset for each department
	/*!
	\param gridIndex Department grid index
	*/
	public void Init(int gridIndex, InputCamera inputCameraLogic)
	{
        // The texture is cut into one tile per slot; with 12 slots and 3 per row, numDepColumn is
        // 4, a tile is 0.25 by 1/3, and index 5 starts at x 0.25, y 0.75 - 1/3.
        int numDepColumn = DepartmentGridLogic.DepartmentsSlots / DepartmentGridLogic.DepartmentsByRow;
        _reflectionMesh.material.SetTextureScale("_MainTex", new Vector2(1f / numDepColumn, 1f / DepartmentGridLogic.DepartmentsByRow));
		_xOffset = (1f / numDepColumn) * (gridIndex % numDepColumn);
		_yOffset = (0.75f) - (1f / DepartmentGridLogic.DepartmentsByRow) * (gridIndex / DepartmentGridLogic.DepartmentsByRow); // creates parallax based on numDepColumns 
		_reflectionMesh.material.SetTextureOffset("_MainTex", new Vector2(_xOffset, _yOffset));

		_xParallaxOffset = _xOffset;
		_yParallaxOffset = _yOffset;

		_inputCameraLogic = inputCameraLogic;
		_inputCameraLogic.onCameraMovedEvent += OnCameraMovedEvent;

		// The parallax stays within the start offset plus or minus the limit, e.g. x within 0.0125
		// of its start.
		_xMinOffset = _xOffset - _xMaxUVOffsetLimit;
		_xMaxOffset = _xOffset + _xMaxUVOffsetLimit;
		_yMinOffset = _yOffset - _yMaxUVOffsetLimit;
		_yMaxOffset = _yOffset + _yMaxUVOffsetLimit;

	}

	//!< Handle Hospital camera position change event
	/*!
	\param position New position of hospital camara
	*/
	public void OnCameraMovedEvent(Vector2 position)
	{
		if (_reflectionMesh == null)
		{
			return;
		}

		// The first event only records the position, so the camera's starting point does not jump
		// the texture.
		if (!_parallaxInitialized )
		{
			_lastPosition = position;
			_parallaxInitialized = true;
			return;
		}
		// The offset moves opposite to the camera: a camera move to larger x lowers the x offset.
		var deltaX = _lastPosition.x - position.x;
		if (Mathf.Abs(deltaX) > 0)
		{
			_xParallaxOffset += deltaX * _xOffsetFactor;
			_xParallaxOffset = Mathf.Min(_xParallaxOffset, _xMaxOffset);
			_xParallaxOffset = Mathf.Max(_xParallaxOffset, _xMinOffset);
		}

		var deltaY =  _lastPosition.y - position.y;
		if (Mathf.Abs(deltaY) > 0f)
		{
			_yParallaxOffset += deltaY * _yOffsetFactor;
			_yParallaxOffset = Mathf.Min(_yParallaxOffset, _yMaxOffset);
			_yParallaxOffset = Mathf.Max(_yParallaxOffset, _yMinOffset);

		}

		_reflectionMesh.material.SetTextureOffset("_MainTex", new Vector2(_xParallaxOffset, _yParallaxOffset));
		_lastPosition = position;
	}

	public void RemoveReflectionLogic()
	{
		// Removes the subscription made in Init; without it the camera event keeps calling this
		// component.
		_inputCameraLogic.onCameraMovedEvent -= OnCameraMovedEvent;
	}
}
