/*
 * Grants reward items to the local player profile. GiveRandomGachaReward picks one reward from a
 * gacha entry by weight, hands its parallel item arrays to updateProfileWithRewards and fills a
 * scene model with the outcome. updateProfileWithRewards walks the arrays and sends each entry by
 * type to the profile, slot or consumable managers. Staff cards go to
 * updateProfileWithStaffReward, which either adds new staff or, if that staff type is already
 * owned, grants a same-rank training card through updateTrainingCardInInventory. The returned bool
 * means "duplicate staff" and is carried back up into the model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelriNex.Unity.Helpers.PlayerData;
using System.Linq;

public class RecruitmentRewardFlowHandler : MonoBehaviour
{
	/// <summary>
	/// Returns the sum of every amount in the chosen reward, whatever the item types. For example,
	/// amounts {50, 2} give 52. If the reward id is not in RewardInstancesData, it returns 0 and
	/// gachaModel is a new model left unfilled. The controller passed here is only stored on the
	/// model, because granting looks up its own controller.
	/// </summary>
	static public int GiveRandomGachaReward(string gachaEntryID, HospitalMainViewController hospitalController, out StoreRecruitmentSceneModel gachaModel)
	{
		int rewardCounter = 0;

		gachaModel = new StoreRecruitmentSceneModel();
		
		GachaWeightedListLogic l_gachaWeightedLogic = new GachaWeightedListLogic();
		GachaInstancesData gacha = Singleton<DataManager>.Instance.GachaInstancesData[gachaEntryID];
		// Index into Rewardidlist, chosen by the gacha's weights.
		int gachaIndex = l_gachaWeightedLogic.GetGachaIndexByWeight(gacha);

		string l_rewardId = gacha.Rewardidlist[gachaIndex];
		RewardInstancesData reward;
		int itemGivenIdx = -1;
		if(Singleton<DataManager>.Instance.RewardInstancesData.TryGetValue(l_rewardId, out reward))
		{
			// Always uses NORMAL rank and the reward-video reason, so a training item granted on
			// this path is recorded with the video stat and location.
			bool isDuplicatedReward = updateProfileWithRewards(l_rewardId, reward.Itemidarray, reward.Itemtypeenumarray, reward.Amountarray, false, out itemGivenIdx, GachaRank.NORMAL, Constants.REASON_REWARD_VIDEO);

			rewardCounter = reward.Amountarray.Sum ();

			gachaModel.rewardInstanceData = Singleton<DataManager>.Instance.RewardInstancesData[l_rewardId];
			gachaModel.storeController = null;
			gachaModel.hospitalController = hospitalController;
			gachaModel.rewardInstanceData = reward;
			gachaModel.FromScoreScreen = true;
			gachaModel.isGachaPurchase = false;
			gachaModel.isDuplicatedReward = isDuplicatedReward;
			gachaModel.itemGivenIdx = itemGivenIdx;
		}

		return rewardCounter;
	}

	/// <summary>
	/// Automates updating player profile with rewards.
	/// </summary>
	/// <param name="Itemidarray">Item Identifiers - array of String. </param>
	/// <param name="Itemtypeenumarray">Item Type Enums - array of String.</param>
	/// <param name="Amountarray">Amounts for every item - array of int.</param>
	static public bool updateProfileWithRewards(string rewardId, string[] Itemidarray, string[] Itemtypeenumarray, int[] Amountarray, bool isGachaPurchase, out int itemGivenIdx, GachaRank gachaRank = GachaRank.GOLD, string rewardLocationId = null)
	{
		// Null when the top scene is not the hospital view. A new staff member then gets no
		// energy-regen registration.
		HospitalMainViewController hospitalController = Singleton<SceneTransitionManager>.Instance.GetLastSceneControllerOnScreen() as HospitalMainViewController;

		string subjectId = string.Empty;
		ItemTypeEnum subjectType = ItemTypeEnum.Max;
		int amount = 0;
		// Stays -1 unless a staff card path sets it.
		itemGivenIdx = -1;

		int itemIdsNum = Itemidarray.Length;
		int itemTypeNum = Itemtypeenumarray.Length;
		int amountNum = Amountarray.Length;

		// The three arrays are parallel. A length mismatch grants nothing and falls through to
		// return false.
		if (itemIdsNum != itemTypeNum || itemIdsNum != amountNum)
		{
			GameLog.LogError("Invalid daya array lenght!!! Aborting gacha, rewardId: " + rewardId);
		}
		else
		{			
			for (int i = 0; i < itemIdsNum; i++)
			{
				// Indices 0 to 3 are processed, so at most four entries are granted and the rest
				// are dropped.
				if (i > 3) // 4 rewards max
				{
					GameLog.LogError("Gacha rewards with more than 3 prizes are not supported!");
					break;
				}

				subjectId = Itemidarray [i];
				try 
				{
					subjectType = (ItemTypeEnum)System.Enum.Parse (typeof(ItemTypeEnum), Itemtypeenumarray [i]);
				} 
				catch(System.Exception ex) {
					// A failed type parse is only logged, and the entry is still processed.
					GameLog.LogError(ex.ToString());
				}

				amount = Amountarray [i];

				string extraStat = string.Empty;
				// extraStat is filled only for the reward-video source; every other source passes
				// an empty string.
				if (rewardLocationId != null) 
				{
					if (rewardLocationId == Constants.REASON_REWARD_VIDEO)
					{
						extraStat = Constants.REASON_REWARD_VIDEO;
					}
				}

				// A StaffCard entry returns at once, so later entries in the same reward are
				// skipped. Currency, consumable, training and research entries fall through to
				// the next index.
				switch (subjectType) 
				{
				case ItemTypeEnum.StaffCard:
					return updateProfileWithStaffReward(subjectId, isGachaPurchase, hospitalController, out itemGivenIdx, gachaRank, rewardLocationId);

				case ItemTypeEnum.CurrencyType:
					try 
					{
						CurrencyTypes currencyType = (CurrencyTypes)System.Enum.Parse (typeof(CurrencyTypes), subjectId);
						// Reputation is routed through ProfileManager, while every other currency
						// goes through SlotManager.
						if (currencyType == CurrencyTypes.Reputation) 
						{
							Singleton<ProfileManager>.Instance.UpdateReputation (amount, true, rewardLocationId, PlayerDataUpdateReasons.Collection);
						} 
						else 
						{						
							Singleton<SlotManager>.Instance.giveCurrency (amount, currencyType, PlayerDataUpdateReasons.Collection, rewardLocationId, true, extraStat);
						}
					} 
					catch(System.Exception ex) {
						GameLog.LogError(ex.ToString());
					}
					break;

				case ItemTypeEnum.ConsumableItem:
					try 
					{
						ConsumableType consumableType = (ConsumableType)System.Enum.Parse (typeof(ConsumableType), subjectId);
						Singleton<ConsumableManager>.Instance.onConsumableRewardReceived(amount, consumableType, rewardLocationId, extraStat);
					} 
					catch (System.Exception ex) {
						GameLog.LogError(ex.ToString());
					}
					break;

				case ItemTypeEnum.TrainingItem:
					TrainingCardEntriesData tcData;
					if (Singleton<DataManager>.Instance.TrainingConfigData.TryGetValue(subjectId, out tcData))
					{
						// Passes false because this card is a direct reward, not a replacement for
						// duplicated staff. The amount given comes from tcData, not from
						// Amountarray.
						updateTrainingCardInInventory(tcData, false, isGachaPurchase, gachaRank, rewardLocationId);
					}
					else
					{
						GameLog.LogError("The target Training card for gacha box doesn't exist in DataManager! id: " + subjectId);
					}
					break;

				case ItemTypeEnum.ResearchResourceType:
					try
					{
						ResearchResourceType researchResourceType = (ResearchResourceType)System.Enum.Parse(typeof(ResearchResourceType), subjectId);
						// Maps the research enum to the inventory item id that changeInventory
						// expects.
						string researchItemId = SlotManager.researchItemId (researchResourceType);
						Singleton<SlotManager>.Instance.changeInventory(researchItemId, amount, PlayerDataUpdateReasons.Collection, rewardLocationId, true, extraStat);
					} 
					catch (System.Exception ex) {
						GameLog.LogError(ex.ToString());
					}
					break;
				}
			}
		}

		// Only a StaffCard entry can produce true, so a reward without one always reports "not
		// duplicate".
		return false;
	}

	/// <summary>
	/// Extend updateProfileWithRewards to reward staff cards.
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="gachaRank">Gacha rank.</param>
	static public bool updateProfileWithStaffReward(string itemId, bool isGachaPurchase, HospitalMainViewController hospitalController, out int itemGivenIdx, GachaRank gachaRank = GachaRank.GOLD, string rewardSourceId = null)
	{
		// Returns false both for newly added staff and when itemId is missing from
		// StaffConfigurationDataMap. It returns true only when the staff type is already owned.
		itemGivenIdx = -1;
		StaffDataEntriesData staffData = null;		
		if (Singleton<DataManager>.Instance.StaffConfigurationDataMap.TryGetValue(itemId, out staffData)) 
		{						
			// Ownership is checked by staff type, so any owned staff of the same type counts as a
			// duplicate.
			if (Singleton<ProfileManager>.Instance.LocalProfileData.GetStaffProfileDataByType(staffData.Stafftypeid) == null) 
			{
				string updateReason = string.Empty; 
				string updateStat = string.Empty; 
				string updateLocation = string.Empty;

				// A purchase is tagged as a store buy, with premium or normal picked by rank.
				// Otherwise the grant is tagged as a mission collection, and its location is the
				// source id, or empty when there is none.
				if (isGachaPurchase)
				{
					updateReason = PlayerDataUpdateReasons.ItemBought;
					updateStat = gachaRank != GachaRank.NORMAL ? Constants.REASON_STAFF_PURCHASE_PREMIUM : Constants.REASON_STAFF_PURCHASE_NORMAL;
					updateLocation = Constants.SLOT_STORE;
				}
				else
				{
					updateReason = PlayerDataUpdateReasons.Collection;
					updateStat = Constants.REASON_REWARD_MISSION;
					if (rewardSourceId != null)
					{
						updateLocation = rewardSourceId;
					}
				}

				// Update ProfileManager local data.
				int itemIdx = Singleton<ProfileManager>.Instance.LocalProfileData.AddNewStaff (staffData.Stafftypeid, staffData.Skill, staffData.Empathy, staffData.Dedication, updateReason, updateLocation, true, updateStat);

				// Analytics
				AnalyticsManager.StaffMovementReason analyticsReason = isGachaPurchase ? AnalyticsManager.StaffMovementReason.NewStaff_Gacha : AnalyticsManager.StaffMovementReason.NewStaff_missionReward;
				string targetScreenStat = isGachaPurchase ? Constants.SLOT_STORE : Constants.SLOT_MISSIONSCREEN;
				Singleton<AnalyticsManager>.Instance.StaffMoved(staffData.Stafftypeid, staffData.STAFFRANK, staffData.Energybase, analyticsReason, updateLocation);

				// Start Energy Regen
				if(hospitalController != null)
				{
					// The index returned by AddNewStaff is used as the staff ID to fetch the
					// profile entry that energy regeneration needs.
					ProfileStaffData newStaff = Singleton<ProfileManager> .Instance .LocalProfileData .GetStaffProfileDataByID(itemIdx);

					if(newStaff != null)
					{
						hospitalController.StaffEnergyRegenerator.onNewStaffAdded(newStaff);
					}	
				}
				
				// Hands the caller the new staff's index for the display model.
				itemGivenIdx = itemIdx;

				return false; // not duplicate
			} 
			else 
			{
				// Find a training card that can be added to inventory. 
				List<TrainingCardEntriesData> tcDataList = Singleton<DataManager>.Instance.TrainingConfigData.Values.Where(x => x.STAFFRANK == staffData.STAFFRANK && x.Duplicateexclusive).ToList();
				// If no duplicate-exclusive card of this rank exists, nothing is granted, but the
				// result is still true.
				if (tcDataList.Count > 0) 
				{
					// Pick random card from the list
					int index = UnityEngine.Random.Range(0, tcDataList.Count);
					TrainingCardEntriesData tcData = tcDataList[index];
					updateTrainingCardInInventory(tcData, true, isGachaPurchase, gachaRank, rewardSourceId);
					// This is a position in the filtered list, not an inventory id. With 3
					// matching cards, Range(0, 3) yields 0, 1 or 2, because the integer upper
					// bound is exclusive.
					itemGivenIdx = index;
				}

				return true; // duplicate!
			}

		} 

		return false;
	}

	/// <summary>
	/// Works out reason, stat and location from purchase and source, then makes a single inventory
	/// change keyed by the card's training item type.
	/// </summary>
	static private void updateTrainingCardInInventory(TrainingCardEntriesData tcData, bool isFromDuplicatedStaff, bool isGachaPurchase, GachaRank gachaRank, string rewardSourceId)
	{
		string updateReason = string.Empty;
		string updateStat = string.Empty;
		string updateLocation = string.Empty;
		
		if (isGachaPurchase)
		{
			updateReason = PlayerDataUpdateReasons.ItemBought;
			
			if (isFromDuplicatedStaff)
			{
				updateStat = gachaRank != GachaRank.NORMAL ? Constants.REASON_STAFF_PURCHASE_PREMIUM : Constants.REASON_STAFF_PURCHASE_NORMAL;
				// A card given for duplicated staff keeps the staff-purchase stat with the
				// duplicate suffix appended, unlike a card bought directly.
				updateStat += Constants.REASON_STAFF_PURCHASE_DUPLICATE;
			}
			else
			{
				updateStat = gachaRank != GachaRank.NORMAL ? Constants.REASON_TRAINING_PURCHASE_PREMIUM : Constants.REASON_TRAINING_PURCHASE_NORMAL;
			}

			updateLocation = Constants.SLOT_STORE;
		}
		else
		{
			updateReason = PlayerDataUpdateReasons.Collection;

			// For a non-purchase with no source id, stat and location both stay empty.
			if (rewardSourceId != null)
			{
				if (rewardSourceId == Constants.REASON_REWARD_VIDEO)
				{
					updateStat = Constants.REASON_REWARD_VIDEO;
					updateLocation = updateStat;
				}
				else
				{
					updateStat = Constants.REASON_REWARD_MISSION;
					updateLocation = rewardSourceId;
				}
			}
		}

		// The inventory key is the enum's name string, and the amount comes from the card's
		// config.
		Singleton<SlotManager>.Instance.changeInventory (tcData.TRAININGITEMTYPES.ToString(), tcData.Amount, updateReason, updateLocation, true, updateStat);
	}
}
