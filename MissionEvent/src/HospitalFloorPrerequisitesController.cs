/*
 * Drives the prerequisites screen for buying the next hospital floor. The controller keeps the
 * typed scene model and sets the accept and get-more buttons from two checks: whether all
 * prerequisites are met and whether the floor bundle can be bought. Accepting, going back or going
 * to the shop all leave selection state through OnBackTransition. The shop's back action closes
 * the store and reopens this screen through the room behavior.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HospitalFloorPrerequisitesController : DepartmentPrerequisitesController
{
	[SerializeField] private GameObject _acceptButton;
	[SerializeField] private GameObject _getMoreButton;
	
	private HospitalFloorPrerequisitesSceneModel _floorPrerequisitesModel;
	
	
	public override IEnumerator InitSequence(SceneModel model)
	{
		// The base sequence runs as its own coroutine without being awaited. This one only stores
		// the model, which is null if it is not a HospitalFloorPrerequisitesSceneModel.
		StartCoroutine(base.InitSequence(model));

		_floorPrerequisitesModel = model as HospitalFloorPrerequisitesSceneModel;
		yield break;
	}

	protected override void InitializeGeneralData()
	{
		base.InitializeGeneralData();

		SingleTouchButton acceptButton = _acceptButton.GetComponent<SingleTouchButton>();
		
		const int categoryIndex = 0;
		const DepartmentType department = DepartmentType.EXPANSION_FLOOR;
		// The bundle index is the owned floor count minus one: with 3 floors owned, the bundle for
		// index 2 is checked.
		int departmentFloorNumber = Singleton<ProfileManager>.Instance.LocalProfileData.GetOwnedRoomAmount(department, categoryIndex) - 1;
		string bundleId = SlotManager.departmentStoreId(department, departmentFloorNumber);

		bool allPrerequisitesMet = _prerequisitesModel.PrerequisiteValidator.AreAllPrerequisitesDone();
		bool canBuyBundle = Singleton<SlotManager>.Instance.canBuyBundle(bundleId);

		acceptButton.gameObject.SetActive(allPrerequisitesMet && canBuyBundle);

		// Met and buyable gives an interactable button. Buyable but unmet, or neither, gives a
		// visible but disabled button. Met but not buyable hides accept and shows get-more
		// instead.
		if (allPrerequisitesMet && canBuyBundle)
		{
			// show accept button
			acceptButton.gameObject.SetActive(true);
		}
		else if (canBuyBundle && !allPrerequisitesMet)
		{
			acceptButton.gameObject.SetActive(true);
			acceptButton.interactable = false;
		}
		else if (!canBuyBundle && !allPrerequisitesMet)
		{
			acceptButton.gameObject.SetActive(true);
			acceptButton.interactable = false;
		}
		else if (!canBuyBundle)
		{
			// here all floors are already purchased
			if (allPrerequisitesMet)
			{
				acceptButton.gameObject.SetActive(false);
				_getMoreButton.gameObject.SetActive(true);
			}
		}

		acceptButton.onClick.AddListener(() =>
			                              {
				// Sets the selection state for the expansion floor, then lets the room accept the
				// expansion before the screen closes.
				_floorPrerequisitesModel.Controller.SetSelectionState(department);
				_floorPrerequisitesModel.RoomBehavior.OnAcceptBuildingExpansionFloor();
				OnBackTransition();
			});
	}

	public void OnBackButtonPressed()
	{
		Singleton<AnalyticsManager>.Instance.UiElement("STDP_011");
		OnBackTransition();
	}

	public override void OnBackTransition()
	{
		// Selection state is cleared before the base transition runs.
		_floorPrerequisitesModel.Controller.DeactivateSelectionState();

		base.OnBackTransition();
	}

	public void OnGoToShop()
	{
		// hide prerequisites scene and go to store
		OnBackTransition();
		
		Singleton<AudioManager>
			.Instance.PlaySFX(AudioEventsType.ButtonSelectHospital);

		StoreSceneModel storeModel = new StoreSceneModel();
		storeModel.hospitalController = _floorPrerequisitesModel.Controller;
		storeModel.storeInitTab = StoreTabsType.Consumables;
		storeModel.disableOtherTabs = true;
		
		// Returning from the store closes the store scene and reopens the floor prerequisites
		// screen.
		storeModel.OnBackTransitionAction = () =>
		{
			Singleton<SceneTransitionManager>.Instance.CloseCurrentAdditiveScene();
			_floorPrerequisitesModel.RoomBehavior.ShowFloorPrerequisitesScene();
		};
		
		StartCoroutine(Singleton<SceneTransitionManager>.Instance.AddSceneAsync(
			SceneIndexEnum.StoreScene, storeModel));

		Singleton<AnalyticsManager>.Instance.UiElement("UPPU_003");
	}
}
