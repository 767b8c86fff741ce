/*
 * Represents one narrative slide object. SetData stores its entry and screen text keys.
 * GetNextLocalizationKey hands these out one at a time, while the camera pivot, body image and
 * face image are chosen from the entry's scene direction. SetData must run before any
 * direction-based getter, since they read the stored entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class NarrativeObjectLogic : MonoBehaviour
{
	[SerializeField]
	private Transform _leftCameraPivot;
	[SerializeField]
	private Transform _rightCameraPivot;
	[SerializeField]
	private Animator _animController;
	[SerializeField]
	private AnimationClip _animClip;
	[SerializeField]
	private float _targetFov;
	[SerializeField]
	private Image _leftCharImage;
	[SerializeField]
	private Image _rightCharImage;
	[SerializeField]
	private Image _leftFaceImage;
	[SerializeField]
	private Image _rightFaceImage;

	/// <summary>
	/// Starts at 0 and is only advanced by GetNextLocalizationKey; it is never reset, so each
	/// object's lines play once.
	/// </summary>
	private int _currentLocKeyIndex;
	private NarrativeDataEntriesData _currentData;

	/// <summary>
	/// Empty by default, so IsAnyDialogLeft is false and no key is returned before SetData.
	/// </summary>
	private string[] _localizationKeysArray = new string[0];

	private string _characterNameLocKey = string.Empty;

	public NarrativeDataEntriesData CurrentData
	{
		get { return _currentData; }
	}

	public float GetTargetFov()
	{
		return _targetFov;
	}

	public void PlayAnimation()
	{
		_animController.SetTrigger("Play");
	}

	public float GetAnimationLenght()
	{
		return _animClip.length;
	}

	public void SetData(NarrativeDataEntriesData data)
	{
		_currentData = data;
		// An empty text array is logged but still stored, leaving the object with no dialog lines.
		if (data.Screentext.Length == 0)
		{
			GameLog.LogError("[NarrativeObjectLogic] SetData(): Invalid screentext for narrative entryId: " + data.Entryid + ". Remember to check the commas!");
		}
		_localizationKeysArray = data.Screentext;
	}

	public void SetCharacterLocKeyName(string characterNameKey)
	{
		_characterNameLocKey = characterNameKey;
	}

	public string GetCharacterLocKeyName()
	{
		return _characterNameLocKey;
	}

	public Transform GetCameraPivot()
	{
		switch (_currentData.NARRATIVESCENEDIRECTION)
		{
			case NarrativeSceneDirection.Left: return _leftCameraPivot;
			case NarrativeSceneDirection.Right: return _rightCameraPivot;
		}
		GameLog.LogError("Narrative direction not set!");
		return null;
	}

	/// <summary>
	/// Returns null once all keys are used; the controller treats an empty key as the signal to
	/// hide this object and move on.
	/// </summary>
	public string GetNextLocalizationKey()
	{
		string locKey = null;

		if (_currentLocKeyIndex < _localizationKeysArray.Length)
		{
			locKey = _localizationKeysArray[_currentLocKeyIndex];
			_currentLocKeyIndex++;
		}

		return locKey;
	}

	public bool IsAnyDialogLeft()
	{
		return _currentLocKeyIndex < _localizationKeysArray.Length;
	}

	/// <summary>
	/// Disables the opposite side's image as a side effect. Returns null with an error log when the
	/// direction is neither Left nor Right.
	/// </summary>
	public Image GetCharacterImage()
	{
		switch (_currentData.NARRATIVESCENEDIRECTION)
		{
			case NarrativeSceneDirection.Left: _rightCharImage.enabled = false; return _leftCharImage;
			case NarrativeSceneDirection.Right: _leftCharImage.enabled = false; return _rightCharImage;
		}
		GameLog.LogError("Narrative direction not set!");
		return null;
	}

	public Image GetFaceImage()
	{
		switch (_currentData.NARRATIVESCENEDIRECTION)
		{
			case NarrativeSceneDirection.Left: _rightFaceImage.enabled = false; return _leftFaceImage;
			case NarrativeSceneDirection.Right: _leftFaceImage.enabled = false; return _rightFaceImage;
		}
		GameLog.LogError("Narrative direction not set!");
		return null;
	}
}
