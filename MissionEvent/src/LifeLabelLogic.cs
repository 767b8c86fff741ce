/*
 * Tracks a player's remaining life and wrong-answer count, and shows the life value in a text
 * label and an optional shadow label. Init stores three callbacks and takes starting life from the
 * brief controller, adding two points when hypothermic mode is active. RefreshLifePoints can add
 * that same bonus later, but only once per instance. damageLife counts an error, removes one life,
 * fires the low-life callback once at the warning threshold, and calls Finish when life reaches
 * zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LifeLabelLogic : MonoBehaviour
{
	// Variables
	private bool _isInitialized;

	[SerializeField] private Text
		_textLabel;    // Reference to the text component.

	[SerializeField] private Text
		_textLabelShadow;    // Reference to the text component.

	private Action _updatLifeAction;
	private Action _endLifeAction;
	private Action _lowLifeAction;

	private int _currentLife;
	private int _errors;
	/// <summary>
	/// Example: starting at 3, the first hit leaves 2, and the second hit leaves 1 and triggers the
	/// warning.
	/// </summary>
	private int _lifeToReachWarningState = 1; // Life to reach in order to display message

	private bool _hypotermicBonusApplied;
	
	// Getters
	public int getRemainingLife()
	{
		return _currentLife;
	}

	public int getErrors()
	{
		return _errors;
	}

	public void Init(BriefSceneController briefController, Action updateAction, Action endAction,
		Action lifeLowAction)
	{
		_updatLifeAction = updateAction;
		_endLifeAction = endAction;
		_lowLifeAction = lifeLowAction;

		_errors = 0;

		if (!briefController.IsHypothermicActive)
		{
			_currentLife = briefController.SurgeryLifePoints;
		}
		else if (briefController.IsHypothermicActive && !_hypotermicBonusApplied)
		{
			_currentLife = briefController.SurgeryLifePoints + 2;
			_hypotermicBonusApplied = true;
		}
		
		changeLabel();
		_isInitialized = true;
	}

	public void RefreshLifePoints(BriefSceneController briefController)
	{
		if (!briefController.IsHypothermicActive || _hypotermicBonusApplied)
		{
			return;
		}
		
		// The flag stops repeated refreshes from stacking the bonus.
		_currentLife += 2;
		_hypotermicBonusApplied = true;
		changeLabel();
	}
	
	

	// Change the displayed label
	void changeLabel()
	{
		string s = _currentLife.ToString();
		_textLabel.text = s;

		if (_textLabelShadow != null)
		{
			_textLabelShadow.text = s;
		}

		if (_updatLifeAction != null)
		{
			_updatLifeAction();
		}
	}

	// Count bad answers
	public void increaseErrorCount()
	{
		_errors += 1;
	}

	public bool damageLife()
	{
		increaseErrorCount();

		_currentLife -= 1;
		// Life is clamped to 0 so the label never shows a negative value, and returning true tells
		// the caller the run ended.
		if (_currentLife <= 0)
		{
			// The player has reached the end of his life.
			Finish();
			_currentLife = 0;
			changeLabel();

			return true;
		}

		CheckForLowife();
		changeLabel();
		return false;
	}

	public void forceCurrentLife(int currentLife)
	{
		_currentLife = currentLife;
		CheckForLowife();
		changeLabel();
	}

	public void forceErrorCount(int errors)
	{
		_errors = errors;
	}

	public void Finish()
	{
		if (_endLifeAction != null)
		{
			_endLifeAction();
		}
		
		_isInitialized = false;
	}

	void CheckForLowife()
	{
		if (_currentLife <= _lifeToReachWarningState && _lowLifeAction != null)
		{
			_lowLifeAction();
			// Clearing the callback makes the warning fire only once per Init.
			_lowLifeAction = null;
		}
	}
}
