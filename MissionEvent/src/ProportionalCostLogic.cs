using System;
using UnityEngine;

/// <summary>
/// Counts a running process down and prices the rest of it: the cost is the per-hour value times
/// the hours left, rounded up, so any time left costs at least one unit. Every second it reports
/// the time left and the cost while it changes; at zero it reports EndAction once and stops.
/// </summary>
public class ProportionalCostLogic : MonoBehaviour
{
	public Action<int, CurrencyTypes> UpdateCostAction;
	public Action<TimeSpan> UpdateSecondsAction;
	public Action EndAction;

	private float _endTime;
	private int _valuePerHour;
	private CurrencyTypes _currencyType;
	private int _lastCost = -1;
	private float _nextReportTime;
	private bool _isUpdating;

	/// <summary>
	/// totalTimeSeconds caps the time left; remaining is counted down in real time.
	/// </summary>
	public void Init(float totalTimeSeconds, TimeSpan remaining, int valuePerHour, CurrencyTypes currencyType)
	{
		double secondsLeft = remaining.TotalSeconds;
		if (totalTimeSeconds > 0f && secondsLeft > totalTimeSeconds)
		{
			secondsLeft = totalTimeSeconds;
		}

		_endTime = Time.unscaledTime + (float)Math.Max(0d, secondsLeft);
		_valuePerHour = valuePerHour;
		_currencyType = currencyType;
		_lastCost = -1;
		_isUpdating = true;
		Report();
	}

	public void StopUpdating()
	{
		_isUpdating = false;
	}

	/// <summary>
	/// Resumes from the real time left, so the time stopped still counts.
	/// </summary>
	public void RestartUpdating()
	{
		_isUpdating = true;
		_lastCost = -1;
		Report();
	}

	private int CostForTimeLeft(TimeSpan timeLeft)
	{
		if (timeLeft <= TimeSpan.Zero)
		{
			return 0;
		}
		return Math.Max(1, (int)Math.Ceiling(timeLeft.TotalHours * _valuePerHour));
	}

	private void Update()
	{
		if (_isUpdating && Time.unscaledTime >= _nextReportTime)
		{
			Report();
		}
	}

	private void Report()
	{
		if (!_isUpdating)
		{
			return;
		}

		TimeSpan timeLeft = TimeSpan.FromSeconds(Math.Max(0f, _endTime - Time.unscaledTime));
		_nextReportTime = Time.unscaledTime + 1f;

		if (UpdateSecondsAction != null)
		{
			UpdateSecondsAction(timeLeft);
		}

		int cost = CostForTimeLeft(timeLeft);
		if (cost != _lastCost)
		{
			_lastCost = cost;
			if (UpdateCostAction != null)
			{
				UpdateCostAction(cost, _currencyType);
			}
		}

		if (timeLeft <= TimeSpan.Zero)
		{
			_isUpdating = false;
			if (EndAction != null)
			{
				EndAction();
			}
		}
	}
}
