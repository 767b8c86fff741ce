/*
 * Shows a localized hint bubble with a pointing arrow and keeps it placed on the UI canvas.
 * initGodVoice reads an entry's text, closability, scale, offset and placement, then anchors the
 * bubble either over a department in the 3D scene or at a menu position supplied by the scene
 * controller. For department placement, Update converts the world point to canvas coordinates
 * every frame while the bubble is active, so it follows the camera. closeGodVoice plays a hide
 * animation and stops that tracking. The close button goes through the controller with the entry
 * id rather than hiding the bubble itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodVoiceLogic : MonoBehaviour
{

	public GameObject[] arrows;
	public GameObject closeButton;
	public Text text;
	public int verticalOffset;
	public int horizontalOffset;
	public Animator animator;

	public RectTransform myRect;
	public RectTransform containerRect;

	public float departmentsHeightOffset = 3.84f;

	private GodVoiceControlerLogic _controler;
	private GodVoiceDataEntriesData _godVoicedata;
	private Vector2 _screenPosition;
	private Vector3 _worldPosition;
	private Vector2 _offset;
	private Vector2 _playerOffset;
	private bool _useWorldPosition;
	private Camera _mainCamera;
	private HospitalMainViewController _sceneController;
	private RectTransform _canvasRect;
	private bool _isactive = false;
	private float _baseWidth;
	private float _baseHeight;
	// Use this for initialization
	void Awake()
	{
		// The prefab size is stored once so that each initGodVoice scales from it rather than from
		// a size an earlier call already scaled.
		_baseWidth = containerRect.sizeDelta.x;
		_baseHeight = containerRect.sizeDelta.y;
	}

	public void initGodVoice(GodVoiceControlerLogic controler, HospitalMainViewController sceneController, GodVoiceDataEntriesData data)
	{
		_controler = controler;
		_sceneController = sceneController;
		_godVoicedata = data;
		text.text = I2.Loc.ScriptLocalization.Get(data.Voicetext);
		closeButton.SetActive(data.Canbeclosed);
		_canvasRect = _controler.GetComponent<RectTransform>();
		_mainCamera = sceneController.mainCameraForScene;
		_playerOffset = new Vector2(data.Offset[0], data.Offset[1]);
		// With a base of 400x200 and Scale [1.5, 1], the container becomes 600x200.
		containerRect.sizeDelta = new Vector2(_baseWidth * data.Scale[0], _baseHeight * data.Scale[1]);
		switch(data.GODVOICEPLACEFAMILY)
		{
			case GodVoicePlaceFamily.Departments:
					_useWorldPosition = true;
					int gridId = DepartmentGridLogic.GetGridFromRoomNumber(data.Godvoiceplacevalue);
					DepartmentGridLogic dgrid = _sceneController.GridLogic;
					_worldPosition = dgrid.DepartmentContainerList[gridId].gameObject.transform.position;
					// This lifts the anchor point above the department container's origin by this
					// many world units.
					_worldPosition.y += departmentsHeightOffset;
					getScreenPositionFromWorld();
				break;
			case GodVoicePlaceFamily.Menus:
					_useWorldPosition = false;
					_screenPosition = _sceneController.getMenuPos(data.Godvoiceplaceid);
				break;
		}
		showCorrectArrow();
		// The final position is the anchor, plus the arrow-side push from showCorrectArrow, plus
		// the entry's own offset. showCorrectArrow must run first so that _offset is current.
		myRect.anchoredPosition = _screenPosition + _offset + _playerOffset;
		animator.SetTrigger("Show");
		_isactive = true;
	}
	
	void Update()
	{
		if (!_isactive) return;
		if (_useWorldPosition)
		{
			getScreenPositionFromWorld();
			myRect.anchoredPosition = _screenPosition + _offset + _playerOffset;
		} 
	}

	void getScreenPositionFromWorld()
	{
		// Viewport coordinates run from 0 to 1. They are scaled to the canvas size, then shifted
		// by half of it so the origin is the canvas center. For example, on a 1920x1080 canvas,
		// (0.5, 0.5) becomes (960, 540) and then (0, 0).
		_screenPosition = _mainCamera.WorldToViewportPoint(_worldPosition);
		_screenPosition = new Vector2(_screenPosition.x * _canvasRect.sizeDelta.x, _screenPosition.y * _canvasRect.sizeDelta.y);
		_screenPosition -= _canvasRect.sizeDelta * 0.5f;
	}

	void showCorrectArrow()
	{
		_offset = new Vector2();
		for(int i = 0; i < arrows.Length; i++)
		{
			arrows[i].SetActive(false);
		}
		// The arrow indices are Up 2, Right 3, Down 0 and Left 1, so the arrows array needs at
		// least four entries. Any other direction leaves every arrow hidden and the offset zero.
		switch(_godVoicedata.GODVOICEDIRECTION)
		{
			case GodVoiceDirection.Up:
				arrows[2].SetActive(true);
				_offset.y = verticalOffset;
				break;
			case GodVoiceDirection.Right:
				arrows[3].SetActive(true);
				_offset.x = horizontalOffset;
				break;
			case GodVoiceDirection.Down:
				arrows[0].SetActive(true);
				_offset.y = -verticalOffset;
				break;
			case GodVoiceDirection.Left:
				arrows[1].SetActive(true);
				_offset.x = -horizontalOffset;
				break;

		}
	}

	public void closeButtonClick()
	{
		_controler.forceCloseGodVoice(_godVoicedata.Entryid);
	}

	public void closeGodVoice(bool fastClose)
	{
		
		if (fastClose)
		{
			animator.SetTrigger("FastHide");
		}
		else
		{
			animator.SetTrigger("Hide");
		}

		// Clearing this flag stops Update from moving the bubble while it animates out.
		_isactive = false;
	}
}
