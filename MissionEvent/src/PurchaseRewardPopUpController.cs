/*
 * Builds the reward summary shown after a purchase from a model holding two parallel lists: reward
 * type names and amount strings. Init copies the title, the claim button label and the close
 * callbacks into the model and the controller, then walks the rewards in order. Staff rewards
 * instantiate a rarity-specific card under the staff anchor. Every other reward instantiates the
 * shared item prefab under the item anchor with a sprite and a parsed amount. Both the accept and
 * the close callbacks just close the current popup.
 */
using SelriNex.Unity.Annotations;
using SelriNex.Unity.Metrics;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseRewardPopUpController : PopUpController
{
	[UnityEngine.SerializeField]
	private Transform _staffRewardAnchor;
	
	[UnityEngine.SerializeField]
	private Transform _rewardItemAnchor;
	
	[UnityEngine.SerializeField]
	private Object _rewardItemObject;
	
	[UnityEngine.SerializeField]
	private CardByRarityConfig[] _staffCardsPrefab;

	/// <summary>
	/// Set by Init and read by initRewardItems, so Init must run before any reward item is built.
	/// </summary>
	PurchaseRewardPopUpModel _purchaseRewardModel;

	private const string c_popUpAcceptKey = "General/Message_Claim";

    
    [SerializeField]
    [Tooltip("Image order from MissionRewardType: SoftCurrency, Reputation, etc. Training cards are handled separately")]
    private List<Sprite> purchaseRewardImageGroup = new List<Sprite>();

    [SerializeField]
    [Tooltip("Image order from TrainingItemTypes: Skill, Dedication, Empathy.")]
    private List<Sprite> _purchaseRewardTrainingImageGroup = new List<Sprite>();

	public override void Init(PopUpModel model)
	{
		// The cast yields null for any other model type, and the next line would then throw, so
		// only a PurchaseRewardPopUpModel may be passed.
		_purchaseRewardModel = model as PurchaseRewardPopUpModel;

        // The model's keys and callbacks are filled first because the label and action assignments
        // below read them back from the model.
        model.titleTextKey = _purchaseRewardModel.titleLocKey;
		model.buttonAcceptTextKey = c_popUpAcceptKey;
		model.onAcceptAction = onAcceptPopUpButton;
		model.onDeclineAction = onClosePopUpButton;
		model.onForceCloseAction = onClosePopUpButton;

		_titleText.text = I2.Loc.ScriptLocalization.Get(model.titleTextKey);
		_buttonTextLabels[0].text = I2.Loc.ScriptLocalization.Get(model.buttonAcceptTextKey);

		_onAcceptAction = model.onAcceptAction;
		_onDeclineAction = model.onDeclineAction;
        _onForceCloseAction = model.onForceCloseAction;

		initRewardItems();
    }

    /// <summary>
    /// itemToRewardAmount is read at the same index as itemsToReward, so it needs at least as many
    /// entries. A parsed type of Max skips that entry without showing anything.
    /// </summary>
    private void initRewardItems()
    {
	    var rewardsCount = _purchaseRewardModel.itemsToReward.Count;
        for(int i = 0; i < rewardsCount; i++)
        {
	        var missionRewardType = Constants.ParseEnum<MissionRewardType>(_purchaseRewardModel.itemsToReward[i]);
	        var rewardAmount = _purchaseRewardModel.itemToRewardAmount[i];
	        
	        if (missionRewardType != MissionRewardType.Max)
	        {
		        // For staff rewards the amount string is a staff id, not a number, so it goes to
		        // initStaffItem unparsed.
		        if (missionRewardType == MissionRewardType.Staff)
		        {
			        initStaffItem(rewardAmount);
		        }
		        else
		        {
			        var rewardValue = MissionManager.ParseRewardAmount(missionRewardType, rewardAmount);
			        // The raw amount string is passed on because, for training card entries, it is
			        // the key into the training config rather than a count.
			        var rewardImage = getImageForRewardType(missionRewardType, rewardAmount);
			        initItem(rewardImage, rewardValue);
		        }
	        }
        }
	}

	private void initItem(Sprite rewardImage, int rewardAmount)
	{
		var rewardItem = Instantiate(_rewardItemObject) as GameObject;
		
		rewardItem.transform.SetParent(_rewardItemAnchor);
		rewardItem.transform.localPosition = new Vector3(rewardItem.transform.position.x, rewardItem.transform.position.y, rewardItem.transform.position.z);
		rewardItem.transform.localScale = Vector3.one;
		rewardItem.GetComponentInChildren<PurchaseRewardPopUpItem>().init(rewardImage, rewardAmount);
	}

	/// <summary>
	/// The card appears only when the staff id is in the configuration map and the local profile
	/// already owns a staff of that type. An unknown id shows nothing and logs nothing, while a
	/// known but unowned type logs an error.
	/// </summary>
	private void initStaffItem(string staffId)
	{
		StaffDataEntriesData staffData;
		if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(staffId, out staffData))
		{
			var profileStaffData = Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(staffData.Stafftypeid);
			if (profileStaffData != null)
			{
				// The card is parented after instantiation, and its local rotation, scale and
				// position are then reset so it sits at the anchor's origin.
				var staffInfoCardContainer = Instantiate(GetStaffCardToInstantiate(staffData), Vector3.zero, Quaternion.identity);
				staffInfoCardContainer.transform.SetParent(_staffRewardAnchor);
				staffInfoCardContainer.transform.localRotation = Quaternion.identity;
				staffInfoCardContainer.transform.localScale = Vector3.one;
				staffInfoCardContainer.transform.localPosition = Vector3.zero;
				var _storeStaffInfoCard = staffInfoCardContainer.GetComponent<StaffInfoCard>();
				_storeStaffInfoCard.SetStaffInfo(profileStaffData.StaffID, staffData, true);
				_storeStaffInfoCard.forceShowCardFront();
			}
			else
			{
				GameLog.LogError("[PurchaseRewardPopUpCotroller] Trying to show as reward a staff that hasn't been given yet to the player.");
			}
		}
	}

	private GameObject GetStaffCardToInstantiate(StaffDataEntriesData staffData)
	{
		// The rank's integer value indexes the prefab array, so _staffCardsPrefab must hold one
		// entry per rank in enum order. For example, a rank whose value is 2 uses element 2.
		var rarityIndex = (int)staffData.STAFFRANK;
		return _staffCardsPrefab[rarityIndex].CardPrefabToUse;
	}

	private void onAcceptPopUpButton()
	{
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	private void onClosePopUpButton()
	{
		Singleton<PopUpManager>.Instance.CloseCurrentPopUp();
	}

	/// <summary>
	/// Training card entries pick their sprite by the item type of the config entry that the amount
	/// string names, and return null with a logged error when that key is missing. All other types
	/// index purchaseRewardImageGroup by the enum's integer value, so that list must follow the
	/// enum order.
	/// </summary>
	public Sprite getImageForRewardType(MissionRewardType rewardType, string rewardAmount)
	{
        if ( rewardType == MissionRewardType.TrainingCardEntry )
        {
            TrainingCardEntriesData trainingCardData;
            if ( Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue( rewardAmount, out trainingCardData ) )
            {
                return _purchaseRewardTrainingImageGroup[ (int)trainingCardData.TRAININGITEMTYPES ];
            }
            else
            {
                GameLog.LogError("[PurchaseRewardPopUpController] getImageForRewardType: could not find training config for " + rewardAmount);
                return null;
            }
        }
        else
        {
		    return purchaseRewardImageGroup[(int)rewardType];
        }
	}
}
