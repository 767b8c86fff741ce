/*
 * Shows store rewards one at a time on a mission-complete style screen. Init builds a list of
 * entries: one for a resource offer, one per training card found for a training card box, or one
 * for any other consumable. It turns the hospital's mission checks off while the rewards are
 * shown. Each continue or force close moves to the next entry. After the last one, mission checks
 * are turned back on, and a continue also closes the pop-up.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreRewardPopUpController : PopUpController
{
    [SerializeField] private MissionCompleteScreenLogic _missionCompleteScreenLogic = null;

    /// <summary>
    /// The list order must match the integer values of the training item types, since entries are
    /// indexed by them.
    /// </summary>
    [Tooltip("Paths TrainingItemTypes: Skill, Dedication, Empathy")]
    [SerializeField] private List<string> _trainingRewardPaths = new List<string>();

    private const string c_trainingCardLocPrefix = "Store/Training_";
    private StoreRewardPopUpModel _storeRewardModel;
    /// <summary>
    /// Index of the next entry to show. It is incremented as each entry is displayed.
    /// </summary>
    private int _rewardIdx = 0;

    private List<StoreRewardEntry> _storeRewards = new List<StoreRewardEntry>();

    /// <summary>
    /// Does not call base.Init. The title, button label and callbacks are set here.
    /// </summary>
    public override void Init(PopUpModel model)
    {
        popUpIndex = model.popUpIndex;
        _storeRewardModel = model as StoreRewardPopUpModel;
        model.onAcceptAction = null;

        _titleText.text = I2.Loc.ScriptLocalization.Get("MissionList/Mission_Finished");
        _buttonTextLabels[0].text = I2.Loc.ScriptLocalization.Get("General/Message_Claim");

        // The resource path is taken only when IsResource is set, and itemData is read otherwise.
        if (_storeRewardModel.IsResource)
        {
            StoreRewardEntry entry = new StoreRewardEntry();
            entry.itemAmount = _storeRewardModel.resourceData.Amountreward;
            entry.itemName = _storeRewardModel.resourceData.Titlekey;
            entry.imagePath = _storeRewardModel.resourceData.Offericonname;
            entry.imageBundle = "None";
            entry.itemDesc = _storeRewardModel.resourceData.Desckey;

            _storeRewards.Add(entry);
        }
        else if (_storeRewardModel.itemData.CONSUMABLETYPE == ConsumableType.TrainingCardBox)
        {
            RewardInstancesData rewardInstancesData;
            // If the reward id is missing, or none of its training ids are found, the list stays
            // empty and the first SetNextStoreReward only logs an error.
            if (Singleton<DataManager>.Instance.RewardInstancesData.TryGetValue(_storeRewardModel.itemData.Rewardid, out rewardInstancesData))
            {
                foreach (string trainingItemId in rewardInstancesData.Itemidarray)
                {
                    TrainingCardEntriesData trainingCard;
                    if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(trainingItemId, out trainingCard))
                    {
                        StoreRewardEntry entry = new StoreRewardEntry();
                        entry.itemAmount = trainingCard.Amount;
                        // The localisation key is the prefix followed by the training item type's
                        // enum member name.
                        entry.itemName = c_trainingCardLocPrefix + trainingCard.TRAININGITEMTYPES.ToString();
                        entry.imagePath = _trainingRewardPaths[(int)trainingCard.TRAININGITEMTYPES];
                        entry.imageBundle = "None";
                        entry.itemDesc = _storeRewardModel.itemData.Offerdesc;

                        _storeRewards.Add(entry);
                    }
                }
            }
        }
        else
        {
            StoreRewardEntry entry = new StoreRewardEntry();
            entry.itemAmount = _storeRewardModel.itemData.Amount;
            entry.itemName = _storeRewardModel.itemData.Titlekey;
            entry.imagePath = _storeRewardModel.itemData.Iconname;
            entry.imageBundle = _storeRewardModel.itemData.Iconbundle;
            entry.itemDesc = _storeRewardModel.itemData.Offerdesc;

            _storeRewards.Add(entry);
        }

        // Mission checks are disabled while rewards are shown and restored after the last one.
        ToggleMissionCheck(false);
        // A force close advances to the next entry if one remains. Otherwise it re-enables mission
        // checks without closing the pop-up.
        _onForceCloseAction = () =>
        {
            if (_storeRewards.Count > _rewardIdx)
            {
                SetNextStoreReward();
            }
            else
            {
                ToggleMissionCheck(true);
            }
        };
        SetNextStoreReward();
    }

    public void SetNextStoreReward()
    {
        // With 3 entries, Init shows entry 0 and the index becomes 1, then continues show entries
        // 1 and 2, and the fourth continue finds 3 > 3 false and finishes.
        if (_storeRewards.Count > _rewardIdx)
        {
            StoreRewardEntry entry = _storeRewards[_rewardIdx];
            _missionCompleteScreenLogic.LoadImage(entry.imagePath, entry.imageBundle);
            _missionCompleteScreenLogic.ShowPrize(entry.itemName, null, entry.itemDesc, (Sprite)null, () =>
            {
                onContinueAction();
            }, entry.itemAmount, true);
            // Incremented after ShowPrize is set up, so the continue callback sees the index of
            // the next entry.
            _rewardIdx++;
        }
        else
        {
            GameLog.LogError("No more prizes for store reward screen!");
        }
    }

    private void onContinueAction()
    {
        if (_storeRewards.Count > _rewardIdx)
        {
            SetNextStoreReward();
        }
        else
        {
            ToggleMissionCheck(true);
            Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
        }
    }

    private void ToggleMissionCheck(bool toggle)
    {
        // A model without a hospital controller leaves the flag untouched.
        if (_storeRewardModel.hospitalController != null)
        {
            _storeRewardModel.hospitalController.CheckMissionsFlag = toggle;
        }
    }
}
