/*
 * Holds what a passive-mission rush pop-up needs: the remaining and total time, the hourly rush
 * rate, the currency type and the mission data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using SelriNex.Unity.Helpers;

public class RushPassiveMissionPopUpModel : PopUpModel
{
	public TimeSpan ProcessRemainingTime = TimeSpan.Zero;
	public int ValueForRushingPerHour = 0;
    public float ProcessTotalTime;

    public CurrencyTypes ValueForRushingType;

    public ProfileProcessingPassiveMissionData  passiveMission;

    public HospitalMainViewController sceneController = null;
}
